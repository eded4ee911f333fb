using TORDABEX.Galaxy.Common.Configurations;
using TORDABEX.Galaxy.Communication.ClientCommunication;
using TORDABEX.Galaxy.Communication.Interfaces;
using TORDABEX.Galaxy.Communication.ListenerCommunication;
using TORDABEX.Galaxy.Communication.Processes;
using TORDABEX.SIA;
using TORDABEX.SIA.Constants;
using System;

namespace TORDABEX.Galaxy.Communication.CommModules.RS232.RS232Directly
{
    /// <summary>
    /// RS232 communication module that communicates with COM port directly.
    /// This module communicates synchronously.
    /// </summary>
    /// <seealso cref="TORDABEX.Galaxy.Communication.CommModules.RS232.RS232Directly.RS232ComModuleBase" />
    public class RS232ComModuleSync : RS232ComModuleBase, ICommunicationModule, IGalaxyListener, IHandshaker
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RS232ComModuleSync"/> class.
        /// </summary>
        /// <param name="galaxyId">The galaxy identifier.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="galaxyProcess">The galaxy process.</param>
        public RS232ComModuleSync(string galaxyId, GalaxySettings settings, GalaxyProcess galaxyProcess)
            : base(galaxyId, settings, galaxyProcess)
        {

        }

        /// <summary>
        /// Does the on line handshake asynchronous.
        /// This communication module only supports synchronous on line handshake so returns false always.
        /// </summary>
        /// <param name="blockCode">The block code.</param>
        /// <param name="data">The data.</param>
        /// <param name="callback">The callback.</param>
        /// <returns>
        /// true if sending message with data is ok; otherwise false.
        /// </returns>
        public override bool DoHandShakeAsync(BlockCodes blockCode, string data, Action<bool, string, Handshake> callback)
        {
            LogInfo($"{this.GetType()} doesn't support Handshake ASYNC");
            return false;
        }

        /// <summary>
        /// Processes the message received of block code 'CONFIG'.
        /// </summary>
        /// <param name="response">The received message.</param>
        /// <returns>
        /// True if process ok; otherwise, false.
        /// </returns>
        protected override bool ProcessMessageReceived_Config(SIAMessage response)
        {
            _controlCommands.TryPeek(out ControlCommand currentCommand);
            if (currentCommand == null)
            {
                LogError("'Config' message received after timeout");
                return false;
            }

            lock (currentCommand.HandshakeMessages)
                currentCommand.HandshakeMessages.Add(HandshakeStep.C__Receive_Config, new Tuple<SIAMessage, string>(response, ""));
            currentCommand.Continue();
            return true;
        }

        /// <summary>
        /// Processes the message received of block codes 'EXTEND CONTROL' or 'CONTROL'.
        /// </summary>
        /// <param name="response">The received message.</param>
        /// <returns>
        /// True if process ok; otherwise, false.
        /// </returns>
        protected override bool ProcessMessageReceived_ControlExtend(SIAMessage response)
        {
            _controlCommands.TryPeek(out ControlCommand currentCommand);
            if (currentCommand == null)
            {
                LogError("Control (C) or Extend (X) message received after timeout");
                return false;
            }

            lock (currentCommand.HandshakeMessages)
                currentCommand.HandshakeMessages.Add(HandshakeStep.E__Receive_ControlExtendAckOrNack, new Tuple<SIAMessage, string>(response, ""));
            currentCommand.End(true, "");
            return true;
        }

        protected override bool ProcessMessageReceived_Ack(SIAMessage response)
        {
            _controlCommands.TryPeek(out ControlCommand currentCommand);
            if (currentCommand == null)
            {
                LogError("'Ack' (8) message received after timeout");
                return false;
            }

            lock (currentCommand.HandshakeMessages)
                currentCommand.HandshakeMessages.Add(HandshakeStep.E__Receive_ControlExtendAckOrNack, new Tuple<SIAMessage, string>(response, ""));
            currentCommand.End(true, "");
            return true;
        }

        protected override bool ProcessMessageReceived_Reject(SIAMessage response)
        {
            _controlCommands.TryPeek(out ControlCommand currentCommand);
            if (currentCommand == null)
            {
                LogError("'Reject' (9) message received after timeout");
                return false;
            }

            lock (currentCommand.HandshakeMessages)
                currentCommand.HandshakeMessages.Add(HandshakeStep.E__Receive_ControlExtendAckOrNack, new Tuple<SIAMessage, string>(response, ""));
            currentCommand.End(true, "");
            return true;
        }
    }
}
