// Stand-in for Microsoft SQL Server: the TDS 7.4 side of a connection, as much as System.Data.SqlClient
// needs: pre-login without encryption, login with SQL authentication (any SQL login is accepted, Windows
// authentication is refused), SQL batches and RPC calls (sp_executesql with its parameters).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServer
{
    /// <summary>
    /// A background thread accepts each connection onto its own background thread, where Serve
    /// reads whole messages, builds a Tokens reply for each type it knows and sends that back as
    /// one response message in packets of at most 4096 bytes; the login's user and current database
    /// stay per connection and go with every statement to SqlCatalog.
    /// </summary>
    public class TdsServer
    {
        private const int PacketSize = 4096;
        private readonly TcpListener _listener;

        public TdsServer(int port, string recordPath)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            RecordPath = Path.GetFullPath(recordPath);
            Catalog = new SqlCatalog(RecordPath);
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public string RecordPath { get; }

        public SqlCatalog Catalog { get; }

        public void Start()
        {
            _listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient client = _listener.AcceptTcpClient();
                        new Thread(() => Serve(client)) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException)
                {
                    // Stop closed the listener.
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Stop();
        }

        private void Serve(TcpClient client)
        {
            string user = null, database = "master";
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    byte type;
                    byte[] message;
                    while ((message = Receive(stream, out type)) != null)
                    {
                        var reply = new Tokens();
                        switch (type)
                        {
                            case 0x12:   // pre-login: version 13.0.4001, encryption not supported, no MARS
                                reply.Bytes(0x00, 0, 21, 0, 6, 0x01, 0, 27, 0, 1, 0x02, 0, 28, 0, 1, 0x04, 0, 29, 0, 1, 0xFF,
                                    13, 0, 0x0F, 0xA1, 0, 0, 0x02, 0x00, 0x00);
                                break;
                            case 0x10:   // login7
                                // Bit 0x80 of OptionFlags2 asks for integrated security, which SQL
                                // Server would negotiate by SSPI; here it fails with error 18456.
                                if ((message[25] & 0x80) != 0 || ReadLoginString(message, 40) == "")
                                {
                                    reply.Error(18456, 14, "Login failed: this server accepts SQL Server authentication only.");
                                    reply.Done(0xFD, 0x02, 0);
                                    break;
                                }
                                user = ReadLoginString(message, 40);
                                database = ReadLoginString(message, 68);
                                // A login with no database gets master here, where SQL Server
                                // would use the login's default database.
                                database = database == "" ? "master" : database;
                                Catalog.Record("-- login " + user + " (" + database + ")", null);
                                reply.EnvChange(1, database, "master");
                                reply.EnvChangeCollation(Tokens.Collation);
                                reply.EnvChange(2, "us_english", "");
                                reply.LoginAck();
                                // The packet size is always 4096 here, unlike SQL Server, which
                                // takes the size the client asks for in login7.
                                reply.EnvChange(4, PacketSize.ToString(), PacketSize.ToString());
                                reply.Done(0xFD, 0, 0);
                                break;
                            case 0x01:   // SQL batch
                                int headers = BitConverter.ToInt32(message, 0);
                                Catalog.Execute(Encoding.Unicode.GetString(message, headers, message.Length - headers), null, user, ref database, reply);
                                reply.Done(0xFD, reply.Failed ? 0x02 : reply.Count > 0 ? 0x10 : 0, reply.Count);
                                break;
                            case 0x03:   // RPC
                                ExecuteRpc(message, user, ref database, reply);
                                break;
                            case 0x06:   // attention
                                reply.Done(0xFD, 0x20, 0);
                                break;
                            // Message types SQL Server also serves, such as bulk load (0x07) and
                            // transaction manager requests (0x0E), end the connection here.
                            default:
                                throw new NotSupportedException("TDS message type 0x" + type.ToString("X2"));
                        }
                        Send(stream, 0x04, reply.ToArray());
                    }
                }
                catch (IOException)
                {
                    // The client went away.
                }
                catch (NotSupportedException error)
                {
                    Console.Error.WriteLine(error.Message + "; the connection is closed.");
                }
            }
        }

        /// <summary>sp_executesql runs its statement with the parameters after the first two; other procedures are recorded and done.</summary>
        private void ExecuteRpc(byte[] message, string user, ref string database, Tokens reply)
        {
            var reader = new BinaryReader(new MemoryStream(message), Encoding.Unicode);
            reader.BaseStream.Position = BitConverter.ToInt32(message, 0);
            ushort nameLength = reader.ReadUInt16();
            string procedure = nameLength == 0xFFFF ? (reader.ReadUInt16() == 10 ? "sp_executesql" : "procedure") : new string(reader.ReadChars(nameLength));
            reader.ReadUInt16();
            var values = new List<KeyValuePair<string, object>>();
            while (reader.BaseStream.Position < message.Length)
            {
                string name = new string(reader.ReadChars(reader.ReadByte()));
                reader.ReadByte();
                values.Add(new KeyValuePair<string, object>(name, ReadValue(reader)));
            }
            if (procedure == "sp_executesql")
            {
                var parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                for (int i = 2; i < values.Count; i++)
                {
                    parameters[values[i].Key] = values[i].Value;
                }
                Catalog.Execute((string)values[0].Value, parameters, user, ref database, reply);
            }
            else
            {
                Catalog.Record("-- rpc " + procedure + " (" + user + ", " + database + ")", null);
            }
            reply.Done(0xFF, reply.Failed ? 0x02 : reply.Count > 0 ? 0x10 : 0, reply.Count);
            reply.Bytes(0x79, 0, 0, 0, 0);   // return status 0
            reply.Done(0xFE, reply.Failed ? 0x02 : 0, 0);
        }

        /// <summary>One parameter's TYPE_INFO and value, of the character and text types that SqlClient sends for strings.</summary>
        private static object ReadValue(BinaryReader reader)
        {
            byte type = reader.ReadByte();
            Encoding encoding = type == 0xE7 || type == 0xEF || type == 0x63 ? Encoding.Unicode : Encoding.GetEncoding(1252);
            byte[] data;
            switch (type)
            {
                case 0xE7: case 0xEF: case 0xA7: case 0xAF:   // nvarchar, nchar, varchar, char
                    ushort maxLength = reader.ReadUInt16();
                    reader.ReadBytes(5);
                    data = maxLength == 0xFFFF ? ReadPlp(reader) : ReadLength(reader, reader.ReadUInt16(), 0xFFFF);
                    break;
                case 0x63: case 0x23:   // ntext, text
                    reader.ReadInt32();
                    reader.ReadBytes(5);
                    data = ReadLength(reader, reader.ReadInt32(), -1);
                    break;
                // Parameters of other types, such as int, which SQL Server accepts, end the
                // connection here.
                default:
                    throw new NotSupportedException("Parameter type 0x" + type.ToString("X2"));
            }
            return data == null ? null : encoding.GetString(data);
        }

        private static byte[] ReadLength(BinaryReader reader, int length, int nullLength)
        {
            return length == nullLength ? null : reader.ReadBytes(length);
        }

        private static byte[] ReadPlp(BinaryReader reader)
        {
            if (reader.ReadUInt64() == ulong.MaxValue)
            {
                return null;
            }
            var data = new MemoryStream();
            for (int chunk = reader.ReadInt32(); chunk > 0; chunk = reader.ReadInt32())
            {
                data.Write(reader.ReadBytes(chunk), 0, chunk);
            }
            return data.ToArray();
        }

        /// <summary>A login7 string: its offset and length in characters stand at the given place of the fixed part.</summary>
        private static string ReadLoginString(byte[] login, int at)
        {
            return Encoding.Unicode.GetString(login, BitConverter.ToUInt16(login, at), BitConverter.ToUInt16(login, at + 2) * 2);
        }

        /// <summary>Reads the packets of one message; null when the connection closes.</summary>
        private static byte[] Receive(Stream stream, out byte type)
        {
            var message = new MemoryStream();
            var header = new byte[8];
            type = 0;
            do
            {
                if (!ReadFully(stream, header, 8))
                {
                    return null;
                }
                type = header[0];
                var body = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadFully(stream, body, body.Length))
                {
                    return null;
                }
                message.Write(body, 0, body.Length);
            }
            while ((header[1] & 0x01) == 0);
            return message.ToArray();
        }

        private static bool ReadFully(Stream stream, byte[] buffer, int count)
        {
            for (int read = 0, n; read < count; read += n)
            {
                if ((n = stream.Read(buffer, read, count - read)) == 0)
                {
                    return false;
                }
            }
            return true;
        }

        private static void Send(Stream stream, byte type, byte[] data)
        {
            byte id = 1;
            int offset = 0;
            do
            {
                int length = Math.Min(PacketSize - 8, data.Length - offset);
                bool last = offset + length == data.Length;
                // Header bytes 4 and 5, the SPID, are 0 on every connection, where SQL Server
                // sends the session's id.
                stream.Write(new byte[] { type, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, id++, 0 }, 0, 8);
                stream.Write(data, offset, length);
                offset += length;
            }
            while (offset < data.Length);
        }
    }
}
