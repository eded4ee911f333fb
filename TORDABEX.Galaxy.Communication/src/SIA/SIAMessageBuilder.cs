using System;
using System.Text;
using TORDABEX.SIA.Constants;

namespace TORDABEX.SIA
{
    /// <summary>
    /// Builds the SIA block of a block code and its data: a header byte (bit 6 set, the data length
    /// in bits 0-5, bit 7 on request), the block code, the data in ASCII and the checksum byte.
    /// </summary>
    public static class SIAMessageBuilder
    {
        /// <summary>The six bits of the header hold the data length.</summary>
        public const int MAX_DATA_LENGTH = 0x3F;

        public static bool CreateMessage(BlockCodes blockCode, string data, out byte[] message, out string errorMessage, bool withBit7)
        {
            byte[] dataBytes = Encoding.ASCII.GetBytes(data ?? "");
            if (dataBytes.Length > MAX_DATA_LENGTH)
            {
                message = null;
                errorMessage = $"Data of {dataBytes.Length} bytes doesn't fit in one block ({MAX_DATA_LENGTH} at most)";
                return false;
            }

            message = new byte[dataBytes.Length + 3];
            message[0] = (byte)(0x40 | dataBytes.Length | (withBit7 ? 0x80 : 0));
            message[1] = (byte)blockCode;
            dataBytes.CopyTo(message, 2);
            message[message.Length - 1] = Checksum(message, message.Length - 1);
            errorMessage = "";
            return true;
        }

        public static bool CreateMessage_WithBit7_WithChecksum(BlockCodes blockCode, string data, out byte[] message, out string errorMessage)
        {
            return CreateMessage(blockCode, data, out message, out errorMessage, true);
        }

        /// <summary>The checksum of the first count bytes: 0xFF exclusive-or'ed with each of them.</summary>
        internal static byte Checksum(byte[] bytes, int count)
        {
            byte checksum = 0xFF;
            for (int i = 0; i < count; i++)
                checksum ^= bytes[i];
            return checksum;
        }
    }

    public static class SIAUtils
    {
        /// <summary>The first length bytes of data.</summary>
        public static byte[] SubArray(byte[] data, int length)
        {
            byte[] result = new byte[length];
            Array.Copy(data, result, length);
            return result;
        }
    }
}
