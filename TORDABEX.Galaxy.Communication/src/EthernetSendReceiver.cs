/*
 * Wraps one connected socket to exchange SIA-framed blocks with a peer. Outgoing data is built
 * into a framed message by SIAMessageBuilder and written to the socket. Each typed Receive_ method
 * passes the block codes it accepts to the private Receive, which forwards to Receive_v2; that
 * uses the public Receive to take exactly one block off the socket, then checks its checksum and
 * block code. Results come back as a bool plus an error message, and socket exceptions are not
 * caught here.
 */
using TORDABEX.SIA;
using TORDABEX.SIA.Constants;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;

namespace TORDABEX.Galaxy.Communication
{
  internal class EthernetSendReceiver
  {
    /// <summary>
    /// Size of the buffer the public Receive reads a whole block into.
    /// </summary>
    private const int BUFFER_LENGTH = 1024;

    private readonly Socket socket;

    public EthernetSendReceiver(Socket socket)
    {
      this.socket = socket;
    }

    /// <summary>
    /// Returns true as soon as the Ack message is built; unlike Send, it does not recheck the
    /// checksum or look at the number of bytes written.
    /// </summary>
    internal bool Send_Ack(string data, out string errorMessage)
    {
      if (SIAMessageBuilder.CreateMessage(BlockCodes.Ack, data, out byte[] message, out string ackMessageError, true))
      {
        socket.Send(message);
        errorMessage = "";
        return true;
      }

      errorMessage = "Can't create message to send: " + ackMessageError;
      return false;
    }

    internal bool Receive_EventDescriptor(out SIAMessage response, out string errorMessage)
    {
      return Receive(new[] { BlockCodes.EventDescriptor }, out response, out errorMessage);
    }

    internal bool Receive_NewOrOldEvent(out SIAMessage response, out string errorMessage)
    {
      // Either an old or a new event block counts as a match.
      return Receive(new[] { BlockCodes.OldEvent, BlockCodes.NewEvent }, out response, out errorMessage);
    }

    internal bool Receive_IdMessage(out SIAMessage response, out string errorMessage)
    {
      return Receive(new[] { BlockCodes.Id }, out response, out errorMessage);
    }

    internal bool Send(BlockCodes blockCode, string data, out SIAMessage messageSent, out string errorMessage)
    {
      return Send((byte)blockCode, data, out messageSent, out errorMessage);
    }

    /// <summary>
    /// Parses the built bytes back into messageSent and verifies their checksum before writing, so
    /// a bad build is caught before it reaches the socket. messageSent stays set when the checksum
    /// fails, so the error text can include it, and is null only when building fails.
    /// </summary>
    internal bool Send(byte byteBlockCode, string data, out SIAMessage messageSent, out string errorMessage)
    {
      if (SIAMessageBuilder.CreateMessage((BlockCodes)byteBlockCode, data, out byte[] message, out string creationError, true))
      {
        messageSent = new SIAMessage(message, true);
        if (messageSent.CheckChecksum(out byte _, out string checksumError))
        {
          var bytesSent = socket.Send(message);
          if (bytesSent <= 0)
          {
            errorMessage = "No bytes sent";
            return false;
          }
          errorMessage = "";
          return true;
        }

        errorMessage = string.Format("Error creating message to send: {0} - Checksum: {1}", messageSent, checksumError);
        return false;
      }
      errorMessage = "Can't create message to send: " + creationError;
      messageSent = null;
      return false;
    }

    internal bool Receive_ControlExtendAckOrNack(out SIAMessage response, out string errorMessage)
    {
      // Reject is in the accepted list, so a reject makes this return true and the caller must
      // read response.BlockCode to tell it apart.
      return Receive(new[] { BlockCodes.Control, BlockCodes.Extend, BlockCodes.Ack, BlockCodes.Reject }, out response, out errorMessage);
    }

    internal bool Receive_Config(out SIAMessage response, out string errorMessage)
    {
      return Receive(new[] { BlockCodes.Config }, out response, out errorMessage);
    }

    /// <summary>
    /// Every path that returns gives true; an empty read shows up only as a bytesCount of zero,
    /// which callers must check.
    /// </summary>
    internal bool Receive(out int bytesCount, out byte[] bytes, out SIAMessage siaMessage)
    {
      var buffer = new byte[BUFFER_LENGTH];
      bytesCount = socket.Receive(buffer, 1, SocketFlags.None);
      // The first byte gives the length of the rest of the block, which is read until all of it is
      // here: a block may arrive over several reads, and one right behind it stays for the next
      // receive. A zero read means the peer closed, and the block stays short.
      var size = bytesCount > 0 ? bytesCount + SIAMessage.GetDataSize(buffer[0]) : 0;
      // Starting at 1 lets the loop run while bytes are still missing. For example, if GetDataSize
      // returns 5 for the first byte, size is 1 + 5 = 6, and reads continue until bytesCount
      // reaches 6 or a read returns zero.
      var read = 1;
      while (bytesCount < size && read > 0)
      {
        read = socket.Receive(buffer, bytesCount, size - bytesCount, SocketFlags.None);
        bytesCount += read;
      }
      // Trims the buffer to the bytes actually read.
      bytes = SIAUtils.SubArray(buffer, bytesCount);
      siaMessage = new SIAMessage(bytes, true);
      return true;
    }

    /// <summary>
    /// All typed receives go through the version that takes one block from Receive; the older
    /// length-prefixed version is kept beside it.
    /// </summary>
    private bool Receive(BlockCodes[] blockCodes, out SIAMessage response, out string errorMessage)
    {
      return Receive_v2(blockCodes, out response, out errorMessage);
    }

    /// <summary>
    /// Reads a two-byte header, then computes how many more bytes to read from the first byte. A
    /// first byte of 70 gives 70 + 1 - 64 = 7. Any value that comes out negative is replaced by the
    /// first byte itself.
    /// </summary>
    private bool Receive_v1(BlockCodes[] blockCodes, out SIAMessage response, out string errorMessage)
    {
      var bytes = new List<byte>();
      var firstBuffer = new byte[2];
      var bytesReceived = socket.Receive(firstBuffer, firstBuffer.Length, SocketFlags.None);
      if (bytesReceived <= 0)
      {
        response = new SIAMessage(firstBuffer, true);
        errorMessage = "No bytes received";
        return false;
      }
      bytes.AddRange(firstBuffer);

      var referenceNumber = firstBuffer[0] + 1 - 64;
      referenceNumber = referenceNumber < 0 ? firstBuffer[0] : referenceNumber;

      var secondBuffer = new byte[referenceNumber];
      socket.Receive(secondBuffer, secondBuffer.Length, SocketFlags.None);
      bytes.AddRange(secondBuffer);

      response = new SIAMessage(bytes, true);
      if (!response.CheckChecksum(out byte _, out string checksumError))
      {
        errorMessage = "Checksum of received message is not valid: " + checksumError;
        return false;
      }
      if (blockCodes.ToList().Contains(response.BlockCode))
      {
        errorMessage = string.Format("Message received correctly, block code: '{0}'", (char)firstBuffer[1]);
        return true;
      }
      else if (response.BlockCode == BlockCodes.Reject)
      {
        errorMessage = "Operation rejected";
      }
      else
      {
        errorMessage = string.Format("Received block code ({0}) doesn't match any expected code ({1})", (char)firstBuffer[1], Enumerate(blockCodes));
      }
      return false;
    }

    /// <summary>
    /// Checks run in order: failed read, empty block, checksum, then block code. A Reject that the
    /// caller did not list gets its own message instead of the generic mismatch.
    /// </summary>
    private bool Receive_v2(BlockCodes[] blockCodes, out SIAMessage response, out string errorMessage)
    {
      if (!Receive(out int bytesCount, out byte[] bytes, out response))
      {
        errorMessage = "It can't receive from socket";
        return false;
      }

      if (bytesCount <= 0)
      {
        errorMessage = "No bytes received";
        return false;
      }

      if (!response.CheckChecksum(out byte _, out string checksumError))
      {
        errorMessage = "Checksum of received message is not valid: " + checksumError;
        return false;
      }

      // The second byte is the raw block code, shown as a character in the result message.
      var blockCode = bytes[1];
      if (blockCodes.ToList().Contains(response.BlockCode))
      {
        errorMessage = string.Format("Message received correctly, block code: '{0}'", (char)blockCode);
        return true;
      }

      if (response.BlockCode == BlockCodes.Reject)
      {
        errorMessage = "Operation rejected";
      }
      else
      {
        errorMessage = string.Format("Received block code ({0}) doesn't match any expected code ({1})", (char)blockCode, Enumerate(blockCodes));
      }
      return false;
    }

    /// <summary>
    /// Builds a list of the codes as characters, each followed by a semicolon. A null array gives
    /// "--", and an empty one gives an empty string.
    /// </summary>
    private string Enumerate(BlockCodes[] blockCodes)
    {
      if (blockCodes == null)
      {
        return "--";
      }

      var str = "";

      foreach (var b in blockCodes)
      {
        str += (char)b + ";";
      }

      return str;
    }
  }
}
