using System.Collections.Generic;
using System.Text;
using TORDABEX.SIA;
using TORDABEX.SIA.Constants;
using Xunit;

namespace TORDABEX.Tests.Galaxy
{
    public class SIAMessageTests
    {
        private static SIAMessage Frame(BlockCodes blockCode, string data, bool withBit7 = false)
        {
            Assert.True(SIAMessageBuilder.CreateMessage(blockCode, data, out byte[] bytes, out string error, withBit7), error);
            return new SIAMessage(new List<byte>(bytes), true);
        }

        [Fact]
        public void ABuiltFrameReadsBackItsBlockCodeDataAndChecksum()
        {
            Assert.True(SIAMessageBuilder.CreateMessage_WithBit7_WithChecksum(BlockCodes.Pin, "543210", out byte[] bytes, out _));
            var message = new SIAMessage(bytes, true);

            // The checksum is the last byte.
            Assert.Equal(0xC6, bytes[0]);                                  // bit 7, bit 6 and 6 bytes of data
            Assert.Equal(BlockCodes.Pin, message.BlockCode);
            Assert.Equal("543210", message.DataAsString);
            Assert.True(message.CheckChecksum(out byte checksum, out string error), error);
            Assert.Equal(bytes[bytes.Length - 1], checksum);
            Assert.True(message.Parse(out error), error);
            Assert.Null(message.EventCode);                                // not an event block

            // An empty Ack: header 0x40 (0 data bytes), block code '8', and a checksum of 0xFF
            // XORed with every byte before it.
            Assert.Equal(new byte[] { 0x40, (byte)'8', 0xFF ^ 0x40 ^ (byte)'8' }, Frame(BlockCodes.Ack, "").RawMessage);
            // The header has 6 bits for the length, so 64 bytes of data are refused with the limit
            // of 63 in the error.
            Assert.False(SIAMessageBuilder.CreateMessage(BlockCodes.Extend, new string('x', 64), out _, out error, false));
            Assert.Contains("63", error);
        }

        [Fact]
        public void ABadChecksumOrLengthIsCaught()
        {
            byte[] bytes = Frame(BlockCodes.NewEvent, "ri1/BA1001").RawMessage;
            // Flipping the low bit breaks the checksum.
            bytes[bytes.Length - 1] ^= 0x01;
            var corrupted = new SIAMessage(bytes);

            Assert.False(corrupted.CheckChecksum(out _, out string error));
            Assert.Contains("Checksum", error);
            Assert.False(corrupted.Parse(out _));
            // An empty frame fails the checksum check instead of throwing.
            Assert.False(new SIAMessage(new byte[0], true).CheckChecksum(out _, out _));

            byte[] shortHeader = Frame(BlockCodes.NewEvent, "ri1/BA1001").RawMessage;
            shortHeader[0] = 0x49;                                          // says 9 bytes of data, there are 10
            // The checksum XORs every byte, so XORing in the header's change keeps it valid and
            // only the length is wrong.
            shortHeader[shortHeader.Length - 1] ^= 0x49 ^ 0x4A;             // checksum kept right
            Assert.False(new SIAMessage(shortHeader).Parse(out error));
            Assert.Contains("header", error);
        }

        [Fact]
        public void TheHeaderGivesTheBytesThatFollowIt()
        {
            Assert.Equal(7, SIAMessage.GetDataSize(0x45));                  // block code, 5 of data, checksum
            Assert.Equal(7, SIAMessage.GetDataSize(0xC5));                  // bit 7 set
            // No data still leaves the block code and the checksum.
            Assert.Equal(2, SIAMessage.GetDataSize(0x40));

            // With bit 7 set too, the size from the header is everything after it.
            byte[] bytes = Frame(BlockCodes.Id, "1234", true).RawMessage;
            Assert.Equal(bytes.Length - 1, SIAMessage.GetDataSize(bytes[0]));
        }

        [Fact]
        public void NewAndOldEventsGiveTheirCodeGroupZoneAndUser()
        {
            // Fields are split on '/': ti is the time, ri the group, id the user, and the last
            // field is the event code followed by the zone.
            SIAMessage newEvent = Frame(BlockCodes.NewEvent, "ti10:15/ri2/id12/BA1021");
            Assert.True(newEvent.Parse(out string error), error);
            Assert.Equal("BA", newEvent.EventCode);
            Assert.Equal(SIAEvent.BA, newEvent.SIAEvent);
            Assert.Equal("2", newEvent.GroupNumber);
            Assert.Equal("1021", newEvent.ZoneNumber);
            Assert.Equal("12", newEvent.UserNumber);

            SIAMessage oldEvent = Frame(BlockCodes.OldEvent, "ri1/CL");
            Assert.True(oldEvent.Parse(out error), error);
            Assert.Equal(SIAEvent.CL, oldEvent.SIAEvent);
            Assert.Equal("1", oldEvent.GroupNumber);
            // With no zone the zone is "", but with no id field the user is null.
            Assert.Equal("", oldEvent.ZoneNumber);
            Assert.Null(oldEvent.UserNumber);

            SIAMessage unknown = Frame(BlockCodes.NewEvent, "ZZ0001");
            // An unknown code still parses; only its SIAEvent is Unknown.
            Assert.True(unknown.Parse(out _));
            Assert.Equal(SIAEvent.Unknown, unknown.SIAEvent);

            // A block with no event code fails to parse.
            Assert.False(Frame(BlockCodes.NewEvent, "ri1/id3").Parse(out error));
            Assert.Contains("no event code", error);
        }

        [Fact]
        public void AnEmptyMessageHasNoBlockCodeUntilItsRawMessageIsSet()
        {
            var message = new SIAMessage();
            // Before any bytes are set, BlockCode reads as simple_event.
            Assert.Equal(BlockCodes.simple_event, message.BlockCode);
            Assert.Equal("", message.DataAsString);

            // Setting RawMessage gives the block code, checksum and data from the new bytes.
            message.RawMessage = Frame(BlockCodes.OldEvent, "ri1/TA1002").RawMessage;
            Assert.Equal(BlockCodes.OldEvent, message.BlockCode);
            Assert.True(message.CheckChecksum(out _, out _));
            Assert.Equal("ri1/TA1002", Encoding.ASCII.GetString(message.Data));
        }
    }
}
