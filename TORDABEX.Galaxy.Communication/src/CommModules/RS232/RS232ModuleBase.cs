/*
 * Runs the SIA side of a link to one panel and leaves connecting, raw reading and sending to
 * subclasses. Start connects and launches a long-running read task, which passes each complete
 * frame to CheckIntegrity and then to ProcessMessageReceived; that method dispatches on the block
 * code. Event frames (N or O) are queued and paired with the descriptor (A) frame that follows.
 * The pair is dropped as a repeat or forwarded to the GalaxyProcess message queue. DoHandShakeSync
 * queues a ControlCommand and sends a PIN and then the command, while the reply handlers on the
 * read task find and signal that request; a static lock lets one handshake run at a time across
 * all instances.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using TORDABEX.Galaxy.Common;
using TORDABEX.Galaxy.Common.Configurations;
using TORDABEX.Galaxy.Communication.ClientCommunication;
using TORDABEX.Galaxy.Communication.ListenerCommunication;
using TORDABEX.Galaxy.Communication.Processes;
using TORDABEX.SIA;
using TORDABEX.SIA.Constants;

namespace TORDABEX.Galaxy.Communication.CommModules.RS232
{
    public abstract class RS232ModuleBase
    {
        /// <summary>
        /// A repeat of an event id that was already forwarded is sent on again only when more than
        /// this much time has passed since it was last forwarded; a gap of exactly 10 s still
        /// counts as a repeat.
        /// </summary>
        protected static readonly TimeSpan ELAPSED_TIME_TO_RESEND_EVENT = TimeSpan.FromSeconds(10);

        /// <summary>
        /// Each module instance (one per panel) keeps its own event queue, dedup table and command
        /// queue, so one panel's events and replies are never paired with another's.
        /// </summary>
        protected readonly ConcurrentQueue<EventReceived>     _eventsReceived = new ConcurrentQueue<EventReceived>();
        /// <summary>
        /// Keyed by event id, each entry holding the moment that id was last forwarded;
        /// EnqueueInMilestoneQueue uses it to drop repeats.
        /// </summary>
        protected readonly ConcurrentDictionary<string, EventReceived> _eventsProcessed = new ConcurrentDictionary<string, EventReceived>();
        /// <summary>
        /// Pending handshake requests: DoHandShakeSync enqueues and dequeues them, while the reply
        /// handlers on the read task only peek at the head.
        /// </summary>
        protected readonly ConcurrentQueue<ControlCommand> _controlCommands = new ConcurrentQueue<ControlCommand>();
        /// <summary>
        /// Static, so it is shared by every module instance: handshakes on different panels in the
        /// same process also wait for each other.
        /// </summary>
        protected static readonly object                          _commandLock = new object();

        private readonly string _galaxyId;

        protected GalaxySettings _settings;
        protected GalaxyProcess  _galaxyProcess;
        protected Task           _readTask;
        /// <summary>
        /// The read loop runs while this is true; Stop clears it, and the loop ends at its next
        /// check.
        /// </summary>
        protected bool           _run;

        /// <summary>
        /// In milliseconds in the socket subclass; each of the two handshake waits lasts up to five
        /// times this value.
        /// </summary>
        public abstract int ReadTimeout { get; protected set; }

        protected RS232ModuleBase(string galaxyId, GalaxySettings settings, GalaxyProcess galaxyProcess)
        {
            _galaxyId      = galaxyId;
            _settings      = settings;
            _galaxyProcess = galaxyProcess;
        }

        /// <summary>
        /// Connects first and throws if that fails, so no read task starts on a dead link; _run is
        /// set before the task starts so that its loop does not exit at once.
        /// </summary>
        public void Start()
        {
            string errorMessage;
            bool connected = Connect(out errorMessage);
            if (connected)
                LogInfo("Listener is running, stop before restart");
            else
                throw new ApplicationException("Cant connect to serial port: " + errorMessage);

            _run = true;

            _readTask = Task.Factory.StartNew(() => ReadSerialPortTask(), TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// _run is cleared before disconnecting so that the read loop, on its next check, ends
        /// instead of starting another iteration.
        /// </summary>
        public void Stop()
        {
            _run = false;
            Disconnect();
        }

        /// <summary>
        /// Reset by ProcessMessageReceived on every frame that passed the integrity check; it may
        /// be null, and then nothing is reset.
        /// </summary>
        public GalaxyTimer GalaxyTimer { get; set; }

        protected abstract bool Connect(out string message);

        protected abstract void ReadSerialPortTask();

        protected abstract void Disconnect();

        #region Checksum and SiaMessage building
        /// <summary>
        /// Parse checks header and checksum. On failure the panel is sent a Reject and false is
        /// returned, so the caller must drop the frame, as the read loop does.
        /// </summary>
        protected bool CheckIntegrity(SIAMessage response)
        {
            string errorParsing;

            //Check Header and checksum            
            bool parsed = response.Parse(out errorParsing);

            if (parsed)
            {
                var msg = $"Message received is VALID:{Environment.NewLine}";
                msg += $"\tBlocCode= {response.BlockCode.ToString()} ({(char)response.BlockCode}){Environment.NewLine}";
                msg += $"\tData=[{response.DataAsString}]{Environment.NewLine}";
                msg += $"\tRawMessage=[{response.RawMessageAsString}]{Environment.NewLine}";

                LogDebug(msg);

                return true;
            }
            else
            {
                var msg = $"Message received is INVALID:{Environment.NewLine}";
                msg += $"\tMessage: {Environment.NewLine}";
                msg += $"\t\t{response.ToString()}{Environment.NewLine}";
                msg += $"\tChecksum or parse is not valid: {errorParsing}{Environment.NewLine}";
                msg += $"\tSending Reject";

                LogError(msg);

                Send(BlockCodes.Reject, "", out _, out _);

                LogInfo($"Reject message sent to invalid message received.");

                return false;
            }
        }

        /// <summary>
        /// Sends an Ack with no data and returns Send's result; the argument only names the
        /// acknowledged message in the log.
        /// </summary>
        protected bool SendAck(string messageToRespondAck)
        {
            var success = Send(BlockCodes.Ack, "", out var sent, out var errorMsg);

            if (string.IsNullOrEmpty(errorMsg))
                LogDebug($"Ack to {messageToRespondAck} msg sent; ack msg: [{sent}]");
            else
                LogError($"Ack to {messageToRespondAck} msg sent with error: '{errorMsg}'.{Environment.NewLine}");

            return success;
        }
        #endregion

        #region Handshake logic
        public abstract bool DoHandShakeAsync(BlockCodes blockCode, string data, Action<bool, string, Handshake> callback);

        /// <summary>
        /// Runs the handshake: queue the request, send the PIN, wait for the panel's Config reply,
        /// send the command, then wait for its Ack, Reject, Control or Extend reply. Returns true
        /// only when the second wait is signaled in time; the steps recorded so far come back in
        /// handshakeMessages either way.
        /// </summary>
        public virtual bool DoHandShakeSync(BlockCodes blockCode, string data, out Handshake handshakeMessages)
        {
            lock (_commandLock)
            {
                var sw   = new Stopwatch();
                sw.Start();

                var auto = new AutoResetEvent(false);

                //crear un request y encolarlo
                var request = new ControlCommand(blockCode, data, new Handshake(), auto);

                SIAMessage siaMessage;

                // The request is queued before the PIN is sent, so that the panel's Config reply,
                // however quick, finds it.
                _controlCommands.Enqueue(request);

                Send(BlockCodes.Pin, _settings.ProtocolPIN, out var send_pin, out var errorSentPin);

                lock (request.HandshakeMessages)
                    request.HandshakeMessages.Add(HandshakeStep.B__Send_Pin, new Tuple<SIAMessage, string>(send_pin, errorSentPin));

                // Waits up to five read timeouts for the event handed to the request, and the
                // Config handler moves the request on with Continue. With ReadTimeout 2000 ms, for
                // example, this wait lasts up to 10 s, and the final wait lasts up to another 10
                // s.
                var success_ack_pin = auto.WaitOne(this.ReadTimeout * 5);
                // On timeout the request is dequeued, so a late Config reply finds an empty queue
                // and is logged as arriving after timeout.
                if (!success_ack_pin)
                {
                    // Pin got no response: exit.
                    _controlCommands.TryDequeue(out request);

                    handshakeMessages = request.HandshakeMessages;
                    return false;
                }

                Send(blockCode, data, out siaMessage, out var resultError);

                // _commandLock keeps other handshakes out, so the head of the queue is still this
                // request; peeking only reloads it.
                _controlCommands.TryPeek(out request);

                lock (request.HandshakeMessages)
                    request.HandshakeMessages.Add(HandshakeStep.D__Send_Control, new Tuple<SIAMessage, string>(siaMessage, resultError));

                // Second wait, for the reply to the command. Whatever the outcome, the request is
                // removed afterwards so that no later reply can be matched to it.
                var success = auto.WaitOne(this.ReadTimeout * 5);

                _controlCommands.TryDequeue(out request);

                handshakeMessages = request.HandshakeMessages;

                //if ack 8 or nack 9 message received in time the ok response. if not timeout
               sw.Stop();
               if (success)
               {
                   LogDebug($"Handshake OK - Elapsed time of command [{(char)blockCode}{data}]: {sw.Elapsed} ");
               }
               else
               {
                   LogError($"Handshake FAILED - Elapsed time of command [{(char)blockCode}{data}]: {sw.Elapsed} ");
               }

                return success;
            }
        }
        #endregion

        #region Messages received
        /// <summary>
        /// Called from the read task for frames that passed CheckIntegrity. Each block code goes to
        /// its handler; an unknown code, or any exception from a handler, is answered with a Reject
        /// and gives false.
        /// </summary>
        public bool ProcessMessageReceived(SIAMessage response)
        {
            var bOk = false;
            // Any frame from the panel shows that it is there.
            GalaxyTimer?.Reset();

            try
            {
                switch (response.BlockCode)
                {
                    case BlockCodes.Config:
                        LogDebug("Processing Config (@) message");
                        bOk = ProcessMessageReceived_Config(response);
                        break;
                    case BlockCodes.Control:
                    case BlockCodes.Extend:
                        LogDebug("Processing Control (C) or Extend (X) message");
                        bOk = ProcessMessageReceived_ControlExtend(response);
                        break;
                    case BlockCodes.Ack:
                        LogDebug("Processing Ack (8) message");
                        bOk = ProcessMessageReceived_Ack(response);
                        break;
                    case BlockCodes.Reject:
                        LogDebug("Processing Reject (9) message");
                        bOk = ProcessMessageReceived_Reject(response);
                        break;
                    case BlockCodes.Id:
                        LogDebug("Processing Id (#) message");
                        bOk = ProcessMessageReceived_Id(response);
                        break;
                    case BlockCodes.OldEvent:
                        LogDebug("Processing OldEvent (O) message");
                        bOk = ProcessMessageReceived_OldEvent(response);
                        break;
                    case BlockCodes.NewEvent:
                        LogDebug("Processing NewEvent (N) message");
                        bOk = ProcessMessageReceived_NewEvent(response);
                        break;
                    case BlockCodes.EventDescriptor:
                        LogDebug("Processing EventDescriptor (A) message");
                        bOk = ProcessMessageReceived_EventDescriptor(response);
                        break;
                    default:
                        LogError("ProcessDataReceived - Block code is INVALID messages:" + Environment.NewLine +
                                 "\t" + response.RawMessageAsString + Environment.NewLine +
                                 "Sending reject");
                        Send(BlockCodes.Reject, "", out _, out _);
                        bOk = false;
                        break;
                }
            }
            catch (Exception e)
            {
                LogException($"Failed ProcessDataReceived - {e.GetType()}: {e.Message}", e);

                Send(BlockCodes.Reject, "", out _, out _);

                LogInfo($"Reject (9) message sent");

                bOk = false;
            }
            finally
            {
                if (bOk)
                    LogDebug("Message received processed ok");
                else
                    LogError($"Message received processed with errors, message: [{response}]");
            }

            return bOk;
        }

        protected bool ProcessMessageReceived_Id(SIAMessage response)
        {
            string devName = response.DataAsString;

            LogDebug($"ID ('#') msg received; ID is {devName}.");

            return SendAck("ID");
        }

        protected bool ProcessMessageReceived_OldEvent(SIAMessage response)
        {
            // Event frames are only queued and acknowledged here; they are forwarded once the
            // following descriptor frame arrives.
            _eventsReceived.Enqueue(new EventReceived(DateTime.Now, response));

            LogDebug("OldEvent (O) received: Data=[" + response.DataAsString + "]");

            return SendAck("OldEvent");
        }

        protected bool ProcessMessageReceived_NewEvent(SIAMessage response)
        {
            _eventsReceived.Enqueue( new EventReceived(DateTime.Now,response));

            LogDebug("NewEvent (N) received: Data=[" + response.DataAsString + "]");

            return SendAck("NewEvent");
        }

        protected abstract bool ProcessMessageReceived_Config(SIAMessage response);

        protected abstract bool ProcessMessageReceived_ControlExtend(SIAMessage response);

        protected abstract bool ProcessMessageReceived_Ack(SIAMessage response);

        protected abstract bool ProcessMessageReceived_Reject(SIAMessage response);

        /// <summary>
        /// Forwards the descriptor and then acknowledges it. If forwarding throws, no Ack is sent
        /// and false is returned; a parse failure inside forwarding is only logged, and the Ack is
        /// still sent.
        /// </summary>
        protected bool ProcessMessageReceived_EventDescriptor(SIAMessage response)
        {
            try
            {
                var eventDescriptor = response.DataAsString;

                EnqueueInMilestoneQueue(eventDescriptor, response);

                return SendAck("EventDescriptor");
            }
            catch (Exception e)
            {
                LogException($"Failed to process EventDescriptor message - {e.GetType()}: {e.Message}", e);

                return false;
            }
        }

        /// <summary>
        /// Pairs the descriptor with the oldest queued event frame, first in first out, and
        /// forwards it unless the same id was forwarded within the last 10 s. Example: an id
        /// forwarded at 0 s is dropped at 4 s, since 4 s is not over 10 s. At 12 s it is forwarded
        /// again and its time becomes 12 s, so a repeat at 20 s is dropped.
        /// </summary>
        private void EnqueueInMilestoneQueue(string eventDescriptor, SIAMessage eventDescriptorSiaMessage)
        {
            InterProcessMessage interMessage = null;

            var timeSinceLastReceivedMessage = TimeSpan.Zero;

            // When no event is queued, the descriptor text serves as the id and the descriptor's
            // own frame as the message.
            _eventsReceived.TryDequeue(out var eventArrived);

            string id;
            SIAMessage eventArrivedMessage;
            if (eventArrived != null)
            {
                id                  = eventArrived.Id;
                eventArrivedMessage = eventArrived.SIAMessage;
            }
            else
            {
                id = eventDescriptor;
                eventArrivedMessage = eventDescriptorSiaMessage;
            }
            // Kept on the frame too, since the message processor parses it again.
            eventArrivedMessage.EventDescriptor = eventDescriptor;

            if (_eventsProcessed.ContainsKey(id))
            {
                var eventReceived = _eventsProcessed[id];

                // Measured from the last forward, not the last arrival, because dropped repeats
                // leave the stored time unchanged.
                timeSinceLastReceivedMessage = DateTime.Now - eventReceived.LastReceptionMomment;

                if (timeSinceLastReceivedMessage > ELAPSED_TIME_TO_RESEND_EVENT)
                {
                    eventReceived.LastReceptionMomment = DateTime.Now;

                    interMessage = new InterProcessMessage(eventArrivedMessage);

                    if (!interMessage.Parse(out var errorMsg))
                    {
                        LogError($"Error parsing message '{eventDescriptor}': {errorMsg}");
                        return;
                    }

                    interMessage.EventDescriptor = eventDescriptor;
                }
                else
                    interMessage = null;
            }
            else
            {
                // The id is added before parsing, so it counts as seen even when parsing then
                // fails and nothing is forwarded.
                _eventsProcessed.TryAdd(id, new EventReceived(DateTime.Now, eventArrivedMessage));

                interMessage = new InterProcessMessage(eventArrivedMessage);
                if (!interMessage.Parse(out var errorMsg))
                {
                    LogError($"Error parsing message '{eventDescriptor}': {errorMsg}");
                    return;
                }

                interMessage.EventDescriptor = eventDescriptor;
            }

            if (interMessage == null)
            {
                LogInfo($"Message <<{eventDescriptor}>> NOT enqueued, elapsed time ({timeSinceLastReceivedMessage}) didn't reach needed time ({ELAPSED_TIME_TO_RESEND_EVENT}) to resend event .");

                return;
            }

            // The message is enqueued before the handle is set, so whatever the handle wakes finds
            // the message already in the queue.
            _galaxyProcess.MessagesQueue.Enqueue(interMessage);
            _galaxyProcess.EventWaitHandler.Set();
            LogInfo($"Message <<{eventDescriptor}>> enqueued.");
        }
        #endregion

        public abstract bool Send(BlockCodes blockCode, string data, out SIAMessage messageSent, out string errorMessage);

        #region Logging
        /// <summary>
        /// Each log helper prefixes the galaxy id, so lines from several panels in one log can be
        /// told apart.
        /// </summary>
        protected void LogDebug(string message)
        {
            Logger.LogDebug(LoggerDefinitions.LogSources.ModuleCommunication, $"Galaxy '{_galaxyId}' - {message}");
        }

        /// <summary>
        /// Logs the first bytes entries (the whole buffer when bytes is null) three ways: as
        /// characters with NUL shown as \0, in hex and in decimal. Example: {0x41, 0x00} gives A\0,
        /// 0x41 0x00 and 65 0. bytes must not exceed buffer.Length.
        /// </summary>
        protected void LogDebug_BytesReceivedOrSent(byte[] buffer, int? bytes = null)
        {
            var strToLog = "\tString: <<";
            var hexToLog = "\tBytes: <<";
            var byteToLog = "\tDecimal: <<";
            var number = bytes ?? buffer.Length;
            for (var i = 0; i < number; i++)
            {
                var b = buffer[i];
                var ch = (char)b;
                if (ch == 0x00)
                {
                    strToLog += @"\0";
                }
                else
                    strToLog += ch;
                hexToLog += "0x" + b.ToString("x2") + " ";
                byteToLog += $"{b} ";
            }

            strToLog += ">>";
            hexToLog += ">>";
            byteToLog += ">>";

            LogDebug(strToLog);
            LogDebug(hexToLog);
            LogDebug(byteToLog);
        }

        protected void LogInfo(string message)
        {
            Logger.LogInfo(LoggerDefinitions.LogSources.ModuleCommunication, $"Galaxy '{_galaxyId}' - {message}");
        }

        protected void LogError(string message)
        {
            Logger.LogError(LoggerDefinitions.LogSources.ModuleCommunication, $"Galaxy '{_galaxyId}' - {message}");
        }

        protected void LogException(string message, Exception ex)
        {
            Logger.LogException(LoggerDefinitions.LogSources.ModuleCommunication, $"Galaxy '{_galaxyId}' - {message}", ex);
        }
        #endregion
    }
}
