/*
 * Implements the module over a TCP socket channel that a subclass supplies. The read task takes
 * one byte at a time: the first byte of a frame tells SIAMessage how many more bytes to read. The
 * complete frame is checked and dispatched, and a short frame is answered with a Reject.
 * ProcessSocketException sorts socket errors into those that only need another read and those that
 * need a reconnect at the top of the next loop. Send frames data with SIAMessageBuilder and writes
 * it only while the channel is connected.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using TORDABEX.Galaxy.Common.Configurations;
using TORDABEX.Galaxy.Communication.CommModules.RS232.RS232WithSocket.SocketChannel;
using TORDABEX.Galaxy.Communication.Processes;
using TORDABEX.SIA;
using TORDABEX.SIA.Constants;

namespace TORDABEX.Galaxy.Communication.CommModules.RS232.RS232WithSocket
{
    internal abstract class RS232SocketModuleBase : RS232ModuleBase
    {
        protected abstract ISocketChannel Channel { get; }


        /// <summary>
        /// In milliseconds, taken from settings; it is also the pause after an empty read and after
        /// host-unreachable or reset errors.
        /// </summary>
        public override int ReadTimeout { get; protected set; }

        protected RS232SocketModuleBase(string galaxyId, GalaxySettings settings, GalaxyProcess galaxyProcess) : base(galaxyId, settings, galaxyProcess)
        {
            ReadTimeout = settings.RS232_Socket_ReadTimeout_InMilliseconds;

            var msg = $@"RS232 Socket module base, module configuration:" + Environment.NewLine;
            msg += $"\tReadTimeout: {ReadTimeout}{Environment.NewLine}";

            LogInfo(msg);
        }

        #region Common logic
        /// <summary>
        /// A SocketException becomes a message and false, which makes Start throw; any other
        /// exception passes on to the caller.
        /// </summary>
        protected override bool Connect(out string message)
        {
            try
            {
                Channel.Connect();
                message = $"Connected: {Channel.IsConnected}";

                return true;
            }
            catch (SocketException sockex)
            {
                ProcessSocketException(sockex, TimeSpan.FromMilliseconds(ReadTimeout), out _, out message);
                return false;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        protected override void Disconnect()
        {
            Channel.Close();
        }

        /// <summary>
        /// Loops until _run is cleared. A reconnect is tried when the previous socket error asked
        /// for one or the channel reports it is disconnected. A reconnect that throws skips the
        /// read, and the error handler decides whether the next iteration tries again.
        /// </summary>
        protected override void ReadSerialPortTask()
        {
            byte b;
            var reConnectionWasNeeded = false;

            while (_run)
            {
                try
                {
                    if (reConnectionWasNeeded || !Channel.IsConnected)
                    {
                        LogInfo($"Trying to reconnect...");
                        Channel.Reconnect();

                        if (Channel.IsConnected)
                        {
                            LogInfo("Connected!");
                        }
                        else
                        {
                            LogError("Reconnection failed");
                        }
                    }

                    if (Channel.Read(out b))
                    {
                        LogDebug("-----------------------------------------------------------------------------------------------------------------");
                        LogDebug("Reading bytes");

                        var all = new List<byte>();

                        all.Add(b);
                        // GetDataSize gives, from the first byte, the number of bytes that follow.
                        // If it gives 5, for example, up to 5 more bytes are read and the frame is
                        // 6 bytes long.
                        var bytesToRead = SIAMessage.GetDataSize(b);

                        var read = 0;
                        // Stops early when a read returns no byte because the peer closed. A
                        // receive timeout instead raises a SocketException, and the partial frame,
                        // held only in this local list, is lost.
                        while (read < bytesToRead && Channel.Read(out b))
                        {
                            all.Add(b);

                            read++;
                        }

                        // Only a frame of the announced length is parsed; a short one gets a
                        // Reject instead.
                        if (read==bytesToRead)
                        {
                            LogDebug("Message is complete, processing.");
                            LogDebug_BytesReceivedOrSent(all.ToArray());

                            var message = new SIAMessage(all, true);
                            // CheckIntegrity sends its own Reject for a bad frame, so nothing more
                            // is needed here when it fails.
                            if (CheckIntegrity(message)) //Check Header and checksum
                            {
                                ProcessMessageReceived(message);
                            }

                            all.Clear();
                        }
                        else
                        {
                            Send(BlockCodes.Reject, "", out _, out _);
                        }
                        
                        LogDebug("It readed all the buffer");
                        LogDebug("-----------------------------------------------------------------------------------------------------------------");
                    }
                    else
                    {
                        // Read returned false because the peer closed, and SyncSocketChannel then
                        // closes its socket. After this pause, the next iteration sees IsConnected
                        // false and reconnects.
                        LogDebug($"Waiting for next message: {TimeSpan.FromMilliseconds(ReadTimeout)}.");

                        // Well, nothing readed, sleep the same amount of time that silence timeout is configured
                        Thread.Sleep(ReadTimeout);
                    }

                    // Cleared only after an iteration without exception; a TimeoutException or
                    // other non-socket exception leaves the previous reconnect request in place.
                    reConnectionWasNeeded = false;
                }
                catch (TimeoutException)
                {
                    LogDebug("ReadSerialPortTask timeout.");
                }
                catch (SocketException sockex)
                {
                    ProcessSocketException(sockex, TimeSpan.FromMilliseconds(ReadTimeout), out reConnectionWasNeeded, out _);
                }
                catch (Exception ex)
                {
                    LogException($"ReadSerialPortTask failed - {ex.GetType()}: {ex.Message}", ex);
                }
            }
        }

        /// <summary>
        /// Maps a socket error to a log line and a reconnect flag. TimedOut only means no data came
        /// within the receive timeout, so it asks for no reconnect; every other case asks for one.
        /// Host-unreachable and reset errors also sleep timeToWaitForNextLoop first, so that
        /// retries are spaced out.
        /// </summary>
        protected void ProcessSocketException(SocketException sockex, TimeSpan timeToWaitForNextLoop, out bool tryConnect, out string socketErrorMessage)
        {
            switch (sockex.SocketErrorCode)
            {
                case SocketError.TimedOut:
                    socketErrorMessage = $"Timeout: '{sockex.Message}'";

                    LogDebug("Timeout, no messages");
                    tryConnect = false;
                    break;
                case SocketError.ConnectionRefused:
                    socketErrorMessage = $"CONNECTION REFUSED TO [{Channel.IP}:{Channel.Port}]: " + sockex.Message;
                    LogError(socketErrorMessage);

                    tryConnect = true;
                    break;
                case SocketError.ConnectionAborted:
                    socketErrorMessage = $"Connection closed ({sockex.ErrorCode} - {sockex.SocketErrorCode}): {sockex.Message}";

                    LogError(socketErrorMessage);

                    tryConnect = true;

                    break;
                case SocketError.HostDown:
                case SocketError.HostUnreachable:
                case SocketError.HostNotFound:
                    socketErrorMessage = $"Host unrecheable ({sockex.ErrorCode} - {sockex.SocketErrorCode}). Waiting {timeToWaitForNextLoop} for next lopp.{Environment.NewLine}\t{sockex.Message}";

                    LogError(socketErrorMessage);

                    tryConnect = true;

                    // Host unreachable, sleep the same amount of time that silence timeout is configured
                    Thread.Sleep(timeToWaitForNextLoop);

                    break;
                case SocketError.ConnectionReset:
                    socketErrorMessage = $"Connection reset ({sockex.ErrorCode} - {sockex.SocketErrorCode}). Waiting {timeToWaitForNextLoop} for next lopp.{Environment.NewLine}\t{sockex.Message}";

                    LogError(socketErrorMessage);

                    tryConnect = true;

                    // Connection reset, sleep the same amount of time that silence timeout is configured
                    Thread.Sleep(timeToWaitForNextLoop);

                    break;
                default:
                    socketErrorMessage = sockex + ": " + sockex.Message;
                    LogException(socketErrorMessage, sockex);

                    tryConnect = true;
                    break;
            }
        }
        #endregion

        #region Send & Receive
        /// <summary>
        /// Builds a framed buffer with checksum and writes it while the channel is connected.
        /// sentMessage is filled even when the write is skipped, and the bytes are logged either
        /// way; only a build failure returns a null message.
        /// </summary>
        public override bool Send(BlockCodes blockCode, string data, out SIAMessage sentMessage, out string errorMessage)
        {
            byte[] buffer;

            if (SIAMessageBuilder.CreateMessage_WithBit7_WithChecksum(blockCode, data, out buffer, out errorMessage))
            {
                sentMessage = new SIAMessage(buffer);

                bool success;
                if (Channel.IsConnected)
                {
                    //Send
                    Channel.Send(buffer);
                    success = true;
                }
                else
                {
                    errorMessage = $"It can NOT write to serial port (CanWrite={Channel.IsConnected}), message";
                    LogError(errorMessage);
                    success = false;
                }

                if (!string.IsNullOrEmpty(errorMessage))
                    LogError($"Error sending message: {errorMessage}");

                LogDebug_BytesReceivedOrSent(buffer);

                return success;
            }

            errorMessage = $"Can't create message to send: {errorMessage}";
            sentMessage  = null;
            return false;
        }
        #endregion
    }
}
