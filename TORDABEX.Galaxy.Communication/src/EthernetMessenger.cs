/*
 * Sends and receives SIA messages over one socket passed in at construction. Sends build their
 * bytes with SIAMessageBuilder. Receives read a frame whose leading length byte sets its size,
 * check its checksum, and accept it only if its block code is in the set the caller expects. Each
 * public Receive_ wrapper only fixes that set and delegates to Receive, which reads through
 * ReceiveExact. Failures come back as false plus an error string, but exceptions thrown by the
 * socket itself are not caught here.
 */
namespace TORDABEX.Galaxy.Communication
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Sockets;
    using SIA;
    using SIA.Constants;
    using VideoOS.Platform.Data;

    /// <summary>
    /// For sending and receiving messages.
    /// </summary>
    internal class EthernetMessenger
    {
        /// <summary>
        /// Socket passed in constructor
        /// </summary>
        private Socket socket;

        /// <summary>
        /// Constructor for the object passing the socket
        /// </summary>
        public EthernetMessenger(Socket socket)
        {
            this.socket = socket;
        }

        /// <summary>
        /// Sends message [ACK]
        /// </summary>
        internal bool Send_Ack(string data, out string errorMessage)
        {
            // Unlike Send, the built bytes go out without a checksum check, and no SIAMessage is
            // returned to the caller.
            if(SIAMessageBuilder.CreateMessage(BlockCodes.ACK, data, out byte[] msgToSend, out string createMsgError))
            {
                socket.Send(msgToSend);
                errorMessage = "";
                return true;
            }
            else
            {
                errorMessage = "Can't create message to send: " + createMsgError;
                return false;
            }
        }

        /// <summary>
        /// Receives message [A]
        /// </summary>
        internal bool Receive_EventDescriptor(out SIAMessage response, out string errorMessage)
        {
            return Receive(new BlockCodes[] { BlockCodes.EventDescriptor }, out response, out errorMessage);
        }

        /// <summary>
        /// Receives message 'N' or 'O'
        /// </summary>
        internal bool Receive_NewOrOldEvent(out SIAMessage response, out string errorMessage)
        {
            return Receive(new BlockCodes[] { BlockCodes.NewEvent, BlockCodes.OldEvent }, out response, out errorMessage);
        }

        /// <summary>
        /// Receives message [#]
        /// </summary>
        internal bool Receive_IdMessage(out SIAMessage response, out string errorMessage)
        {
            return Receive(new BlockCodes[] { BlockCodes.IdMessage }, out response, out errorMessage);
        }

        /// <summary>
        /// Sends specific message
        /// </summary>
        internal bool Send(BlockCodes blockCode, string data, out SIAMessage messageSent, out string errorMessage)
        {
            if (SIAMessageBuilder.CreateMessage(blockCode, data, out byte[] msgToSend, out string createMsgError))
            {
                messageSent = new SIAMessage(msgToSend);
                // The checksum is verified on the freshly built bytes before anything reaches the
                // socket; on failure messageSent still holds the message but nothing is sent.
                if(messageSent.CheckChecksum(out byte checksum, out string checksumError))
                {
                    socket.Send(msgToSend);
                    errorMessage = "";
                    return true;
                }
                else
                {
                    errorMessage = string.Format("Error creating message to send: {0} - Checksum: {1}", messageSent, checksumError);
                    return false;
                }
            }
            else
            {
                errorMessage = "Can't create message to send: " + createMsgError;
                messageSent = null;
                return false;
            }
        }

        /// <summary>
        /// Receives a specific message and checks if the expected is NAK message.
        /// </summary>
        internal bool Receive_ControlExtendAckOrNack(out SIAMessage response, out string errorMessage)
        {
            // Nack is in the expected set here, so a NAK returns true and the caller has to
            // inspect response.BlockCode to tell rejection from acceptance.
            return Receive(new BlockCodes[] { BlockCodes.ControlExtend, BlockCodes.Extended, BlockCodes.ACK, BlockCodes.Nack }, out response, out errorMessage);
        }

        internal bool Receive_Config(out SIAMessage response, out string errorMessage)
        {
            return Receive(new BlockCodes[] { BlockCodes.ResponseConfigMessage }, out response, out errorMessage);
        }

        /// <summary>
        /// Receives the 'data' of a message.
        /// </summary>
        private bool Receive(BlockCodes[] blockCodes, out SIAMessage response, out string errorMessage)
        {
            List<byte> allBytes = new List<byte>();

            // Block Code + Length field
            byte[] begin = new byte[2];
            // The code treats the first header byte as the length field and the second as the
            // block code character.
            if (!ReceiveExact(begin))
            {
                response = null;
                errorMessage = "Connection closed before message header was received";
                return false;
            }

            allBytes.AddRange(begin);

            // The length field is offset by 64, so any smaller value cannot describe a frame and
            // is rejected before reading further.
            if (begin[0] < 64)
            {
                response = null;
                errorMessage = string.Format("Received length field ({0}) is not valid", begin[0]);
                return false;
            }

            // Received rest of bytes
            byte[] data = new byte[begin[0] - 64 + 1];
            // The remaining byte count is length minus 64 plus 1: a length byte of 67 reads 4 more
            // bytes, and 64 reads exactly 1.
            if (!ReceiveExact(data))
            {
                response = null;
                errorMessage = "Connection closed before message data was received";
                return false;
            }

            allBytes.AddRange(data);

            // Response for checking
            response = new SIAMessage(allBytes);

            // Checking only checksum
            if (!response.CheckChecksum(out byte checksum, out string checksumError))
            {
                // Unlike the earlier failures, response is left holding the received message here,
                // so callers can still log what arrived.
                errorMessage = "Checksum of received message is not valid: " + checksumError;
                return false;
            }

            // The block code is only compared after the checksum passes, so a corrupted frame
            // never counts as the expected reply.
            if (blockCodes.ToList().Contains(response.BlockCode))
            {
                // On success errorMessage is not empty but carries this informational text.
                errorMessage = string.Format("Message received correctly, block code: '{0}'", (char)begin[1]);
                return true;
            }
            else if (response.BlockCode == BlockCodes.Nack)
            {
                // This branch is reached only when the caller did not list Nack as expected; a
                // Nack the caller expects returns true above.
                errorMessage = "Operation rejected";
            }
            else
            {
                errorMessage = string.Format("Received block code ({0}) doesn't match any expected code ({1})", (char)begin[1], Enumerate(blockCodes));
            }

            return false;
        }

        private bool ReceiveExact(byte[] buffer)
        {
            int offset = 0;
            while (offset < buffer.Length)
            {
                // Socket.Receive may return fewer bytes than requested, so the loop advances
                // offset until the whole buffer is filled.
                int read = socket.Receive(buffer, offset, buffer.Length - offset, SocketFlags.None);
                // A return of zero means the peer closed the connection, and the partly filled
                // buffer is abandoned.
                if (read <= 0)
                {
                    return false;
                }

                offset += read;
            }

            return true;
        }

        private string Enumerate(BlockCodes[] blockCodes)
        {
            if(blockCodes == null)
            {
                // A null set is shown as this placeholder in the mismatch error text.
                return "--";
            }

            string retVal = "";
            foreach(BlockCodes blockCode in blockCodes)
            {
                char codeChar = (char)blockCode;
                // Each code is cast to its character and followed by a semicolon, leaving a
                // trailing semicolon after the last one.
                retVal += codeChar.ToString() + ";";
            }

            return retVal;
        }
    }
}
