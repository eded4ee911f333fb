using TORDABEX.Galaxy.Common.Configurations;
using TORDABEX.Galaxy.Communication.Processes;
using TORDABEX.SIA;
using TORDABEX.SIA.Constants;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace TORDABEX.Galaxy.Communication.CommModules.EthernetModules
{
    /// <summary>
    /// Listener that answers the IP check connections of Galaxy with an Ack.
    /// </summary>
    /// <seealso cref="TORDABEX.Galaxy.Communication.CommModules.EthernetModules.EthernetListenerBase" />
    internal class EthernetListenerForIPCheck : EthernetListenerBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EthernetListenerForIPCheck"/> class.
        /// </summary>
        /// <param name="galaxyId">The galaxy identifier.</param>
        /// <param name="sharedQueue">The shared queue.</param>
        /// <param name="mreListenerAndProcessor">The MRE listener and processor.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="listenerPort">The listener port.</param>
        public EthernetListenerForIPCheck(string galaxyId, ConcurrentQueue<InterProcessMessage> sharedQueue, EventWaitHandle mreListenerAndProcessor, GalaxySettings settings, int listenerPort)
            : base(galaxyId, sharedQueue, mreListenerAndProcessor, settings, listenerPort)
        {

        }

        /// <summary>
        /// Invoked when listener accepts a connection.
        /// </summary>
        /// <param name="ar">The ar.</param>
        protected override void AcceptAsyncCallback(IAsyncResult ar)
        {
            StateForAsyncCallbacks state = null;
            Socket client = null;

            // msgInfo collects the log lines of this event.
            string msgInfo = $"New event in GalaxyId=[{galaxyId}], IP Check port={ListeningPort}:{Environment.NewLine}";

            if (mre != null) mre.Set(); // One connection per time is needed. The TCP client should send another message after a few seconds after receiving ACK of shortest
            try
            {
                state = (StateForAsyncCallbacks)ar.AsyncState;
                Socket serverSocket = state.ListenerSocket;

                List<SIA.SIAMessage> messagesReceived = new List<SIA.SIAMessage>();

                byte[] data;
                int dataLen;
                client = serverSocket.EndAccept(out data, out dataLen, ar);
                // Remove the local port of the galaxy
                string galaxyIP = ((IPEndPoint)client.RemoteEndPoint).Address.ToString();
                // reset the timer
                ResetCheckConnectionTimer(galaxyIP);

                EthernetSendReceiver transferMethods = new EthernetSendReceiver(client);

                msgInfo += $"\tConnection accepted from: {client.RemoteEndPoint}{Environment.NewLine}";

                msgInfo += $"\t<<IP CHECK>>{Environment.NewLine}";
                string errorString;
                transferMethods.Send_Ack("", out errorString);
                msgInfo += $"\tAck sent.";

                return;
            }
            catch (ObjectDisposedException ode)
            {
                // When the socket is disposed it receives this message. In this case it should be an ended process running
                // cancelling the socket listening loop. It works this way, cancels the listen process, wait for the socket
                // to close (once the listenning process is done) and then disposes the socket which makes an accept
                // or receive throw an exception...
                if (ode.ObjectName == "System.Net.Sockets.Socket")
                    LogInfo("Socket disposed");
                else
                    LogError($"AcceptAsyncCallback - DisposedError: ErrorMessage={ode.Message}, ObjectName={ode.ObjectName}, ErrorType={ode.GetType()}.");

                return;
            }
            catch (SocketException se)
            {
                LogError($"AcceptAsyncCallback - Socket error: ErrorMessage={se.Message}, ErrorCode={se.ErrorCode}, SocketErrorCode={se.SocketErrorCode}, ErrorType={se.GetType()}.");
                return;
            }
            catch (Exception ex)
            {
                if (state == null)
                {
                    LogException(ex);
                }
                else
                {
                    var newMessage = new Exception($"Error in socket ({state.LocalEndPoint}): {ex.Message}", ex);
                    LogException(newMessage);
                }
                return;
            }
            finally
            {
                if (client != null)
                {
                    try
                    {
                        client.Shutdown(SocketShutdown.Both);
                    }
                    catch (SocketException)
                    {
                        // The panel has already reset the connection; the socket is closed all the same.
                    }
                    client.Close();
                }

                // Show all messages printed above
                LogInfo(msgInfo);
            }
        }
    }
}
