using System;
using TORDABEX.SIA.Constants;

namespace TORDABEX.Galaxy.Communication.ClientCommunication
{
    /// <summary>
    /// Runs one command exchange with the panel: the PIN, the panel's configuration answer, the
    /// command block and the panel's answer; each step is recorded in the handshake.
    /// </summary>
    public interface IHandshaker
    {
        bool DoHandShakeAsync(BlockCodes blockCode, string data, Action<bool, string, Handshake> callback);

        bool DoHandShakeSync(BlockCodes blockCode, string data, out Handshake handshakeMessages);
    }

    /// <summary>The steps of a command exchange, in their order.</summary>
    public enum HandshakeStep
    {
        A__Connect,
        B__Send_Pin,
        C__Receive_Config,
        D__Send_Control,
        E__Receive_ControlExtendAckOrNack,
        F__Error,
    }
}
