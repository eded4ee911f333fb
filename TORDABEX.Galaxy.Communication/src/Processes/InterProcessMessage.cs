/*
 * Wraps a SIAMessage and, when Parse succeeds, copies its decoded fields into settable properties
 * of this serializable model. These properties stay at their defaults until Parse returns true. On
 * failure they are left untouched, and errorMessage carries the text from SIAMessage.Parse.
 */
using TORDABEX.SIA;
using TORDABEX.SIA.Constants;
using System;

namespace TORDABEX.Galaxy.Communication.Processes
{
    /// <summary>
    /// Inter Process Message model. Uses SIAMessage to carry.
    /// </summary>
    [Serializable]
    public class InterProcessMessage
    {
        /// <summary>
        /// The raw message is kept only so that Parse can decode it later.
        /// </summary>
        private SIAMessage siaMessage;

        public InterProcessMessage(SIAMessage siaMessage)
        {
            this.siaMessage = siaMessage;
        }

        public string EventCode { get; set; }

        public BlockCodes BlockCode { get; set; }

        public string GroupNumber { get; set; }

        public string ZoneNumber { get; set; }

        public string UserNumber { get; set; }

        public string EventDescriptor { get; set; }

        public SIAEvent SIAEvent { get; set; }

        public string MessageCommandAndData { get; set; }

        internal bool Parse(out string errorMessage)
        {
            bool sucedded = siaMessage.Parse(out errorMessage);

            if (sucedded)
            {
                this.EventCode = siaMessage.EventCode;
                this.BlockCode = siaMessage.BlockCode;
                this.GroupNumber = siaMessage.GroupNumber;
                this.ZoneNumber = siaMessage.ZoneNumber;
                this.UserNumber = siaMessage.UserNumber;
                this.EventDescriptor = siaMessage.EventDescriptor;
                this.SIAEvent = siaMessage.SIAEvent;

                // A simple event gets a prefix of two characters, a backslash and '0', because the
                // string is escaped "\\0" and not a null character. Any other block code is
                // prefixed by the character whose code equals the enum's numeric value. For
                // example, a value of 78 gives "N" followed by the data.
                if (siaMessage.BlockCode == BlockCodes.simple_event)
                {
                    this.MessageCommandAndData = "\\0" + siaMessage.DataAsString;
                }
                else
                {
                    this.MessageCommandAndData = String.Format("{0}{1}", (char)siaMessage.BlockCode, siaMessage.DataAsString);
                }
            }
            return sucedded;
        }
    }
}
