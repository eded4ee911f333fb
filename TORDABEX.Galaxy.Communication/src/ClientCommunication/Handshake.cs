/*
 * Maps each handshake step to its SIA message, paired with a string.
 */
using TORDABEX.SIA;
using System.Collections.Generic;

namespace TORDABEX.Galaxy.Communication.ClientCommunication
{
    public class Handshake : Dictionary<HandshakeStep, System.Tuple<SIAMessage, string>>
    {

    }
}
