using TORDABEX.Galaxy.Communication.ClientCommunication;
using TORDABEX.Galaxy.Communication.ListenerCommunication;

namespace TORDABEX.Galaxy.Communication.Interfaces
{
    /// <summary>
    /// The link to one panel over Ethernet, RS232 or RS232 through a TCP gateway: it receives the
    /// panel's events (the listener part) and carries the command handshakes.
    /// </summary>
    public interface ICommunicationModule : IGalaxyListener, IHandshaker
    {
        bool IsConnected { get; }
    }
}
