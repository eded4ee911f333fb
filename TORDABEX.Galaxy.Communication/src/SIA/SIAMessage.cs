using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using TORDABEX.SIA.Constants;

namespace TORDABEX.SIA
{
    /// <summary>
    /// One SIA block as received or sent: header, block code, data and (unless told otherwise) the
    /// checksum byte. Parse reads the event of a new or old event block from its data, fields
    /// separated by '/': "ri" the group, "id" the user, and the event as two letters (first one
    /// upper case) followed by the zone, e.g. "ri1/id12/BA1001".
    /// </summary>
    public class SIAMessage
    {
        private byte[] rawMessage = new byte[0];
        private readonly bool withChecksum = true;

        public SIAMessage()
        {
        }

        public SIAMessage(byte[] rawMessage) : this(rawMessage, true)
        {
        }

        /// <param name="withChecksum">Whether the last byte is the checksum.</param>
        public SIAMessage(byte[] rawMessage, bool withChecksum)
        {
            this.withChecksum = withChecksum;
            RawMessage = rawMessage;
        }

        public SIAMessage(List<byte> rawMessage, bool withChecksum) : this(rawMessage.ToArray(), withChecksum)
        {
        }

        /// <summary>A block of the code with no data.</summary>
        public SIAMessage(BlockCodes blockCode)
        {
            SIAMessageBuilder.CreateMessage(blockCode, "", out byte[] message, out _, false);
            RawMessage = message;
        }

        /// <summary>The whole block; setting it takes the block code from its second byte.</summary>
        public byte[] RawMessage
        {
            get { return rawMessage; }
            set
            {
                rawMessage = value ?? new byte[0];
                BlockCode = rawMessage.Length > 1 ? (BlockCodes)rawMessage[1] : BlockCodes.simple_event;
            }
        }

        public string RawMessageAsString => Encoding.ASCII.GetString(rawMessage);

        public BlockCodes BlockCode { get; private set; }

        /// <summary>The bytes between the block code and the checksum.</summary>
        public byte[] Data
        {
            get
            {
                int length = rawMessage.Length - 2 - (withChecksum ? 1 : 0);
                return length > 0 ? rawMessage.Skip(2).Take(length).ToArray() : new byte[0];
            }
        }

        public string DataAsString => Encoding.ASCII.GetString(Data);

        public string EventCode { get; private set; }

        public string GroupNumber { get; private set; }

        public string ZoneNumber { get; private set; }

        public string UserNumber { get; private set; }

        public SIAEvent SIAEvent { get; private set; }

        /// <summary>The text of the descriptor block that followed the event.</summary>
        public string EventDescriptor { get; set; }

        /// <summary>Where the panel sent the block from.</summary>
        public EndPoint GalaxyEndPoint { get; set; }

        /// <summary>How many bytes follow a header byte: block code, data and checksum.</summary>
        public static int GetDataSize(byte header)
        {
            return (header & SIAMessageBuilder.MAX_DATA_LENGTH) + 2;
        }

        public bool CheckChecksum(out byte checksum, out string errorMessage)
        {
            checksum = 0;
            if (!withChecksum || rawMessage.Length < 3)
            {
                errorMessage = $"The block ({rawMessage.Length} bytes) has no checksum";
                return false;
            }

            checksum = SIAMessageBuilder.Checksum(rawMessage, rawMessage.Length - 1);
            byte received = rawMessage[rawMessage.Length - 1];
            errorMessage = checksum == received ? "" : $"Checksum is 0x{received:X2}, it should be 0x{checksum:X2}";
            return checksum == received;
        }

        /// <summary>
        /// Checks the checksum and the length in the header, then, for a new or old event block,
        /// reads its event. Other blocks carry no event and parse with the event fields empty.
        /// </summary>
        public bool Parse(out string errorMessage)
        {
            if (!CheckChecksum(out _, out errorMessage))
                return false;

            int dataLength = rawMessage[0] & SIAMessageBuilder.MAX_DATA_LENGTH;
            if (dataLength != Data.Length)
            {
                errorMessage = $"The header gives {dataLength} bytes of data, the block has {Data.Length}";
                return false;
            }

            if (BlockCode != BlockCodes.NewEvent && BlockCode != BlockCodes.OldEvent)
                return true;

            string eventCode = null, group = null, zone = null, user = null;
            foreach (string field in DataAsString.Split('/').Where(f => f.Length >= 2))
            {
                string name = field.Substring(0, 2), value = field.Substring(2);
                if (name == "ri")
                    group = value;
                else if (name == "id")
                    user = value;
                else if (char.IsUpper(name[0]))
                {
                    // The event comes after its modifiers (time, date, group, user); the first one is taken.
                    eventCode = name;
                    zone = value;
                    break;
                }
            }

            if (eventCode == null)
            {
                errorMessage = $"There is no event code in '{DataAsString}'";
                return false;
            }

            EventCode = eventCode;
            GroupNumber = group;
            ZoneNumber = zone;
            UserNumber = user;
            SIAEvent = SIAEventHelper.GetEventType(eventCode);
            return true;
        }

        public override string ToString()
        {
            return $"BlockCode={BlockCode}, Data=[{DataAsString}], Raw=[{BitConverter.ToString(rawMessage)}]";
        }
    }
}
