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
    /// Specific implementation for new code of FlexSeries.
    /// </summary>
    /// <seealso cref="TORDABEX.Galaxy.Communication.CommModules.EthernetModules.EthernetListenerBase" />
    internal class EthernetListenerForFlexSeries : EthernetListenerBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EthernetListenerForFlexSeries"/> class.
        /// </summary>
        /// <param name="galaxyId">The galaxy identifier.</param>
        /// <param name="sharedQueue">The shared queue.</param>
        /// <param name="mreListenerAndProcessor">The MRE listener and processor.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="listenerPort">The listener port.</param>
        public EthernetListenerForFlexSeries(string galaxyId, ConcurrentQueue<InterProcessMessage> sharedQueue, EventWaitHandle mreListenerAndProcessor, GalaxySettings settings, int listenerPort)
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
            string msgInfo = $"New event in GalaxyId=[{galaxyId}]:" + Environment.NewLine;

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

                // Receive "ID"
                string errorString;
                bool siaOk = transferMethods.Receive_IdMessage(out SIA.SIAMessage messageReceivedId, out errorString);
                string receivedGalaxyId = messageReceivedId.DataAsString;
                messagesReceived.Add(messageReceivedId);

                msgInfo += $"\tHandshake: ID msg received; ok={siaOk}, ID={receivedGalaxyId}{Environment.NewLine}";

                // Response Ack
                string dataToSend = ""; // servers doesn't send data to galaxy
                siaOk = transferMethods.Send_Ack(dataToSend, out errorString);
                messagesReceived.Add(messageReceivedId);

                // Receive value
                siaOk = transferMethods.Receive(out int bytesReceived, out byte[] bytesReceivedData, out SIA.SIAMessage receivedMessage);
                messagesReceived.Add(receivedMessage);

                SIAMessage siaMsgReceived;

                // No message sent by Galaxy, or exception or error, so we only send a alarm because we can't know if it
                // was NewEvent or OldEvent
                if (!siaOk || bytesReceived == 0 || bytesReceivedData == null || bytesReceivedData.Length == 0)
                {
                    siaMsgReceived = new SIAMessage(BlockCodes.NewEvent);
                    msgInfo += $"\tGalaxy didn't send NewEvent or OldEvent message. It will send alarm to Milestone anyway.{Environment.NewLine}";
                }
                else
                {
                    msgInfo += $"\tNewEvent or OldEvent received ok: CommandAndData=<<{(char)receivedMessage.BlockCode}{receivedMessage.DataAsString}>>{Environment.NewLine}";
                    siaMsgReceived = new SIAMessage(receivedMessage.RawMessage, true) { GalaxyEndPoint = client.RemoteEndPoint };

                    // Response Ack
                    siaOk = transferMethods.Send_Ack(dataToSend, out errorString);
                    messagesReceived.Add(receivedMessage);
                    msgInfo += $"\tSending Ack.{Environment.NewLine}";

                    // Receive value
                    siaOk = transferMethods.Receive(out bytesReceived, out bytesReceivedData, out receivedMessage);
                    messagesReceived.Add(receivedMessage);

                    // The event descriptor is received now.
                    siaMsgReceived.EventDescriptor = receivedMessage.DataAsString;
                    msgInfo += $"\tEventDescriptor received: CommandAndData=<<{(char)receivedMessage.BlockCode}{receivedMessage.DataAsString}>>{Environment.NewLine}";
                }
                

                // Enqueue the message received
                if (Enqueue(galaxyId, siaMsgReceived)) msgInfo += $"\tMessage enqueued ok.{Environment.NewLine}";
                else msgInfo += $"\tMessage NOT enqueued, galaxyId={galaxyId}.{Environment.NewLine}";

                // Response Ack
                siaOk = transferMethods.Send_Ack(dataToSend, out errorString);

                msgInfo += $"\tSending final Ack, exit ok.{Environment.NewLine}";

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

        /// <summary>
        /// Enqueues the specified galaxy identifier received in <paramref name="siaMessage" />.
        /// </summary>
        /// <param name="galaxyId">The galaxy identifier.</param>
        /// <param name="siaMessage">The message.</param>
        /// <returns></returns>
        protected override bool Enqueue(string galaxyId, SIAMessage siaMessage)
        {
            return base.Enqueue(galaxyId, siaMessage);
        }

    }
}
