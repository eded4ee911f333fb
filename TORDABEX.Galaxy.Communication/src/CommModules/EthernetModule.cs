/*
 * Performs one complete command exchange with a Galaxy panel over TCP. DoHandShake opens a fresh
 * socket through Connect, then uses an EthernetMessenger on it for four steps in a fixed order:
 * send the PIN, read the configuration reply, send the caller's block code and data, and read the
 * final Control, Extend, Ack or Nack reply. Each step's SIA message and text go into the output
 * dictionary under keys 1 to 4, a summary is logged, and the socket is closed before returning. No
 * connection is kept between calls.
 */
using TORDABEX.Galaxy.Common;
using TORDABEX.SIA.Constants;
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using LogSources = TORDABEX.Galaxy.Common.LoggerDefinitions.LogSources;

namespace TORDABEX.Galaxy.Communication.CommModules
{
    internal class EthernetModule : ICommModule
    {
        public string GalaxyIP { get; private set; }
        public int GalaxyPort { get; private set; }
        public string GalaxyPIN { get; private set; }

        #region Constructor
        public EthernetModule(string ip, int port, string pin)
        {
            GalaxyIP = ip;
            GalaxyPort = port;
            GalaxyPIN = pin;
        }

        #endregion

        /// <summary>
        /// Returns the result of the last receive step only. The outcomes of the PIN send, config
        /// receive and control send are recorded in handshakeMessages but do not change the return
        /// value. An exception ends the exchange with false and keeps whatever steps were already
        /// added.
        /// </summary>
        public bool DoHandShake(BlockCodes blockCode, string data, out Dictionary<int, Tuple<SIA.SIAMessage, string>> handshakeMessages)
        {
            handshakeMessages = new Dictionary<int, Tuple<SIA.SIAMessage, string>>();
            Socket clientSocket = null;
            try
            {
                #region Connecting

                string message = "<not initialized>";
                SIA.SIAMessage receivedMessage, messageSent;
                string resultDescription = "Command handshake with Ethernet module:" + Environment.NewLine;
                // On failure the dictionary holds just key 0, with a null message and the connect
                // error text, such as the socket exception message.
                if (!Connect(out clientSocket, out message))
                {
                    handshakeMessages.Add(0, new Tuple<SIA.SIAMessage, string>(null, message));
                    return false;
                }
                resultDescription += "\tStep 0, connection ok. " + Environment.NewLine;

                #endregion Connecting

                #region Handshake process

                // All four steps share this messenger and its socket, so they run strictly in this
                // order on one connection.
                EthernetMessenger em = new EthernetMessenger(clientSocket);

                /* Send pin*/
                em.Send(BlockCodes.Pin, GalaxyPIN, out messageSent, out message);
                handshakeMessages.Add(1, new Tuple<SIA.SIAMessage, string>(messageSent, "Pin " + GalaxyPIN + " sent"));
                resultDescription += $"\tStep 1, send pin ok       : {messageSent}.{Environment.NewLine}";

                /* Receive config; and answers.*/
                em.Receive_Config(out receivedMessage, out message);
                handshakeMessages.Add(2, new Tuple<SIA.SIAMessage, string>(receivedMessage, message));
                resultDescription += $"\tStep 2, receive config ok : {receivedMessage}.{Environment.NewLine}";

                /* Send Control message*/
                em.Send(blockCode, data, out messageSent, out message);
                handshakeMessages.Add(3, new Tuple<SIA.SIAMessage, string>(messageSent, "Control command '" + data + "' sent."));
                resultDescription += $"\tStep 3, send control ok   : {messageSent}.{Environment.NewLine}";

                /* The Galaxy system may reply to a Control, Ext or Pin message with an ACK or NAK message*/
                bool res = em.Receive_ControlExtendAckOrNack(out receivedMessage, out message);
                handshakeMessages.Add(4, new Tuple<SIA.SIAMessage, string>(receivedMessage, message));
                resultDescription += $"\tStep 4, receive control ok: {receivedMessage}.{Environment.NewLine}";

                #endregion

                Logger.LogDebug(LogSources.CommListenerEthernet, $"{resultDescription}");

                // Closed here on the success path, and in the catch below if a step throws.
                clientSocket.Close();

                // True only if Receive_ControlExtendAckOrNack reported success.
                return res;
            }
            catch (Exception exc)
            {
                Logger.LogException(LogSources.CommListenerEthernet, exc);
                // Guards the case where no socket was assigned before the exception.
                if (clientSocket != null)
                {
                    clientSocket.Close();
                }
                return false;
            }
        }

        private bool Connect(out Socket galaxySocket, out string message)
        {
            try
            {
                // A new IPv4 TCP socket is created on each call. It is not yet connected, so the
                // Connect call below always runs.
                galaxySocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                if (!galaxySocket.Connected)
                {
                    Logger.LogDebug(LogSources.CommListenerEthernet, $"Establishing Connection to {GalaxyIP}:{GalaxyPort}");

                    galaxySocket.Connect(GalaxyIP, GalaxyPort);

                    Logger.LogDebug(LogSources.CommListenerEthernet, "Connection established.");
                }

                message = "Connected";
                return true;
            }
            catch (Exception exc)
            {
                Logger.LogException(LogSources.CommListenerEthernet, exc);
                message = exc.Message;

                // Callers get null rather than an unconnected socket, and DoHandShake returns
                // before using it.
                galaxySocket = null;

                return false;
            }
        }
    }
}
