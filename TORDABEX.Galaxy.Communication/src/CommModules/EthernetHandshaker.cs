/*
 * Runs one synchronous command exchange with an alarm panel over a new TCP connection for each
 * call. The steps are: connect, send the PIN block, read the panel's config reply, send the
 * caller's control block, then read its ack or nack. Each step is added to the Handshake under its
 * HandshakeStep and also gathered into one debug log entry. Connect controls how much detail a
 * connection-failure message carries, using a per-instance failure counter. The async entry point
 * is not supported, so callers go through DoHandShakeSync.
 */
using TORDABEX.Galaxy.Common;
using TORDABEX.Galaxy.Common.Configurations;
using static TORDABEX.Galaxy.Common.LoggerDefinitions;
using TORDABEX.Galaxy.Communication.ClientCommunication;
using TORDABEX.Galaxy.Communication.CommModules.RS232;
using TORDABEX.SIA.Constants;
using System;
using System.Net.Sockets;

namespace TORDABEX.Galaxy.Communication.CommModules
{
    internal class EthernetHandshaker : IHandshaker
    {
        /// <summary>
        /// Counts connection failures since the last detailed failure message. Connect compares it
        /// with DevMode_MaxFailedRequestAttemptsBeforeLog and resets it to zero only when it builds
        /// the detailed message; a successful connect leaves it as it is.
        /// </summary>
        int _failedRequestForNotifications = 0;

        public string GalaxyIP { get; private set; }
        public int GalaxyPort { get; private set; }
        public string GalaxyPIN { get; private set; }

        public EthernetHandshaker(string ip, int port, string pin)
        {
            this.GalaxyIP = ip;
            this.GalaxyPort = port;
            this.GalaxyPIN = pin;
        }

        #region IHandshaker Members

        /// <summary>
        /// Always throws NotSupportedException, so the callback is never invoked and only the
        /// synchronous handshake is usable on this module.
        /// </summary>
        public bool DoHandShakeAsync(BlockCodes blockCode, string data, Action<bool, string, Handshake> callback)
        {
            throw new NotSupportedException("Ethernet module doesn't support async handshake");
        }

        /// <summary>
        /// Verifies the available communication. Allow one single client at the same time for any of both the client-server and the server-client communication.
        ///  That means, if the galaxy has the listening process already initiated, this process
        ///  cannot use the channel for communication control, but only for receiving data.
        ///</summary>
        public bool DoHandShakeSync(BlockCodes blockCode, string data, out Handshake handshakeMessages)
        {
            // Created before the try so the out parameter holds a record on every return path,
            // including both catch blocks, which append an F__Error step to it.
            handshakeMessages = new Handshake();
            // Declared outside the try so the catch blocks can close it; the null-conditional
            // Close there covers the case where no socket was assigned.
            Socket galaxySocket = null;
            try
            {
                string message = "<not initialized>";
                SIA.SIAMessage receivedMessage, sentMessage;

                string log = "Command handshake with Ethernet module:" + Environment.NewLine;

                // A failed connect records only the connect step, with a null SIA message and
                // Connect's text, and returns false without writing the debug log.
                if (Connect(out galaxySocket, out message) == false)
                {
                    handshakeMessages.Add(HandshakeStep.A__Connect, new Tuple<SIA.SIAMessage, string>(null, message));
                    return false;
                }
                log += "\tStep 0, connection ok. " + Environment.NewLine;

                EthernetSendReceiver sendReceiver = new EthernetSendReceiver(galaxySocket);

                //Checks the galaxy pin (G111\r)
                sendReceiver.Send(BlockCodes.Pin, GalaxyPIN, out sentMessage, out message);
                handshakeMessages.Add(HandshakeStep.B__Send_Pin, new Tuple<SIA.SIAMessage, string>(sentMessage, "Pin " + GalaxyPIN + " sent"));
                log += string.Format("\tStep 1, send pin ok       : {0}.{1}", sentMessage, Environment.NewLine);

                //Alarm panel answers config message (ACK).
                bool ok = sendReceiver.Receive_Config(out receivedMessage, out message);
                handshakeMessages.Add(HandshakeStep.C__Receive_Config, new Tuple<SIA.SIAMessage, string>(receivedMessage, message));
                if (ok)
                {
                    log += string.Format("\tStep 2, receive config ok: {0}.{1}", receivedMessage, Environment.NewLine);
                }
                else
                {
                    log += "\tStep 2, receive configfailed: " + message + "." + Environment.NewLine;
                    Logger.LogDebug(LogSources.CommModules, log);
                    // Failure paths that return normally close the socket here; the catch blocks
                    // close it when an exception is thrown.
                    galaxySocket.Close();
                    return false;
                }

                // From here, the galaxy will start the silence time out.

                //Client sends a control command (one of the known BlockCodes marked with Direction Out).
                sendReceiver.Send(blockCode, data, out sentMessage, out message);
                handshakeMessages.Add(HandshakeStep.D__Send_Control, new Tuple<SIA.SIAMessage, string>(sentMessage, "Control command '" + data + "' sent."));
                log += string.Format("\tStep 3, send control ok   : {0}.{1}", sentMessage, Environment.NewLine);

                // The method's final result is this reply's outcome, returned after the log is
                // written and the socket closed.
                ok = sendReceiver.Receive_ControlExtendAckOrNack(out receivedMessage, out message);
                handshakeMessages.Add(HandshakeStep.E__Receive_ControlExtendAckOrNack, new Tuple<SIA.SIAMessage, string>(receivedMessage, message));
                log += string.Format("\tStep 4, receive control ok: {0}.{1}", receivedMessage, Environment.NewLine);

                Logger.LogDebug(LogSources.CommModules, log);
                galaxySocket.Close();

                return ok;
            }
            catch (SocketException ex)
            {
                string message;
                // A connection reset is logged as a plain error without the stack trace, while any
                // other socket error is logged with the exception. Both record an F__Error step
                // carrying an empty SIAMessage, whereas a connect failure records null.
                if (ex.ErrorCode == (int)SocketError.ConnectionReset)
                {
                    message = $"Connection closed: {ex.SocketErrorCode} (ErrorCode={ex.ErrorCode}, NativeErrorCode={ex.NativeErrorCode})";
                    Logger.LogError(LogSources.CommModules, message);
                }
                else
                {
                    message = $"DoHandShake error: Message={ex.Message}, ErrorCode={ex.ErrorCode}, SocketErrorCode={ex.SocketErrorCode}, NativeErrorCode={ex.NativeErrorCode}.";
                    Logger.LogException(LogSources.CommModules, message, ex);
                }

                handshakeMessages.Add(HandshakeStep.F__Error, new Tuple<SIA.SIAMessage, string>(new SIA.SIAMessage(), message));
                galaxySocket?.Close();
                return false;
            }
            catch (Exception exx)
            {
                // Any other exception records its message as the error step and is logged with its
                // stack; the socket is closed and false returned instead of rethrowing.
                string message = exx.Message;
                handshakeMessages.Add(HandshakeStep.F__Error, new Tuple<SIA.SIAMessage, string>(new SIA.SIAMessage(), message));
                Logger.LogException(LogSources.CommModules, exx);
                galaxySocket?.Close();
                return false;
            }
        }

        #endregion IHandshaker Members

        /// <summary>
        /// Opens an IPv4 TCP connection to GalaxyIP:GalaxyPort and never throws: on failure it
        /// returns false with a null socket and a message for the caller to record. Example with a
        /// limit of 3: the first three consecutive socket failures raise the counter from 0 to 3
        /// and give the short message. The fourth gets the full text with the inner exception chain
        /// and resets the counter to 0.
        /// </summary>
        private bool Connect(out Socket galaxySocket, out string message)
        {
            try
            {
                // Enstablish connection
                galaxySocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                Logger.LogDebug(LogSources.CommModules, string.Format("Establishing Connection to {0}:{1}", GalaxyIP, GalaxyPort));
                galaxySocket.Connect(GalaxyIP, GalaxyPort);
                Logger.LogDebug(LogSources.CommModules, "Connection established.");
                message = "Connected";
                return true;

            }
            catch (SocketException exSocket)
            {
                if (_failedRequestForNotifications >= GalaxySettings.Default.DevMode_MaxFailedRequestAttemptsBeforeLog)
                {
                    message = $"Failed to connect to Galaxy (IP={GalaxyIP}, Port={GalaxyPort}).{Environment.NewLine}";
                    message += GetMessage(exSocket);
                    _failedRequestForNotifications = 0;
                }
                else
                {
                    message = exSocket.Message;
                    _failedRequestForNotifications++;
                }
                galaxySocket = null;
                return false;
            }
            catch (Exception ex)
            {
                // Non-socket failures, such as a null host, are logged here at once and do not
                // touch the counter.
                Logger.LogException(LogSources.CommModules, ex);
                message = ex.Message;
                galaxySocket = null;
                return false;
            }
        }

        /// <summary>
        /// Joins the Message of the exception and of each inner exception, each followed by a
        /// period and a line break. An outer "A" wrapping "B" gives A, period, newline, B, period,
        /// newline; the null end of the chain adds an empty string.
        /// </summary>
        private string GetMessage(Exception ex)
        {
            if (ex == null)
                return string.Empty;

            return ex.Message + "." + Environment.NewLine + GetMessage(ex.InnerException);
        }
    }
}
