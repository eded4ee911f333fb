/*
 * Accepts TCP connections from panels on every IPv4 and IPv6 unicast address of the
 * non-receive-only interfaces at the configured port, runs a stepwise handshake on each, and hands
 * the received event to a per-panel queue. Start runs BeginAccepts on a pool task, which binds one
 * listening socket per address, then loops: it arms BeginAccept on each idle socket and blocks on
 * mre. Each AcceptAsyncCallback sets mre at once so the loop re-arms, then reads the ID, event and
 * descriptor blocks with acks between them and enqueues the message under the remote IP string,
 * signalling that panel's processor event. Stop cancels cts and sets mre so the loop wakes, leaves
 * and closes its listening sockets.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using TORDABEX.Galaxy.Common;
using TORDABEX.Galaxy.Common.Configurations;
using TORDABEX.Galaxy.Communication.Milestone;

namespace TORDABEX.Galaxy.Communication.ListenerCommunication
{
   internal class GalaxyListener : IGalaxyListener
   {
      /// <summary>
      /// Passed to Listen to ask for the largest pending-connection queue; the operating system
      /// caps the value to its own limit.
      /// </summary>
      private const int BACKLOG = int.MaxValue;
        private Task task;
        /// <summary>
        /// Created by Start; its cancellation ends the accept loop and makes a running handshake
        /// stop at its next step check.
        /// </summary>
        private CancellationTokenSource cts;
      /// <summary>
      /// Woken by every accept callback and by Stop, and the accept loop blocks on it between
      /// rounds. It stays null until BeginAccepts has bound its sockets, so a Stop before then only
      /// cancels.
      /// </summary>
      private ManualResetEvent mre;
      /// <summary>
      /// False only during the first accept round, which logs each socket on its own line; later
      /// rounds log the endpoints on one line separated by '; '.
      /// </summary>
      private bool showedFirstTime;
      private TORDABEX.Galaxy.Common.Configurations.GalaxySettings settings;

      /// <summary>
      /// Per-panel message queues keyed by the remote IP string; the instance passed in is kept, so
      /// messages enqueued here are seen by every other holder of it.
      /// </summary>
      public ConcurrentDictionary<string, ConcurrentQueue<TORDABEX.SIA.SIAMessage>> SharedQueues { get; private set; }
        /// <summary>
        /// Per-panel signals under the same keys as SharedQueues; Enqueue sets one after adding a
        /// message.
        /// </summary>
        public Dictionary<string, ManualResetEvent> MREListenerAndProcessors { get; private set; }
        public int ListeningPort { get; private set; }

        /// <summary>
        /// Connection check timers keyed by panel IP string, filled by AddTimers and reset on each
        /// accepted connection from that IP.
        /// </summary>
        private readonly Dictionary<string, GalaxyTimer> timers = new Dictionary<string, GalaxyTimer>();

      #region Constructors

      /// <summary>
      /// Create an instance of listener, that will use existing queues and ManualResetEvents and the configured port to start a listener in a new task.
      /// </summary>
      /// <param name="sharedQueues">Queue that has been added in Galaxy, only this queue will be used by this class</param>
      /// <param name="mreListenerAndProcessors">Reference to MRE of listener-processor in order to set it when new message arrives, setting this signal will trigger the processor that will process the queue</param>
      /// <param name="settings">Settings holding the socket port where the listener will listen for messages</param>
        public GalaxyListener(ConcurrentDictionary<string, ConcurrentQueue<TORDABEX.SIA.SIAMessage>> sharedQueues, Dictionary<string, ManualResetEvent> mreListenerAndProcessors,
                              TORDABEX.Galaxy.Common.Configurations.GalaxySettings settings)
        {
            // settings isn't checked with the two collections, so a null settings throws at the
            // port read below instead.
            if (sharedQueues == null || mreListenerAndProcessors == null)
            {
                throw new InvalidConfigurationException("GalaxyListener can't run without SharedQueue and MREListenerAndProcessor");
            }
            this.SharedQueues = sharedQueues;
            this.MREListenerAndProcessors = mreListenerAndProcessors;
            ListeningPort = settings.Ethernet_ListenerPort;
         this.settings = settings;
      }

      #endregion Constructors

      #region Public Methods

      public void Start()
      {
         cts = new CancellationTokenSource();
         // If the token is already cancelled when StartNew is called, BeginAccepts never runs;
         // otherwise the loop itself polls cts.IsCancellationRequested.
         this.task = Task.Factory.StartNew(BeginAccepts, this.cts.Token);
        }

      public void AddTimers(Dictionary<string, GalaxyTimer> connTimers)
      {
         foreach (var ct in connTimers)
         {
            // Dictionary.Add throws on a key already present, so adding a timer for an IP that
            // already has one fails partway, keeping the entries added before it.
            timers.Add(ct.Key, ct.Value);
         }
      }

      public void Stop()
        {
            // Cancelling before setting mre means the woken loop sees the cancellation on its next
            // check. Each step is skipped while its object hasn't been created yet.
            if (cts != null)
            {
                cts.Cancel();
            }

            if (mre != null)
            {
                mre.Set();
            }
        }
      #endregion Public Methods

      #region Private Methods

      private void BeginAccepts()
      {
         try
         {
            // Look all network interfaces for IPv4 or IPv6 addresses in all interfaces
            var listIP4_IP6_Addresses = from i in NetworkInterface.GetAllNetworkInterfaces()
                                        where i.IsReceiveOnly == false
                                        from addr in i.GetIPProperties().UnicastAddresses
                                        select addr.Address into address
                                        where address.AddressFamily == AddressFamily.InterNetwork ||
                                              address.AddressFamily == AddressFamily.InterNetworkV6
                                        select address;

            // Holds only sockets that bound and started listening; an address that fails, such as
            // one whose port is already in use, is logged and skipped. If none bind, the loop
            // still runs with nothing to accept until Stop.
            var listenerSockets = new List<Socket>();
            var strSocket = "Listening in: " + Environment.NewLine;

            // For each address we create a listener socket
            foreach (var ipAddress in listIP4_IP6_Addresses)
            {
               try
               {
                  var ss = new Socket(ipAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                  var ep = new IPEndPoint(ipAddress, ListeningPort);

                  ss.Bind(ep);
                  ss.Listen(BACKLOG);
                  listenerSockets.Add(ss);
                  strSocket += $"\tSocket info - LocalEndPoint: {ss.LocalEndPoint}, AddressFamily: {ss.AddressFamily}, ProtocolType: {ss.ProtocolType}. {Environment.NewLine}";
               }
               catch (SocketException)
               {
                  LogError($"Can't bind or listen in address '{ipAddress}'");
               }
               catch (Exception ex)
               {
                  LogException(new Exception($"Can't bind or listen in address '{ipAddress}'", ex));
               }
            }

            LogInfo(strSocket);

            // Manual reset: it stays set until the loop resets it, so a Set from a callback that
            // lands between rounds isn't lost.
            mre = new ManualResetEvent(false);

            // loop listening in any address for connections until cancellation requested
            LogInfo("Starting endless loop");
            strSocket = "";
            // Maps each listening socket to its outstanding accept. Because any callback or Stop
            // wakes the loop, this keeps a second BeginAccept from being issued on a socket whose
            // first one is still waiting.
            var pendingAccepts = new Dictionary<Socket, IAsyncResult>();

            while (!cts.IsCancellationRequested)
            {
               // Reset comes before arming: a callback that fires while sockets are being armed
               // sets the event afterwards, so WaitOne returns at once instead of blocking with
               // that socket unarmed.
               mre.Reset();

               strSocket += "Accepting connections for sockets: " + Environment.NewLine;
               if (showedFirstTime) strSocket += "\t";
               foreach (var s in listenerSockets)
               {
                  // Only a socket whose last accept has completed is armed again
                  if (pendingAccepts.ContainsKey(s) && !pendingAccepts[s].IsCompleted) continue;
                  // Prepare listener to accept in any address every new connection
                  pendingAccepts[s] = s.BeginAccept(AcceptAsyncCallback, new StateForAsyncCallbacks(s));
                  if (showedFirstTime)
                     strSocket += $"{s.LocalEndPoint}; ";
                  else
                     strSocket += $"\tSocket {s.LocalEndPoint} is ready to accept connections (Hashcode: {s.GetHashCode()}).{Environment.NewLine}";
               }
               LogInfo(strSocket);


               LogInfo("Wait until a connection is made and processed before continuing.");
               strSocket = "";

               showedFirstTime = true;
               // wait until connection made to resume looping and listening
               this.mre.WaitOne();
            }

            // Reached only after the loop wakes from WaitOne and sees the cancellation that Stop
            // requested.
            LogInfo("Listener - closing sockets due stop requested.");

            // Closing all listener sockets
            foreach (var s in listenerSockets)
            {
               try
               {
                  LogInfo($"\tSocket shutting down - LocalEndPoint: {s.LocalEndPoint}, AddressFamily: {s.AddressFamily}, ProtocolType: {s.ProtocolType}.");
                  // A listening socket is never connected, and Shutdown would throw on it
                  if (s.Connected) s.Shutdown(SocketShutdown.Both);

                  LogInfo($"\tSocket closing - LocalEndPoint: {s.LocalEndPoint}, AddressFamily: {s.AddressFamily}, ProtocolType: {s.ProtocolType}.");
                  // Closing a listening socket ends its pending BeginAccept; that callback's
                  // EndAccept then throws, and the callback's catch logs it.
                  s.Close();

                  LogInfo($"\tSocket closed - LocalEndPoint: {s.LocalEndPoint}, AddressFamily: {s.AddressFamily}, ProtocolType: {s.ProtocolType}.");
               }
               catch (Exception ex)
               {
                  LogException(ex);
               }
            }

            LogInfo("Listener - sockets closed, finished normally.");
         }
         catch (Exception ex)
         {
            // Any exception outside the per-socket handlers, such as one from enumerating the
            // interfaces, ends the listener task after being logged here.
            Logger.LogException(LoggerDefinitions.LogSources.SIAListener, ex);
         }
      }

      /// <summary>
      /// Async callback for every socket listener calling BeginAccept
      /// </summary>
      /// <param name="ar"></param>
      private void AcceptAsyncCallback(IAsyncResult ar)
      {
         // Assigned in the first statement of the try, so the catch and finally can name the
         // listening endpoint of a failure that came later.
         StateForAsyncCallbacks state = null;
         string debugMessage;
         // infoMessage collects only the received blocks and the enqueue note for the info log;
         // debugInfoMessage traces every step and is what dev mode writes to a file.
         string infoMessage = "AcceptAsyncCallback" + Environment.NewLine + "\tMessages of event:" + Environment.NewLine;
         string debugInfoMessage = "AcceptAsyncCallback" + Environment.NewLine + "\tNew connection started, starting handshake for new event:" + Environment.NewLine;

            // Signal and continue process
            Socket s = null;
            // Signalled before anything else so the accept loop wakes and re-arms this listening
            // socket, whose accept has completed, letting another panel connect while this
            // handshake runs.
            if (mre != null)
            {
               debugInfoMessage += $"\tSending signal to accept new connections.{Environment.NewLine}";
               mre.Set();
            }

            try
            {
               // get listener socket
               state = (StateForAsyncCallbacks)ar.AsyncState;
               var serverSocket = state.ListenerSocket;

               debugInfoMessage += $"\tAcceptAsyncCallback started for socket {state.LocalEndPoint}.{Environment.NewLine}";


               byte[] buffer;
               int tempBytesRead;
               // This overload also returns any data that arrived with the accept; buffer and
               // tempBytesRead go unused, and the messenger reads every block from s itself.
               s = serverSocket.EndAccept(out buffer, out tempBytesRead, ar);
               debugInfoMessage += $"\tConnection accepted from: {s.RemoteEndPoint}{Environment.NewLine}";

               // The key is the remote address, IPv4 or IPv6. It must match the keys used for the
               // timers and queues.
               var ip = ((IPEndPoint)s.RemoteEndPoint).Address.ToString();

               // Runs before any handshake step, so a connection resets its timer even when the
               // handshake later fails.
               ResetCheckConnectionTimer(ip);

               // New Ethernet Messenger object to handle messages
               var messenger = new EthernetMessenger(s);
               string errorMessage;
               TORDABEX.SIA.SIAMessage message;

               // GalaxyEndPoint holds the panel's remote endpoint; RawMessage and EventDescriptor
               // are filled by later steps before this object is enqueued.
               var siaMessage = new TORDABEX.SIA.SIAMessage { GalaxyEndPoint = s.RemoteEndPoint };

               debugInfoMessage += "\tWaiting to receive ID message" + Environment.NewLine;
               // Step 1, the ID block; its data text is the id that each ack below sends back.
               bool ret = messenger.Receive_IdMessage(out message, out errorMessage);

               string id = message.DataAsString;
               debugMessage = $"\tGalaxy - ID msg ('#') received; ID is {id}, msg: [{message}]{Environment.NewLine}";
               debugInfoMessage += debugMessage;
               infoMessage += debugMessage;

               if (!ret)
               {
                  debugInfoMessage += $"\tReceived ID message (# block) is wrong, aborting handshake in step 1 (it will no respond an ack to the ID msg)." + Environment.NewLine;
                  return;
               }

               // Each step first checks cts, so after Stop the handshake returns at its next step
               // without sending anything more; the finally block still closes s.
               if (!cts.IsCancellationRequested)
               {
                  // Step 2, ack the ID; ret from the send decides whether to go on, while
                  // errorMessage is only logged.
                  ret = messenger.Send_Ack(id, out errorMessage);

                  if (String.IsNullOrEmpty(errorMessage))
                     debugInfoMessage += $"\tAck to ID msg sent." + Environment.NewLine;
                  else
                     debugInfoMessage += "\tAck to ID msg sent (Error: '" + errorMessage + "')." + Environment.NewLine;
               }
               else
               {
                  debugInfoMessage += "\tCancellation requested.";
                  return;
               }

               if (!ret)
               {
                  debugInfoMessage += $"\tIt failed to send ack message, aborting handshake in step 2 (it will no respond an ack to the ID msg)." + Environment.NewLine;
                  return;
               }

               if (!cts.IsCancellationRequested)
               {
                  // Step 3, the event block, new ('N') or old ('O'); its raw bytes go into
                  // siaMessage, whose BlockCode then supplies the character shown in the log line.
                  ret = messenger.Receive_NewOrOldEvent(out message, out errorMessage);
                  siaMessage.RawMessage = message.RawMessage;
                  siaMessage.CheckChecksum(out byte _, out string _);
                  debugMessage = $"\tGalaxy - Event msg ('{(char)siaMessage.BlockCode}') received: [{message}]";
                  if (!(String.IsNullOrEmpty(errorMessage)))
                     debugMessage += " - Handshake process message: '" + errorMessage + "'";
                  debugMessage += "." + Environment.NewLine;
                  debugInfoMessage += debugMessage;
                  infoMessage += debugMessage;
               }
               else
               {
                  debugInfoMessage += "\tCancellation requested.";
                  return;
               }

               if (!ret)
               {
                  debugInfoMessage += $"\tIt failed to read Event msg (N block (new event) or O Block (old event)), aborting handshake in step 3 (it will no respond an ack to the ID msg)." + Environment.NewLine;
                  return;
               }

               if (!cts.IsCancellationRequested)
               {
                  // Step 4, ack the event block.
                  ret = messenger.Send_Ack(id, out errorMessage);
                  debugInfoMessage += $"\tAck to event msg (block code 'N' or 'O') sent";
                  if (!(String.IsNullOrEmpty(errorMessage)))
                     debugInfoMessage += $" - Error: '" + errorMessage + "'" + Environment.NewLine;
                  debugInfoMessage += $"." + Environment.NewLine;
               }
               else
               {
                  debugInfoMessage += "\tCancellation requested.";
                  return;
               }

               if (!ret)
               {
                  debugInfoMessage += $"\tIt failed to send ack message, aborting handshake in step 4 (it will no respond an ack to the Event msg)." + Environment.NewLine;
                  return;
               }

               if (ret && !cts.IsCancellationRequested)
               {
                  // Step 5, the ASCII event descriptor block; its data text becomes
                  // siaMessage.EventDescriptor.
                  ret = messenger.Receive_EventDescriptor(out message, out errorMessage);
                  siaMessage.EventDescriptor = message.DataAsString;
                  debugMessage = $"\tGalaxy - ASCII (event descriptor) received: {message}{Environment.NewLine}";
                  debugInfoMessage += debugMessage;
                  infoMessage += debugMessage;
               }
               else
               {
                  debugInfoMessage += "\tCancellation requested.";
                  return;
               }

               // It It doesn't matter that this message can't be read, it continues sending the message with empty Ascii message
               if (!ret)
               {
                  debugInfoMessage += $"\tIt failed to read Event descriptor msg (A block), handshake will continue." + Environment.NewLine;
               }

               // Enqueued whether or not step 5 succeeded and before the last ack, so a panel that
               // drops the connection before that ack still has its event delivered.
               Enqueue(ip, siaMessage);
               debugMessage = $"\tMessage enqueued in order to be sent to Milestone.{Environment.NewLine}";
               debugInfoMessage += debugMessage;
               infoMessage += debugMessage;

               // When step 5 failed, ret is false and the else branch runs: no final ack is sent
               // and the method returns with the message already enqueued.
               if (ret && !cts.IsCancellationRequested)
               {
                  ret = messenger.Send_Ack(id, out errorMessage);
                  debugInfoMessage += $"\tAck to Ascii msg sent";
                  if (!(String.IsNullOrEmpty(errorMessage)))
                     debugInfoMessage += $" - Error: '" + errorMessage + "'";
                  debugInfoMessage += Environment.NewLine;
               }
               else
               {
                  debugInfoMessage += "\tCancellation requested.";
                  return;
               }

               if (String.IsNullOrEmpty(errorMessage))
                  debugInfoMessage += "\tEnd of handshake" + Environment.NewLine;
               else
                  debugInfoMessage += "\tEnd of handshake (Error: '" + errorMessage + "')" + Environment.NewLine;
         }
         catch (Exception ex)
         {
            if (state == null)
            {
               LogException(ex);
            }
            else
            {
               var exInfo = new Exception($"Error in socket ({state.LocalEndPoint}): {ex.Message}", ex);
               LogException(exInfo);
            }
         }
         finally
         {
            // close socket
            if (s != null)
            {
               // Runs whether the handshake finished, returned early or threw, so each accepted
               // connection is closed; a failed Shutdown is swallowed so that Close still runs.
               debugInfoMessage += $"\tShutting down and closing for socket {state.LocalEndPoint}.{Environment.NewLine}";
               try
               {
                  s.Shutdown(SocketShutdown.Both);
               }
               catch (SocketException)
               {
                  // The panel has already reset or closed the connection; the socket is closed below.
               }
               s.Close();
            }

            debugInfoMessage += $"\tAcceptAsyncCallback finished for socket {state.LocalEndPoint}.{Environment.NewLine}";

            // Both logs are written once, after the socket is closed, each as a single entry
            // covering the whole handshake.
            LogDebug(debugInfoMessage);
            LogInfo(infoMessage);

            // Save a raw message in file for debug
            if (GalaxySettings.Default.DevMode_Enable)
            {
               try
               {
                  var directory = GalaxySettings.Default.DevMode_MessagesFolder;
                  if (!Directory.Exists(directory))
                     Directory.CreateDirectory(directory);

                  File.WriteAllText(directory + @"\" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".txt", debugInfoMessage);
               }
               catch (Exception ex)
               {
                  Logger.LogException(LoggerDefinitions.LogSources.SIAListener, "Fail writing handshake of listening", ex);
               }

            }
         }
      }

      private void ResetCheckConnectionTimer(string galaxyIp)
      {
         // Connections from an IP with no registered timer leave every timer untouched.
         if (timers.ContainsKey(galaxyIp))
         {
            timers[galaxyIp].Reset();
         }
      }

      private void Enqueue(string galaxyIp, TORDABEX.SIA.SIAMessage siaMessage)
      {
         // A message is kept only if both a queue and a signal exist for the IP; otherwise it is
         // logged as an error and dropped. The signal is set after the enqueue, so the woken
         // processor finds the message.
         if (SharedQueues.ContainsKey(galaxyIp) && MREListenerAndProcessors.ContainsKey(galaxyIp))
         {
            SharedQueues[galaxyIp].Enqueue(siaMessage);
            MREListenerAndProcessors[galaxyIp].Set();
         }
         else
         {
            Logger.LogError(LoggerDefinitions.LogSources.SIAListener, $"Cant add message <<{siaMessage}>> in Galaxy '{galaxyIp}', please check configuration.");
         }
      }

      private void LogDebug(string message)
      {
         Logger.LogDebug(LoggerDefinitions.LogSources.SIAListener, message);
      }

      private void LogInfo(string message)
      {
         Logger.LogInfo(LoggerDefinitions.LogSources.SIAListener, message);
      }

      private void LogError(string message)
      {
         Logger.LogError(LoggerDefinitions.LogSources.SIAListener, message);
      }

      private void LogException(Exception ex)
      {
         Logger.LogException(LoggerDefinitions.LogSources.SIAListener, ex);
      }

      #endregion Private Methods
   }

}
