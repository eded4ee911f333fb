namespace TORDABEX.Galaxy.Communication
{
    using System.Net;
    using System.Net.Sockets;

    /// <summary>
    /// For passing states / parameters to callbacks
    /// </summary>
    internal class StateForAsyncCallbacks
    {
        /// <summary>
        /// Gets the Listener socket.
        /// </summary>
        public Socket ListenerSocket { get; internal set; }

        /// <summary>
        /// These are copied when the state is created, so they keep the original listener values
        /// even after ListenerSocket is replaced or closed and LocalEndPoint can no longer be read.
        /// </summary>
        public AddressFamily AddressFamily { get; }
        public ProtocolType ProtocolType { get; }
        public EndPoint LocalEndPoint { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="StateForAsyncCallbacks"/> class.
        /// </summary>
        /// <param name="listenerSocket">The listener socket.</param>
        public StateForAsyncCallbacks(Socket listenerSocket)
        {
            this.ListenerSocket = listenerSocket;
            AddressFamily = listenerSocket.AddressFamily;
            ProtocolType = listenerSocket.ProtocolType;
            LocalEndPoint = listenerSocket.LocalEndPoint;
        }
    }
}
