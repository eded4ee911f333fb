namespace TORDABEX.Galaxy.Communication.CommModules.RS232.RS232WithSocket.SocketChannel
{
    /// <summary>The byte stream to the RS232 gateway.</summary>
    internal interface ISocketChannel
    {
        string IP { get; }
        int Port { get; }
        bool IsConnected { get; }

        void Connect();

        void Reconnect();

        /// <summary>One byte; false when the gateway closed the connection.</summary>
        bool Read(out byte b);

        int Send(byte[] buffer);

        void Close();
    }
}
