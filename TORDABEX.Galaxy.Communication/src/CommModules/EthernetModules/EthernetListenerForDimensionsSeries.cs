/*
 * Accepts one panel connection per callback and runs the receiving side of the Ethernet SIA
 * handshake in a fixed order: read the '#' ID block, ack it, read the 'N' or 'O' event block and
 * check its checksum, ack it, read the 'A' event descriptor, enqueue the event, then ack again.
 * Every ack sends back the data of the ID block. The wait handle is set before any of this, so the
 * listener can accept the next connection while this one is handled. Two logs grow step by step: a
 * short summary written at info level, and a detailed trace written at debug level and, in dev
 * mode, to a file of its own. An accepted socket is shut down and closed in the finally block,
 * whichever step returned.
 */
using TORDABEX.Galaxy.Common;
using TORDABEX.Galaxy.Common.Configurations;
using TORDABEX.Galaxy.Communication.Processes;
using TORDABEX.SIA;
using TORDABEX.SIA.Constants;

using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace TORDABEX.Galaxy.Communication.CommModules.EthernetModules
{
    /// <summary>
    /// Implements the thread that process the SIA messages (Ethernet) from the Galaxy (Dimension series) putting it in a queue.
    /// </summary>
    internal class EthernetListenerForDimensionsSeries : EthernetListenerBase
    {
        /// <summary>
        /// Starts an instance of the Ethernet listener for listening the Galaxy alarm events.
        /// </summary>
        /// <param name="sharedQueue">Queue where the Galaxy parallel process receive the Galaxy alarm events.</param>
        /// <param name="settings">Galaxy configurations.</param>
        /// <param name="galaxyId">Galaxy ID</param>
        public EthernetListenerForDimensionsSeries(string galaxyId,
                                                   ConcurrentQueue<InterProcessMessage> sharedQueue, 
                                                   EventWaitHandle mreListenerAndProcessor, 
                                                   GalaxySettings settings, 
                                                   int listenerPort)
                       : base(galaxyId, sharedQueue, mreListenerAndProcessor, settings, listenerPort)
        {}

        /// <summary>
        /// Process the EthernetListenerComm messages received (see the Galaxy App manual 0-5819-5_SIA_IP_Ref_Guide_AD3101.pdf).
        /// </summary>
        /// <param name="ar"></param>
        protected override void AcceptAsyncCallback(IAsyncResult ar)
        {
            #region Variables

            // Stays null until the async state is cast; the catch blocks check it before using the
            // local endpoint.
            StateForAsyncCallbacks state = null;
            // Stays null if the accept never completes, in which case the finally block logs a
            // generic line instead.
            string summaryLog = null;
            string shortSummaryLog = null;
            // Address only, with no port, so all connections from the same panel share one key for
            // the check-connection timer.
            string checkConnectionAddress = null;

            Socket receiveHandlerSocket = null;
            SIAMessage siaMessageReceived;
            string processMessage;
            bool result;

            #endregion Variables

            // Signal listener to accept new connections
            shortSummaryLog = "New event:" + Environment.NewLine;
            // Set before the slow handshake starts, so new connections need not wait for this one
            // to finish.
            if (mre != null)
            {
                shortSummaryLog += "\tSending signal to accept new connections." + Environment.NewLine;
                mre.Set();
            }

            try
            {
                // The state that came with the accept call holds the listening socket and its
                // local endpoint, which is used in the log lines.
                state = (StateForAsyncCallbacks)ar.AsyncState;
                Socket listener = state.ListenerSocket;

                shortSummaryLog += string.Format("\tAcceptAsyncCallback started for socket {0}.{1}", state.LocalEndPoint, Environment.NewLine);

                // Accepting connection with the Galaxy
                receiveHandlerSocket = listener.EndAccept(out _, out _, ar);
                // Takes a copy of the trace as it stands at the accept; after this, the summary
                // gains only its own short notes per step.
                summaryLog = shortSummaryLog;
                shortSummaryLog += string.Format("\tConnection accepted from: {0}{1}", receiveHandlerSocket.RemoteEndPoint, Environment.NewLine);

                // The panel's address, IPv4 or IPv6, without the port.
                checkConnectionAddress = ((IPEndPoint)receiveHandlerSocket.RemoteEndPoint).Address.ToString();
                // Any accepted connection from this address restarts its check-connection timer,
                // even if the handshake later fails.
                ResetCheckConnectionTimer(checkConnectionAddress);

                EthernetSendReceiver sendReceiver = new EthernetSendReceiver(receiveHandlerSocket);

                // This object is the one that is enqueued: it keeps the panel endpoint, while
                // siaMessageReceived is reused for each block that is read.
                SIAMessage messageReceived = new SIAMessage() { GalaxyEndPoint = receiveHandlerSocket.RemoteEndPoint };

                // Read '#' block - Ethernet SIA Protocol: Series - Extended Protocol: Essential
                shortSummaryLog += "\tWaiting to receive ID message" + Environment.NewLine;
                // Step 1. If it fails, the method returns before any ack is sent and nothing is
                // enqueued.
                result = sendReceiver.Receive_IdMessage(out siaMessageReceived, out processMessage);
                // The ID data is kept because each of the three acks below sends it back.
                string idData = siaMessageReceived.DataAsString;
                shortSummaryLog += string.Format("\tHandshake - ID msg ('#') received: ok={0}, ID={1}, SIAMessage=[{2}], ErrorMessage={3}{4}", result, idData, siaMessageReceived, processMessage, Environment.NewLine);

                // End of process in case of error
                summaryLog += "\tHandshake: ID msg received; ";
                // The finally block still closes the socket on this early return.
                if (result == false)
                {
                    summaryLog += "it is wrong, aborting handshake.";
                    shortSummaryLog += "\tReceived ID message (# block) is wrong, aborting handshake in step 1 (it will no respond an ack to the ID msg)." + Environment.NewLine;
                    return;
                }

                // Send an ack to '#' block - Ethernet SIA Protocol: Series - Extended Protocol: Essential
                if (cts.IsCancellationRequested == false)
                {
                    // Step 2: acknowledges the ID block.
                    result = sendReceiver.Send_Ack(idData, out processMessage);
                    if (string.IsNullOrEmpty(processMessage))
                        shortSummaryLog += "\tHandshake - Ack to ID msg sent." + Environment.NewLine;
                    else
                        shortSummaryLog += "\tHandshake - Ack to ID msg sent (Error: '" + processMessage + "')." + Environment.NewLine;
                }
                else
                {
                    shortSummaryLog += "\tCancellation requested.";
                    return;
                }

                // A failed ack ends the handshake before the event block is read.
                if (result == false)
                {
                    shortSummaryLog += "\tIt failed to send ack message, aborting handshake in step 2 (it will no respond an ack to the ID msg)." + Environment.NewLine;
                    return;
                }

                // Read 'N' or 'O' block: Event data - Ethernet SIA Protocol: Series - Extended Protocol: Essential
                if (cts.IsCancellationRequested == false)
                {
                    // Step 3: reads the event block, which is either a new ('N') or an old ('O')
                    // event.
                    result = sendReceiver.Receive_NewOrOldEvent(out siaMessageReceived, out processMessage);
                    // Only the raw bytes are copied, so messageReceived keeps the endpoint that
                    // was set when it was created.
                    messageReceived.RawMessage = siaMessageReceived.RawMessage;

                    // The result of the receive is replaced by the checksum result, so the
                    // decision below rests on the checksum alone.
                    result = messageReceived.CheckChecksum(out byte chksumSent, out string chksumProcessMessage);

                    // A simple event is logged as '0' instead of its block-code character.
                    if (messageReceived.BlockCode == BlockCodes.simple_event)
                        shortSummaryLog += string.Format("\tHandshake - Event msg ('0') received: [{0}]", siaMessageReceived);
                    else
                        shortSummaryLog += string.Format("\tHandshake - Event msg ('{0}') received: [{1}]", (char)messageReceived.BlockCode, siaMessageReceived);

                    if (!string.IsNullOrEmpty(processMessage))
                        shortSummaryLog += " - Handshake process message: '" + processMessage + "'";
                    shortSummaryLog += Environment.NewLine;

                    // End of process in case of error
                    summaryLog += "Event msg received";
                    // On success the summary records the event data; on failure it records both
                    // the receive message and the checksum message, and then returns without an
                    // ack.
                    if (result == true)
                        summaryLog += ", (Data=" + messageReceived.DataAsString + "); ";
                    else
                    {
                        summaryLog += ", ErrorMessage=" + processMessage + ", ChecksumMessage=" + chksumProcessMessage;
                        shortSummaryLog += "\tIt failed to read Event msg (N block (new event) or O Block (old event)), aborting handshake in step 3 (it will no respond an ack to the ID msg)." + Environment.NewLine;
                        return;
                    }
                }
                else
                {
                    shortSummaryLog += "\tCancellation requested.";
                    return;
                }

                // Send ack to 'N' or 'O' block - Ethernet SIA Protocol: Series - Extended Protocol: Essential
                if (cts.IsCancellationRequested == false)
                {
                    // Step 4: acknowledges the event block, again with the ID data.
                    result = sendReceiver.Send_Ack(idData, out processMessage);
                    shortSummaryLog += "\tHandshake - Ack to event msg (block code 'N' or 'O') sent";
                    if (!string.IsNullOrEmpty(processMessage))
                        shortSummaryLog += " - Error: '" + processMessage + "'" + Environment.NewLine;
                    shortSummaryLog += "." + Environment.NewLine;
                }
                else
                {
                    shortSummaryLog += "\tCancellation requested.";
                    return;
                }

                // Without this ack the descriptor is never read and the event is not enqueued.
                if (result == false)
                {
                    shortSummaryLog += "\tIt failed to send ack message, aborting handshake in step 4 (it will no respond an ack to the Event msg)." + Environment.NewLine;
                    return;
                }

                // Read 'A' block: Event descriptor - Ethernet SIA Protocol: Series - Extended Protocol: Essential
                if (result && !cts.IsCancellationRequested)
                {
                    // Step 5: reads the event descriptor. Unlike the earlier steps, a failure here
                    // does not abort the handshake.
                    result = sendReceiver.Receive_EventDescriptor(out siaMessageReceived, out processMessage);

                    // The descriptor text is stored even if the read failed, so an event may be
                    // enqueued with an empty or partial descriptor.
                    messageReceived.EventDescriptor = siaMessageReceived.DataAsString;
                    shortSummaryLog += string.Format("\tHandshake - ASCII (event descriptor) received: {0}{1}", siaMessageReceived, Environment.NewLine);
                    summaryLog += "ASCII (event descriptor) received." + Environment.NewLine;
                    if (result == false)
                    {
                        shortSummaryLog += "\tIt failed to read Event descriptor msg (A block) but handshake will continue." + Environment.NewLine;
                    }
                }
                else
                {
                    // Cancellation skips the descriptor, but the event is still enqueued below.
                    shortSummaryLog += "\tCancellation requested - Step 'Event descriptor msg' will not exectued." + Environment.NewLine;
                }

                // The event is enqueued before the last ack, so it is queued even if that ack
                // later fails or is skipped.
                if (Enqueue(galaxyId, messageReceived))
                {
                    // The chained += first appends the note to the trace, then appends the whole
                    // updated trace to the summary, so the info log repeats every detail up to
                    // this point.
                    summaryLog += shortSummaryLog += "\tMessage from GalaxyId='" + galaxyId + "' enqueued in order to be sent to Milestone." + Environment.NewLine;
                }
                else
                {
                    summaryLog += shortSummaryLog += "\tMessage from GalaxyId='" + galaxyId + "' NOT enqueued in order to be sent to Milestone." + Environment.NewLine;
                }

                // Send ack to 'A' block - Ethernet SIA Protocol: Series - Extended Protocol: Essential
                if (result && !cts.IsCancellationRequested)
                {
                    // Step 6: the last ack, sent only when the descriptor read succeeded.
                    result = sendReceiver.Send_Ack(idData, out processMessage);
                    shortSummaryLog += "\tHandshake - Ack to Ascii msg sent";
                    if (!string.IsNullOrEmpty(processMessage))
                        shortSummaryLog += " - Error: '" + processMessage + "'";
                    shortSummaryLog += Environment.NewLine;
                }
                else
                {
                    // This branch is also taken when the descriptor read failed, not only on
                    // cancellation; in both cases no final ack is sent.
                    shortSummaryLog += "\tCancellation requested.";
                    return;
                }

                // End of handshake
                if (string.IsNullOrEmpty(processMessage))
                    shortSummaryLog += "\tHandshake - End of handshake" + Environment.NewLine;
                else
                    shortSummaryLog += "\tHandshake - End of handshake (Error: '" + processMessage + "')" + Environment.NewLine;

                return;
            }
            catch (ObjectDisposedException odException)
            {
                // A disposed socket is treated as routine and logged at info level; any other
                // disposed object is logged as an error.
                if (odException.ObjectName == "System.Net.Sockets.Socket")
                {
                    LogInfo("Socket disposed");
                }
                else
                {
                    LogError(string.Format("AcceptAsyncCallback - DisposedError: ErrorMessage={0}, ObjectName={1}, ErrorType={2}.", odException.Message, odException.ObjectName, odException.GetType()));
                }
            }
            catch (SocketException sException)
            {
                // Socket failures are logged together with both error codes, and the callback then
                // ends normally.
                LogError(string.Format("AcceptAsyncCallback - Socket error: ErrorMessage={0}, ErrorCode={1}, SocketErrorCode={2}, ErrorType={3}.", sException.Message, sException.ErrorCode, sException.SocketErrorCode, sException.GetType()));
            }
            catch (Exception ex)
            {
                // A null state means the failure came before the cast, so there is no endpoint to
                // add to the message.
                if (state == null)
                    LogException(ex);
                else
                {
                    Exception extraEx = new Exception(string.Format("Error in socket ({0}): {1}", state.LocalEndPoint, ex.Message), ex);
                    LogException(extraEx);
                }
            }
            finally
            {
                // Not null only once EndAccept has succeeded, so there is never an attempt to
                // close a connection that was not accepted.
                if (receiveHandlerSocket != null)
                {
                    shortSummaryLog += string.Format("\tShutting down and closing for socket {0}.{1}", state.LocalEndPoint, Environment.NewLine);
                    try
                    {
                        // Shutdown throws if the panel has already reset the connection; the catch
                        // lets Close still run.
                        receiveHandlerSocket.Shutdown(SocketShutdown.Both);
                    }
                    catch (SocketException)
                    {
                        // The panel has already reset the connection; the socket is closed all the same.
                    }
                    receiveHandlerSocket.Close();
                }

                // End of callback
                shortSummaryLog += string.Format("\tAcceptAsyncCallback finished for socket {0}.{1}", state.LocalEndPoint, Environment.NewLine);
                
                // Log in console
                LogDebug(shortSummaryLog);
                // An empty summary means the accept never completed.
                if (string.IsNullOrEmpty(summaryLog))
                    LogInfo("AcceptAsyncCallback executed.");
                else
                    LogInfo(summaryLog);

                // Log process messages in file
                if (GalaxySettings.Default.DevMode_Enable == true)
                {
                    // Errors while writing the file are logged and not rethrown, so the callback
                    // always finishes.
                    try
                    {
                        string folder = GalaxySettings.Default.DevMode_MessagesFolder;
                        if (!System.IO.Directory.Exists(folder))
                            System.IO.Directory.CreateDirectory(folder);
                        // The file name is a timestamp down to milliseconds, so each callback gets
                        // its own file unless two finish within the same millisecond.
                        System.IO.File.WriteAllText(folder + "\\" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".txt", shortSummaryLog);
                    }
                    catch (Exception processErrorEx)
                    {
                        LogException("Fail writing handshake of listening", processErrorEx);
                    }
                }
            }
        }
    }
}
