using TORDABEX.Galaxy.Common;
using TORDABEX.Galaxy.Common.Configurations;
using static TORDABEX.Galaxy.Common.LoggerDefinitions;
using TORDABEX.Galaxy.Communication.Processes;
using TORDABEX.SIA;
using TORDABEX.SIA.Constants;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;

namespace TORDABEX.Galaxy.Communication.CommModules.RS232.RS232Directly
{
    /// <summary>
    /// RS232 communication module that communicates with COM port directly.
    /// </summary>
    /// <seealso cref="RS232ModuleBase" />
    public abstract class RS232ComModuleBase : RS232ModuleBase
    {
        /// <summary>
        /// The serial port
        /// </summary>
        protected SerialPort _serialPort;

        /// <summary>
        /// Gets the galaxy pin.
        /// </summary>
        /// <value>
        /// The galaxy pin.
        /// </value>
        public string GalaxyPIN { get; protected set; }

        /// <summary>
        /// String that represents the COM port to be used (e.g.: COM3).
        /// </summary>
        public string PortName { get; protected set; }

        /// <summary>
        /// Gets the baud rate.
        /// </summary>
        /// <value>
        /// The baud rate.
        /// </value>
        public int BaudRate { get; protected set; }

        /// <summary>
        /// Parity protocol to be used.
        /// </summary>
        public Parity Parity { get; protected set; }

        /// <summary>
        /// Data bits to be used.
        /// </summary>
        public int DataBits { get; protected set; }

        /// <summary>
        /// StopBits protocol to be used.
        /// </summary>
        public StopBits StopBits { get; protected set; }

        /// <summary>
        /// Handshake protocol to be used.
        /// </summary>
        public Handshake Handshake { get; protected set; }

        /// <summary>
        /// Gets the read timeout in milliseconds.
        /// </summary>
        /// <value>
        /// The read timeout in milliseconds.
        /// </value>
        public override int ReadTimeout { get; protected set; }

        /// <summary>
        /// Gets the write timeout in milliseconds.
        /// </summary>
        /// <value>
        /// The write timeout in milliseconds.
        /// </value>
        public int WriteTimeout { get; protected set; }

        /// <summary>
        /// Gets a value indicating whether this instance is connected.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is connected; otherwise, <c>false</c>.
        /// </value>
        public bool IsConnected
        {
            get
            {
                if (_serialPort == null) return false;
                return this._serialPort.IsOpen;
            }
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="RS232ComModuleBase"/> class.
        /// </summary>
        /// <param name="galaxyId">The galaxy identifier.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="galaxyProcess">The galaxy process.</param>
        public RS232ComModuleBase(string galaxyId, GalaxySettings settings, GalaxyProcess galaxyProcess)
            : base(galaxyId, settings, galaxyProcess)
        {
            GalaxyPIN = settings.ProtocolPIN;
            PortName = settings.RS232_PortName;
            BaudRate = settings.RS232_BaudRate;
            Parity = settings.RS232_Parity;
            DataBits = settings.RS232_Databits;
            StopBits = settings.RS232_StopBits;
            Handshake = settings.RS232_Handshake;
            ReadTimeout = settings.RS232_Com_ReadTimeout_InMilliseconds;
            WriteTimeout = settings.RS232_Com_WriteTimeout_InMilliseconds;

            string msgConfigLoaded =
                $"RS232 COM module (directly) configuration:{Environment.NewLine}" +
                $"\tPortName: {PortName}{Environment.NewLine}" +
                $"\tBaudRate: {BaudRate}{Environment.NewLine}" +
                $"\tParity: {Parity.ToString()}{Environment.NewLine}" +
                $"\tDataBits: {DataBits}{Environment.NewLine}" +
                $"\tStopBits: {StopBits.ToString()}{Environment.NewLine}" +
                $"\tHandshake: {Handshake.ToString()}{Environment.NewLine}" +
                $"\tReadTimeout: {ReadTimeout}{Environment.NewLine}" +
                $"\tWriteTimeout: {WriteTimeout}{Environment.NewLine}";

            LogInfo(msgConfigLoaded);
        }



        /// <summary>
        /// Terminate resources and loops.
        /// </summary>
        protected override void Disconnect()
        {
            if (_serialPort != null) _serialPort.Close();
        }

        /// <summary>
        /// Connects to serial COM port.
        /// </summary>
        /// <param name="message">The error message if any.</param>
        /// <returns><c>true</c> if connection is ok; otherwise, <c>false</c>.</returns>
        protected override bool Connect(out string message)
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
                    _serialPort.ErrorReceived += OnSerialPortErrorReceived;
                    _serialPort.PinChanged += OnSerialPortPinChanged;
                    _serialPort.Open();
                    message = "Connection created and port opened";
                }
                else
                {
                    if (!_serialPort.IsOpen)
                    {
                        _serialPort.Open();
                        message = "Connection reopened";
                    }
                    else
                    {
                        message = "Already connected";
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Reads the serial port continously.
        /// If a complete message is recieved process it.
        /// </summary>
        protected override void ReadSerialPortTask()
        {
            byte[] _readBuffer = new byte[1];
            while (_run)
            {
                try
                {
                    LogDebug($"There is {_serialPort.BytesToRead} bytes to read");

                    if (_serialPort.BytesToRead > 0)
                    {
                        LogDebug("-----------------------------------------------------------------------------------------------------------------");
                        LogDebug("Reading bytes");

                        List<byte> messageBytes = new List<byte>();

                        _serialPort.Read(_readBuffer, 0, 1);
                        byte newByte = _readBuffer[0];
                        messageBytes.Add(newByte);

                        int dataSizeToRead = SIAMessage.GetDataSize(newByte);
                        int dataSizeRead = 0;
                        while (dataSizeRead < dataSizeToRead)
                        {
                            // Read waits up to ReadTimeout for the next byte, as the line brings
                            // them one by one; only if none comes in that time is the message cut.
                            try
                            {
                                _serialPort.Read(_readBuffer, 0, 1);
                            }
                            catch (TimeoutException)
                            {
                                break;
                            }
                            newByte = _readBuffer[0];
                            messageBytes.Add(newByte);
                            dataSizeRead++;
                        }

                        if (dataSizeRead == dataSizeToRead)
                        {
                            LogDebug("Message is complete, processing.");
                            LogDebug_BytesReceivedOrSent(messageBytes.ToArray());
                            SIAMessage siaMessage = new SIAMessage(messageBytes, true);
                            if (CheckIntegrity(siaMessage))
                            {
                                ProcessMessageReceived(siaMessage);
                            }

                            messageBytes.Clear();
                        }
                        else
                        {
                            SIAMessage messageRejected;
                            string errorMessage;
                            // The message is incomplete, so it is rejected.
                            Send(BlockCodes.Reject, String.Empty, out messageRejected, out errorMessage);
                        }

                        LogDebug("It readed all the buffer");
                        LogDebug("-----------------------------------------------------------------------------------------------------------------");

                    }
                    else
                    {
                        LogDebug($"Waiting for next message: {TimeSpan.FromMilliseconds(this.ReadTimeout)}.");
                        Thread.Sleep(this.ReadTimeout);
                    }
                }
                catch (TimeoutException)
                {
                    LogDebug("ReadSerialPortTask timeout.");
                }
                catch (Exception exSerialPortRead)
                {
                    LogException($"ReadSerialPortTask failed - {exSerialPortRead.GetType()}: {exSerialPortRead.Message}", exSerialPortRead);
                }
            }
        }

        /// <summary>
        /// Sends a <paramref name="dataToSend" /> to daughter board.
        /// </summary>
        /// <param name="blockCode">The block code.</param>
        /// <param name="dataToSend">The data to send.</param>
        /// <param name="sentMessage">The sent message.</param>
        /// <param name="errorMessage">The error message.</param>
        /// <returns>
        ///   <c>true</c> if it send ok; otherwise, <c>false</c>.
        /// </returns>
        public override bool Send(BlockCodes blockCode, string dataToSend, out SIAMessage sentMessage, out string errorMessage)
        {
            bool sendOk;
            byte[] message;
            if (SIAMessageBuilder.CreateMessage_WithBit7_WithChecksum(blockCode, dataToSend, out message, out errorMessage))
            {
                sentMessage = new SIAMessage(message);

                if (_serialPort.BaseStream.CanWrite)
                {
                    _serialPort.Write(message, 0, message.Length);
                    sendOk = true;
                }
                else
                {
                    errorMessage = $"It can NOT write to serial port (CanWrite={_serialPort.BaseStream.CanWrite}), message";
                    LogError(errorMessage);
                    sendOk = false;
                }

                if (!string.IsNullOrEmpty(errorMessage))
                {
                    LogError($"Error sending message: " + errorMessage);
                }

                LogDebug_BytesReceivedOrSent(message);
            }
            else
            {
                errorMessage = $"Can't create message to send: " + errorMessage;
                sentMessage = null;
                sendOk = false;
            }

            return sendOk;
        }

        /// <summary>
        /// Called when [serial port pin changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SerialPinChangedEventArgs"/> instance containing the event data.</param>
        private void OnSerialPortPinChanged(object sender, SerialPinChangedEventArgs e)
        {
            LogInfo($"OnSerialPortPinChanged - Serial pin changed: " + e.EventType.ToString());
        }

        /// <summary>
        /// Called when [serial port error received].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SerialErrorReceivedEventArgs"/> instance containing the event data.</param>
        private void OnSerialPortErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            LogError($"OnSerialPortErrorReceived - Error received: " + e.EventType.ToString());
        }

    }
}
