/*
 * Wraps an IPv4 TCP socket that carries the panel's byte stream, with a receive timeout in
 * milliseconds. It offers a one-byte read, used by the module's read loop, and a frame read that
 * gathers chunks until a terminating byte. Send and Reconnect take the same lock, so a send does
 * not run while Reconnect replaces the socket. A peer close shows up as IsConnected false, after
 * which Reconnect builds a fresh socket and connects it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using TORDABEX.SIA;

namespace TORDABEX.Galaxy.Communication.CommModules.RS232.RS232WithSocket.SocketChannel
{
    internal class SyncSocketChannel : ISocketChannel
    {
        private Socket _socket;
        private readonly object _socketLocker = new object();

        public string IP { get; private set; }
        public int Port { get; private set; }
        public int ReceiveTimeout { get; }
        /// <summary>
        /// False after Close, because the socket is then null.
        /// </summary>
        public bool IsConnected => _socket == null ? false : _socket.Connected;

        /// <summary>
        /// Bytes gathered by the frame Read across Receive calls; cleared after each complete
        /// frame, on a peer close and on a receive timeout.
        /// </summary>
        private List<byte> _allData = new List<byte>();
        internal SyncSocketChannel(string ip, int port, int receiveTimeout)
        {
            IP = ip;
            Port = port;
            ReceiveTimeout = receiveTimeout;

            CreateSocket();
        }

        /// <summary>
        /// Throws SocketException when the connection fails, and callers sort out the error code.
        /// </summary>
        public void Connect()
        {
            _socket.Connect(IP, Port);

            var message = $"Socket connected!";
            message += $"{Environment.NewLine}\tLocal Endpoint: {_socket.LocalEndPoint}";
            message += $"{Environment.NewLine}\tRemote Endpoint: {_socket.RemoteEndPoint}";

            LogInfo(message);
        }

        /// <summary>
        /// Returns false when Receive gets 0 bytes, meaning the peer closed; b is then 0 and must
        /// be ignored. A receive timeout is rethrown as a SocketException with the TimedOut code.
        /// </summary>
        public bool Read(out byte b)
        {
            try
            {
                byte[] buffer = new byte[1];
                int read = _socket.Receive(buffer, 1, SocketFlags.None);

                b = buffer[0];

                // The peer closed the connection: the socket is closed too, so that IsConnected shows
                // it and the read loop connects again.
                if (read == 0)
                    _socket.Close();

                return read > 0;
            }
            catch (SocketException sockex)
            {
                if (sockex.SocketErrorCode == SocketError.TimedOut)
                {
                    // Discard all partial message data so far
                    _allData.Clear();
                }
                throw sockex;
            }
        }

        /// <summary>
        /// Hands the handler whatever the frame Read returns, including an empty array.
        /// </summary>
        public void Read(Action<byte[]> parseBytesHandler)
        {
            byte[] fullMessage = Read();

            parseBytesHandler.Invoke(fullMessage);
        }

        /// <summary>
        /// Accumulates chunks until the last byte received is 0x01 or 0x06, then returns everything
        /// but that final byte and clears the buffer; an empty array when the peer closed first.
        /// </summary>
        private byte[] Read()
        {
            try
            {
                byte[] buffer  = new byte[1024];
                int    lecture = _socket.Receive(buffer);
                var    ended   = false;

                while (lecture > 0 && !ended)
                {
                    var data = SIAUtils.SubArray(buffer, lecture);

                    _allData.AddRange(data);

                    var partial = Encoding.ASCII.GetString(data);

                    var logMessage = "Data received: <<" + partial + ">> -- " +
                                     "All data so far: <<" + Encoding.ASCII.GetString(_allData.ToArray()) + ">>, " +
                                     "bytes: <<" + ToNumbersWithSpaces(_allData.ToArray()) + ">>";

                    LogDebug(logMessage);

                    // Example: chunks 0x41 0x42 and then 0x43 0x06 build 0x41 0x42 0x43 0x06; the
                    // last byte ends the loop, and 0x41 0x42 0x43 is returned.
                    if (_allData[_allData.Count - 1] == 0x01 || _allData[_allData.Count - 1] == 0x06)
                        ended = true;
                    else
                    {
                        buffer  = new byte[1024];
                        lecture = _socket.Receive(buffer);
                    }

                }

                // The peer closed the connection (Receive returned 0) before the last byte came:
                // what arrived is no message, so it is discarded and nothing is returned.
                if (!ended)
                {
                    _allData.Clear();
                    return new byte[0];
                }

                // Taking Count - 1 bytes drops the terminating byte.
                byte[] datos   = SIAUtils.SubArray(_allData.ToArray(), _allData.Count - 1);
                var    partic  = Encoding.ASCII.GetString(datos);
                var    logexit = "All data received: <<" + partic + ">> -- <<";
                for (var i = 0; i < datos.Length; i++)
                {
                    logexit += $"{datos[i]} ";
                }
                logexit += ">>";
                LogInfo(logexit);
                _allData.Clear();

                return datos;
            }
            catch (SocketException sockex)
            {
                if (sockex.SocketErrorCode == SocketError.TimedOut)
                {
                    // Discard all partial message data so far
                    _allData.Clear();
                }
                throw sockex;
            }
        }

        public int Send(byte[] buffer)
        {
            int sendBytes;
            lock (_socketLocker)
            {
                sendBytes = _socket.Send(buffer);
            }

            LogDebug($"{sendBytes} bytes sent: <<{ToNumbersWithSpaces(buffer)}>>");

            return sendBytes;
        }

        /// <summary>
        /// A closed Socket cannot connect again, so a new one is created with the same receive
        /// timeout before connecting. If Connect fails, it throws to the caller and the new socket
        /// stays unconnected.
        /// </summary>
        public void Reconnect()
        {
            if (_socket != null && _socket.Connected)
            {
                LogInfo($"Socket is already connected");
                return;
            }

            lock (_socketLocker)
            {
                LogInfo($"Closing socket");
                _socket?.Close();
                _socket = null;

                CreateSocket();

                LogInfo($"Socket closed");

                Connect();

                LogInfo($"Socket reconnected");
            }
        }

        /// <summary>
        /// Other members use _socket directly, so after this call only IsConnected and Reconnect
        /// can be used until Reconnect has run.
        /// </summary>
        public void Close()
        {
            _socket.Close();
            _socket = null;
        }

        /// <summary>
        /// The receive timeout is set on every new socket, so a blocking Receive ends with a
        /// TimedOut SocketException instead of waiting forever.
        /// </summary>
        private void CreateSocket()
        {
            _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            _socket.ReceiveTimeout = ReceiveTimeout;
        }

        /// <summary>
        /// Writes each value in decimal followed by a space; {65, 6} gives "65 6 ".
        /// </summary>
        private string ToNumbersWithSpaces(byte[] array)
        {
            string msg = "";

            for (var i = 0; i < array.ToArray().Length; i++)
            {
                msg += string.Format("{0} ", array.ToArray()[i]);
            }

            return msg;
        }
        private void LogDebug(string message)
        {
            Common.Logger.LogDebug(Common.LoggerDefinitions.LogSources.ModuleCommunicationSocket, message);
        }

        private void LogInfo(string message)
        {
            Common.Logger.LogInfo(Common.LoggerDefinitions.LogSources.ModuleCommunicationSocket, message);
        }
    }
}
