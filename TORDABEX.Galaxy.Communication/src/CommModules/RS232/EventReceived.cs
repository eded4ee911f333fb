using System;
using TORDABEX.SIA;

namespace TORDABEX.Galaxy.Communication.CommModules.RS232
{
    /// <summary>
    /// Class to store an event message with extra info.
    /// </summary>
    public class EventReceived
    {
        /// <summary>
        /// The message's data text serves as the id, so two events with the same data share one id.
        /// </summary>
        public string Id
        {
            get { return SIAMessage.DataAsString; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="receptionMomment">When did we processed the message.</param>
        /// <param name="siaMessage">SIA message received from stream</param>
        public EventReceived(DateTime receptionMomment, SIAMessage siaMessage)
        {
            LastReceptionMomment = receptionMomment;
            SIAMessage = siaMessage;
        }

        public SIAMessage SIAMessage { get; private set; }

        /// <summary>
        /// Settable, so the reception time can be updated when the same event arrives again.
        /// </summary>
        public DateTime LastReceptionMomment { get; set; }
    }
}
