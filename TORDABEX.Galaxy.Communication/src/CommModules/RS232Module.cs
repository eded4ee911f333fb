/*
 * Drives a Galaxy panel over a serial port, acting both as the command sender and as the listener
 * for panel events. Start opens the port and launches a background loop that reads incoming SIA
 * messages and routes each one through ProcessDataReceived. DoHandShake sends the PIN and then
 * blocks on a ManualResetEvent. The read loop answers the configuration reply by sending the
 * pending command, and a Control, Extend, Ack or Nack reply, an unexpected block code or an
 * exception sets the event. Unsolicited ID, open/close and ASCII messages are acknowledged and
 * assembled into one event that is passed to Enqueue.
 */
using System;
using System.IO.Ports;
using System.Threading.Tasks;
using TORDABEX.Galaxy.Common;
using TORDABEX.SIA;
using TORDABEX.SIA.Constants;
using System.Collections.Generic;
using System.Collections.Concurrent;
using TORDABEX.Galaxy.Communication.ListenerCommunication;
using TORDABEX.Galaxy.Common.Configurations;
using TORDABEX.Galaxy.Communication.ClientCommunication;
using System.Threading;
using System.Diagnostics;
using LogSources = TORDABEX.Galaxy.Common.LoggerDefinitions.LogSources;

namespace TORDABEX.Galaxy.Communication.CommModules
{
    internal partial class RS232Module : ICommModule, IGalaxyListener
    {
        /// <summary>
        /// The read loop signals this when a reply ends the exchange. DoHandShake resets it before
        /// sending the PIN and again after collecting results, so a stale signal cannot end the
        /// next wait early.
        /// </summary>
        private readonly ManualResetEvent _mre = new ManualResetEvent(false);
        private readonly ConcurrentQueue<Tuple<BlockCodes, string>> _commandsRequested = new ConcurrentQueue<Tuple<BlockCodes, string>>();
        /// <summary>
        /// Written by both DoHandShake and the read task, hence concurrent. TryAdd keeps the first
        /// entry for a step, so a second reply of the same kind during one handshake is dropped.
        /// </summary>
        private readonly ConcurrentDictionary<HandshakeStep, Tuple<SIAMessage, string>> _tempHandshakeMessages = new ConcurrentDictionary<HandshakeStep, Tuple<SIAMessage, string>>();

        private GalaxySettings _settings;
        private SerialPort _serialPort;
        private Task _readSerialPortTask;
        private bool _run;
        /// <summary>
        /// Pairs the ID from the last ID message with the event being built. The Id case sets it,
        /// and the OpenClosingBy_UserID and Ascii cases that follow fill it in.
        /// </summary>
        private Tuple<string, SIAMessage> _retSIAMessage;

        #region Private stuff for Handshake
        /// <summary>
        /// Holds the block code and data to send once the panel's configuration reply arrives. It
        /// is null outside a handshake, which lets the Config case tell a late reply from a live
        /// one.
        /// </summary>
        private Tuple<BlockCodes, string> _tempCommandInProcess;
        #endregion

        #region Serial port specific properties

        public string GalaxyPIN { get; set; }
        public string PortName { get; set; }
        public int BaudRate { get; set; }
        public Parity Parity { get; set; }
        public int DataBits { get; set; }
        public StopBits StopBits { get; set; }
        public Handshake Handshake { get; set; }
        public int ReadTimeout { get; set; }
        public int WriteTimeout { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// The defaults give COM1 at 9600 baud, 8 data bits, no parity, one stop bit and 1000 ms
        /// timeouts. These properties can be changed, but Connect copies them to the port only when
        /// it first creates it, so later changes do not reach an existing port.
        /// </summary>
        public RS232Module(GalaxySettings settings)
        {
            _settings = settings;
            
            // for SerialPort class
            GalaxyPIN = settings.ProtocolPIN;

            PortName = "COM1";
            BaudRate = 9600;
            Parity = Parity.None;
            DataBits = 8;
            StopBits = StopBits.One;
            Handshake = Handshake.None;
            ReadTimeout = 1000;
            WriteTimeout = 1000;
        }

        #endregion

        public void AddTimers(Dictionary<string, GalaxyTimer> connTimers)
        {
            
        }

        public void Start()
        {
            // 1. Open port
            string message;
            if(!Connect(out message))
            {
                throw new ApplicationException("Cant connect to serial port: " + message);
            }

            
            Logger.LogInfo(LogSources.CommListenerRS232, "Listener is running, stop before restart");
            _run = true;
                // The task gets the current port instance. Connect reuses that instance, so
                // DoHandShake writes on the same port the task reads.
                _readSerialPortTask = Task.Factory.StartNew(() => ReadSerialPortTask(_serialPort));
        }

        public void Stop()
        {
            // The read loop checks _run only between reads, so it ends after its current read
            // completes or times out.
            _run = false;

            if (_serialPort != null)
            {
                _serialPort.Close();
            }
        }


        /// <summary>
        /// Task to read port continuously
        /// For handshake:
        ///     1. Create message sent by Galaxy
        ///     2. Process it to see if message is ok
        ///     3. Go on with step
        /// </summary>
        private void ReadSerialPortTask(SerialPort sp)
        {
            while (_run)
            {
                try
                {
                    // The buffer is sized from BytesToRead at this moment. Bytes arriving before
                    // the Read below are left for the next pass.
                    byte[] bytesReceived = new byte[sp.BytesToRead];
                    SIAMessage response;

                    if(sp.BytesToRead > 0)
                    {
                        sp.Read(bytesReceived, 0, bytesReceived.Length);
                    }
                    else
                    {
                        // With nothing waiting, ReadLine blocks for up to ReadTimeout (1000 ms by
                        // default) and returns the text before the newline, which is re-encoded as
                        // ASCII.
                        string tempResp = sp.ReadLine();
                        bytesReceived = System.Text.Encoding.ASCII.GetBytes(tempResp);
                    }

                    // The bytes are parsed as one SIAMessage and passed on together with the port,
                    // so replies go back on the same line.
                    response = new SIAMessage(bytesReceived);

                    ProcessDataReceived(sp, response);
                }
                catch (TimeoutException)
                {
                    // The TimeoutException is normal as the ReadLine is blocking
                    // with the ReadTimeout set.
                }
                catch (Exception ex)
                {
                    // Other errors are logged, and the loop keeps running while _run is true.
                    Logger.LogException(LogSources.CommListenerRS232, ex);
                }
            }
        }

        #region Handshake stuff

        /// <summary>
        /// Returns false only when the port cannot be opened. Once the PIN is sent it returns true
        /// whether the wait was signalled or timed out, so callers must read the returned steps to
        /// learn the outcome.
        /// </summary>
        public bool DoHandShake(BlockCodes blockCode, string data, out Dictionary<int, Tuple<SIAMessage, string>> handshakeMessages)
        {
            #region Check connection

            string errorMessage;
            if(!Connect(out errorMessage))
            {
                // This entry is not cleared on this path; the next call clears it before its PIN.
                _tempHandshakeMessages.TryAdd(HandshakeStep.A__Connect, new Tuple<SIAMessage, string>(null, errorMessage));
                Logger.LogError(LogSources.CommListenerRS232, $"Can't connect to RS232 module, can't process message: blockcode '{blockCode}', data <<{data}>>.");
                handshakeMessages = new Dictionary<int, Tuple<SIAMessage, string>>();
                return false;
            }

            #endregion


            #region Handshake process

            #region Send pin

            // drop what arrived between handshakes, so only this handshake's replies end the wait
            _tempHandshakeMessages.Clear();
            _mre.Reset();

            // store message in queues to use when the module raise DataReceived event
            _tempCommandInProcess = new Tuple<BlockCodes,string>(blockCode, data);

            string txtToLog = $"Sending pin message - {DateTime.Now}{Environment.NewLine}";

            SIAMessage messageSent;
            // send pin
            if(Send(BlockCodes.Pin, GalaxyPIN, out messageSent, out errorMessage))
            {
                _tempHandshakeMessages.TryAdd(HandshakeStep.B__Send_Pin, new Tuple<SIAMessage,string>(messageSent, "Pin " + GalaxyPIN + " sent ok"));
            }
            else
            {
                _tempHandshakeMessages.TryAdd(HandshakeStep.B__Send_Pin, new Tuple<SIAMessage,string>(messageSent, $"Pin {GalaxyPIN} sent with error: {messageSent}."));
            }

            #endregion Send pin

            // Wait for DataReceived event to signal in ReadSerialPortTask
            // to end the handshake
            Stopwatch partialTimer = Stopwatch.StartNew();
            txtToLog = "Waiting for end of handshake" + Environment.NewLine;
            Logger.LogInfo(LogSources.CommListenerRS232, txtToLog);

            // The timeout setting is checked only here, after the PIN is already written. A value
            // of 0 or less throws instead of waiting.
            if(_settings.DevMode_TimeOutToCheckRS232Handshake <= 0)
            {
                throw new ApplicationException("TimeOutToCheckRS232Handshake has to be greater than 0; please specify parameter in milliseconds");
            }

            // Blocks this caller until the read task sets the event or the timeout passes. On
            // timeout, for example when no Control or Ack reply arrives within the configured
            // milliseconds, reset is false, and the steps gathered so far are still returned.
            bool reset = _mre.WaitOne(_settings.DevMode_TimeOutToCheckRS232Handshake);
            partialTimer.Stop();
            Logger.LogInfo(LogSources.CommListenerRS232, $"Wait ended, sending response - Signaled: {reset}, elapsed time: {partialTimer.Elapsed}{Environment.NewLine}");


            // convert temp messages to return value
            handshakeMessages = Convert(_tempHandshakeMessages);

            #endregion Handshake process


            // clear temp arquives and reset event
            _tempHandshakeMessages.Clear();
            // From here on, a late Config reply finds no command and is logged as discarded
            // instead of triggering a control send.
            _tempCommandInProcess = null;
            _mre.Reset();

            return true;
        }

        /// <summary>
        /// Creates and configures the port once, reopens it if Stop closed it, or leaves an open
        /// port alone. Any exception from Open, such as a missing or busy COM port, becomes false
        /// with its message.
        /// </summary>
        private bool Connect(out string message)
        {
            try
            {
                if (_serialPort == null)
                {
                    _serialPort = new SerialPort();
                    _serialPort.PortName = PortName;
                    _serialPort.BaudRate = BaudRate;
                    _serialPort.Parity = Parity;
                    _serialPort.DataBits = DataBits;
                    _serialPort.StopBits = StopBits;
                    _serialPort.Handshake = Handshake;
                    _serialPort.ReadTimeout = ReadTimeout;
                    _serialPort.WriteTimeout = WriteTimeout;


                    // Handlers are attached only when the port is created, so reopening does not
                    // attach them twice.
                    _serialPort.ErrorReceived += OnSerialPortErrorReceived;
                    _serialPort.PinChanged += OnSerialPortPinChanged;

                    _serialPort.Open();

                    message = "Connection created and port opened";
                }
                else if (!_serialPort.IsOpen)
                {
                    _serialPort.Open();
                    message = "Connection reopened";
                }
                else
                {
                    message = "Already connected";
                }

                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        private void OnSerialPortPinChanged(object sender, SerialPinChangedEventArgs e)
        {
            Logger.LogInfo(LogSources.CommListenerRS232, "Serial pin changed: " + e.EventType.ToString());
        }

        private void OnSerialPortErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            Logger.LogError(LogSources.CommListenerRS232, "Error received: " + e.EventType.ToString());
        }

        /// <summary>
        /// Runs on the read task for every message and dispatches on block code; the loop ignores
        /// the return value. A bad checksum is only logged, and the message is still processed.
        /// </summary>
        private bool ProcessDataReceived(SerialPort sp, SIAMessage response)
        {
            try
            {
                byte checkSumCalculated;
                string checkSumResult;
                if (!response.CheckChecksum(out checkSumCalculated, out checkSumResult))
                {
                    Logger.LogError(LogSources.CommListenerRS232, "Checksum of received message is not valid: " + checkSumResult + ", but continue anyway");
                }

                BlockCodes blockCode = response.BlockCode;
                switch (blockCode)
                {
                    case BlockCodes.Configuration:
                        {
                            #region Config message

                            // put message in queue
                            _tempHandshakeMessages.TryAdd(HandshakeStep.C__Receive_Config, new Tuple<SIAMessage, string>(response, "Config message received"));

                            // send control received
                            SIAMessage messageSent;
                            string errorMessage;
                            // Config arrives in reply to the PIN. If a handshake is live, the
                            // stored command is sent now, which is the step that moves the
                            // exchange forward. If the send fails to build a message,
                            // D__Send_Control records a null message.
                            if(_tempCommandInProcess != null)
                            {
                                Send(_tempCommandInProcess.Item1, _tempCommandInProcess.Item2, out messageSent, out errorMessage);
                                _tempHandshakeMessages.TryAdd(HandshakeStep.D__Send_Control, new Tuple<SIAMessage, string>(messageSent, "Control command '" + _tempCommandInProcess.Item2 + "' sent."));
                            }
                            else
                            {
                                // No pending command means the handshake has already returned.
                                // Whatever steps are in the dictionary, including this Config, are
                                // written to the log.
                                string txt = $"Handshake ended after timeout ({_settings.DevMode_TimeOutToCheckRS232Handshake} milliseconds), messages discarded: ";
                                foreach(var item in _tempHandshakeMessages)
                                {
                                    txt += $"\t{item.Key}) SIA message [{item.Value.Item1}] - Error/ok message: [{item.Value.Item2}]{Environment.NewLine}";
                                }

                                Logger.LogError(LogSources.CommListenerRS232, txt);
                            }

                            #endregion

                            return true;
                        }
                    case BlockCodes.Control:
                    case BlockCodes.Extend:
                    case BlockCodes.Ack:
                    case BlockCodes.Nack:
                        {
                            _tempHandshakeMessages.TryAdd(HandshakeStep.E__Receive_ControlExtendAckOrNack, new Tuple<SIAMessage, string>(response, "Control, Extend, Ack or Nack message received"));

                            // remove from queue
                            Tuple<BlockCodes, string> controlPin;
                            // Removes one entry from _commandsRequested if there is one. On an
                            // empty queue TryDequeue returns false and nothing changes.
                            _commandsRequested.TryDequeue(out controlPin);
                            controlPin = null;

                            // signal event to end handshake
                            _mre.Set();

                            return true;
                        }
                    case BlockCodes.Id:
                        {
                            // The ID is echoed back as the Ack data and kept for acknowledging the
                            // event messages that follow.
                            string id = response.DataAsString;
                            Logger.LogInfo(LogSources.CommListenerRS232, $"Galaxy - ID msg ('#') received; ID is {id}, msg: [{response}]{Environment.NewLine}");

                            SIAMessage messageSent;
                            string errorMessage;
                            Send(BlockCodes.Ack, id, out messageSent, out errorMessage);
                            if (string.IsNullOrEmpty(errorMessage))
                            {
                                Logger.LogInfo(LogSources.CommListenerRS232, "\tAck to ID msg sent." + Environment.NewLine);
                            }
                            else
                            {
                                Logger.LogInfo(LogSources.CommListenerRS232, "\tAck to ID msg sent (Error: '" + errorMessage + "')." + Environment.NewLine);
                            }

                            // save received ID for next messages like events
                            _retSIAMessage = new Tuple<string, SIAMessage>(id, new SIAMessage());

                            return true;
                        }
                    case BlockCodes.OpenClosingBy_UserID:
                        {
                            // put raw message and check checksum
                            _retSIAMessage.Item2.RawMessage = response.RawMessage;
                            string returningMessage;
                            // The checksum result is computed here but not logged or acted on.
                            _retSIAMessage.Item2.CheckChecksum(out checkSumCalculated, out returningMessage);

                            Logger.LogInfo(LogSources.CommListenerRS232, $"\tEvent msg ('{(char)_retSIAMessage.Item2.BlockCode}') received: [{response}]");

                            SIAMessage messageSent;
                            string errorMessage;
                            Send(BlockCodes.Ack, _retSIAMessage.Item1, out messageSent, out errorMessage);
                            Logger.LogInfo(LogSources.CommListenerRS232, "\tAck to event msg (block code 'N' or 'O') sent");

                            if (!string.IsNullOrEmpty(errorMessage))
                            {
                                Logger.LogInfo(LogSources.CommListenerRS232, " - Error: '" + errorMessage + "'." + Environment.NewLine);
                            }

                            return true;
                        }
                    case BlockCodes.Ascii:
                        {
                            // Completes the event with its text and passes it, with the port name,
                            // to Enqueue. The same object stays in _retSIAMessage until the next
                            // ID message replaces it.
                            _retSIAMessage.Item2.EventDescriptor = response.DataAsString;

                            Logger.LogInfo(LogSources.CommListenerRS232, $"\tASCII (event descriptor) received: {response}{Environment.NewLine}");

                            Enqueue(sp.PortName, _retSIAMessage.Item2);
                            Logger.LogInfo(LogSources.CommListenerRS232, $"\tMessage enqueued to be sent to Milestone.{Environment.NewLine}");

                            SIAMessage messageSent;
                            string errorMessage;
                            Send(BlockCodes.Ack, _retSIAMessage.Item1, out messageSent, out errorMessage);
                            Logger.LogInfo(LogSources.CommListenerRS232, "\tAck to Ascii msg sent." + Environment.NewLine);

                            if (!string.IsNullOrEmpty(errorMessage))
                            {
                                Logger.LogInfo(LogSources.CommListenerRS232, " - Error: '" + errorMessage + "'." + Environment.NewLine);
                            }

                            return true;
                        }

                    default:
                        {
                            // Any other block code ends a waiting handshake with an F__Error
                            // entry. Outside a handshake, the next DoHandShake resets the event
                            // before it waits.
                            _tempHandshakeMessages.TryAdd(HandshakeStep.F__Error, new Tuple<SIAMessage, string>(response, $"Unexpected block code: {blockCode}"));

                            // signal event to end handshake
                            _mre.Set();

                            return false;
                        }
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including a failed write, are recorded as F__Error with an empty
                // SIAMessage and end the wait, so DoHandShake returns at once instead of timing
                // out.
                _tempHandshakeMessages.TryAdd(HandshakeStep.F__Error, new Tuple<SIAMessage, string>(new SIAMessage(), ex.Message));

                // signal event to end handshake
                _mre.Set();

                return false;
            }
        }

        #region Conversion

        /// <summary>
        /// Enumerates a snapshot of the concurrent dictionary. Its keys are unique, so Add never
        /// meets a duplicate.
        /// </summary>
        private Dictionary<int, Tuple<SIAMessage, string>> Convert(ConcurrentDictionary<HandshakeStep, Tuple<SIAMessage, string>> messages)
        {
            Dictionary<int, Tuple<SIAMessage, string>> ret = new Dictionary<int, Tuple<SIAMessage, string>>();
            foreach (var item in messages)
            {
                ret.Add((int)item.Key, item.Value);
            }

            return ret;
        }

        #endregion Conversion

        /// <summary>
        /// Send - sends message
        /// </summary>
        /// <param name="blockCode"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private bool Send(BlockCodes blockCode, string data, out SIAMessage messageSent, out string errorMessage)
        {
            byte[] sentBytes;
            string errorMsg;
            // Builds the frame with SIAMessageBuilder, then re-parses the bytes and checks their
            // checksum before writing. Only a message that passes is put on the wire.
            if (SIAMessageBuilder.CreateMessage(false, blockCode, data, out sentBytes, out errorMsg))
            {
                // send
                messageSent = new SIAMessage(sentBytes);
                byte checkSumCalculated;
                string checkSumResult;
                if (messageSent.CheckChecksum(out checkSumCalculated, out checkSumResult))
                {
                    // The port must already be open. Write can throw, for example on a timeout
                    // after WriteTimeout ms, and the exception reaches the caller.
                    _serialPort.Write(sentBytes, 0, sentBytes.Length);
                    // An empty errorMessage marks success, which the Id case tests with
                    // IsNullOrEmpty.
                    errorMessage = "";
                    return true;
                }
                // At this point messageSent holds the parsed message even though nothing was
                // written.
                errorMessage = $"Error creating message to send: {messageSent} - Checksum: {checkSumResult}";
                return false;
            }

            errorMessage = "Can't create message to send: " + errorMsg;
            messageSent = null;
            return false;
        }
        #endregion Handshake stuff
    }
}
