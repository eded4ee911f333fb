/*
 * Binds the socket module to a synchronous channel and supplies the handshake reply handlers. Each
 * handler looks at the request at the head of the command queue, records the reply as a handshake
 * step and signals the request. Config moves it on with Continue, while Control, Extend, Ack and
 * Reject finish it with End. DoHandShakeSync removes the request, so a reply with no queued
 * request means the handshake already timed out, and the handler returns false.
 */
using System;
using TORDABEX.Galaxy.Common.Configurations;
using TORDABEX.Galaxy.Communication.ClientCommunication;
using TORDABEX.Galaxy.Communication.CommModules.RS232.RS232WithSocket.SocketChannel;
using TORDABEX.Galaxy.Communication.Interfaces;
using TORDABEX.Galaxy.Communication.ListenerCommunication;
using TORDABEX.Galaxy.Communication.Processes;
using TORDABEX.SIA;

namespace TORDABEX.Galaxy.Communication.CommModules.RS232.RS232WithSocket
{
    internal class RS232SocketModuleSync : RS232SocketModuleBase, ICommunicationModule, IGalaxyListener, IHandshaker
    {
        private readonly SyncSocketChannel _channel;

        protected override ISocketChannel Channel => _channel;

        /// <summary>
        /// False when no channel exists; otherwise the channel's own connection state.
        /// </summary>
        public bool IsConnected => _channel == null ? false : _channel.IsConnected;

        public RS232SocketModuleSync(string galaxyId, GalaxySettings settings, GalaxyProcess galaxyProcess) : base(galaxyId, settings, galaxyProcess)
        {
            _channel = new SyncSocketChannel(settings.RS232_Socket_IP, settings.RS232_Socket_Port, settings.RS232_Socket_ReadTimeout_InMilliseconds);

            var msg = $@"RS232 Socket module, channel configuration:" + Environment.NewLine;
            msg += $"\tIP: " + _channel.IP + Environment.NewLine;
            msg += $"\tPort: {_channel.Port}{Environment.NewLine}";
            msg += $"\tReadTimeout: {_channel.ReceiveTimeout}{Environment.NewLine}";

            LogInfo(msg);
        }
        /// <summary>
        /// Only synchronous handshakes exist here; this returns false without sending anything.
        /// </summary>
        public override bool DoHandShakeAsync(SIA.Constants.BlockCodes blockCode, string data, Action<bool, string, Handshake> callback)
        {
            LogInfo($"{GetType()} doesn't support Handshake ASYNC");

            return false;
        }

        protected override bool ProcessMessageReceived_Config(SIAMessage response)
        {
            _controlCommands.TryPeek(out var request);

            if (request == null)
            {
                LogError("Config (@) message received after timeout");
                return false;
            }

            // DoHandShakeSync also writes to this step dictionary from another thread, so each
            // write takes the lock.
            lock (request.HandshakeMessages)
                request.HandshakeMessages.Add(HandshakeStep.C__Receive_Config, new Tuple<SIAMessage, string>(response, ""));
            request.Continue();

            return true;
        }

        protected override bool ProcessMessageReceived_ControlExtend(SIAMessage response)
        {
            _controlCommands.TryPeek(out var request);

            if (request == null)
            {
                LogError("Control (C) or Extend (X) message received after timeout");
                return false;
            }

            lock (request.HandshakeMessages)
                request.HandshakeMessages.Add(HandshakeStep.E__Receive_ControlExtendAckOrNack, new Tuple<SIAMessage, string>(response, ""));
            // End gets true for every final reply, and DoHandShakeSync reports success only by
            // whether a reply came before its wait ran out.
            request.End(true, "");
            
            return true;
        }

        protected override bool ProcessMessageReceived_Ack(SIAMessage response)
        {
            _controlCommands.TryPeek(out var request);

            if (request == null)
            {
                LogError("'Ack' (8) message received after timeout");
                return false;
            }

            lock (request.HandshakeMessages)
                request.HandshakeMessages.Add(HandshakeStep.E__Receive_ControlExtendAckOrNack, new Tuple<SIAMessage, string>(response, ""));
            request.End(true, "");

            return true;
        }

        protected override bool ProcessMessageReceived_Reject(SIAMessage response)
        {
            _controlCommands.TryPeek(out var request);

            if (request == null)
            {
                LogError("'Reject' (9) message received after timeout");
                return false;
            }

            lock (request.HandshakeMessages)
                request.HandshakeMessages.Add(HandshakeStep.E__Receive_ControlExtendAckOrNack, new Tuple<SIAMessage, string>(response, ""));
            // A Reject also ends the request with true; the recorded step holds the reply itself,
            // so callers can tell a Reject from an Ack.
            request.End(true, "");

            return true;
        }
    }
}
