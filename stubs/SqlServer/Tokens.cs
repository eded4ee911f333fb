// Stand-in for Microsoft SQL Server: writes the TDS 7.4 tokens of a reply (little-endian, strings in UTF-16).
using System.IO;
using System.Text;

namespace SqlServer
{
    public class Tokens
    {
        /// <summary>SQL_Latin1_General_CP1_CI_AS.</summary>
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        private readonly MemoryStream _stream = new MemoryStream();
        private readonly BinaryWriter _writer;

        public Tokens()
        {
            _writer = new BinaryWriter(_stream, Encoding.Unicode);
        }

        /// <summary>Rows counted for the DONE token that closes the statement.</summary>
        public long Count { get; set; }

        /// <summary>Set by Error: the DONE token then carries the error flag.</summary>
        public bool Failed { get; private set; }

        public void Bytes(params byte[] bytes)
        {
            _writer.Write(bytes);
        }

        public void Done(byte token, int status, long count)
        {
            _writer.Write(token);
            _writer.Write((ushort)status);
            _writer.Write((ushort)0);
            _writer.Write(count);
        }

        public void Error(int number, byte severity, string text)
        {
            Failed = true;
            byte[] body = Build(w =>
            {
                w.Write(number);
                w.Write((byte)1);
                w.Write(severity);
                w.Write((ushort)text.Length);
                w.Write(text.ToCharArray());
                // The server name, procedure name and line number are fixed here, whereas SQL
                // Server reports the instance that raised the error, the procedure it arose in and
                // the line of the batch.
                BVarChar(w, "SqlServer");
                BVarChar(w, "");
                w.Write(1);
            });
            _writer.Write((byte)0xAA);
            _writer.Write((ushort)body.Length);
            _writer.Write(body);
        }

        /// <summary>ENVCHANGE of a string value: 1 database, 2 language, 4 packet size.</summary>
        public void EnvChange(byte type, string value, string old)
        {
            EnvChange(Build(w =>
            {
                w.Write(type);
                BVarChar(w, value);
                BVarChar(w, old);
            }));
        }

        public void EnvChangeCollation(byte[] collation)
        {
            EnvChange(Build(w =>
            {
                w.Write((byte)7);
                w.Write((byte)collation.Length);
                w.Write(collation);
                w.Write((byte)0);
            }));
        }

        /// <summary>LOGINACK for TDS 7.4 from a server of version 13.0.</summary>
        public void LoginAck()
        {
            byte[] body = Build(w =>
            {
                w.Write((byte)1);
                w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
                BVarChar(w, "Microsoft SQL Server");
                w.Write(new byte[] { 13, 0, 0x0F, 0xA1 });
            });
            _writer.Write((byte)0xAD);
            _writer.Write((ushort)body.Length);
            _writer.Write(body);
        }

        /// <summary>A result set of one nvarchar column and its rows.</summary>
        public void Rows(string column, params string[] rows)
        {
            _writer.Write((byte)0x81);
            _writer.Write((ushort)1);
            _writer.Write(0);
            _writer.Write((ushort)0x0001);
            _writer.Write((byte)0xE7);
            _writer.Write((ushort)512);
            // Every column gets this one collation and a fixed length of 512 bytes, whereas SQL
            // Server reports each column's own collation and declared length.
            _writer.Write(Collation);
            BVarChar(_writer, column);
            foreach (string row in rows)
            {
                _writer.Write((byte)0xD1);
                _writer.Write((ushort)(row.Length * 2));
                _writer.Write(row.ToCharArray());
            }
            Count = rows.Length;
        }

        public byte[] ToArray()
        {
            _writer.Flush();
            return _stream.ToArray();
        }

        private void EnvChange(byte[] body)
        {
            _writer.Write((byte)0xE3);
            _writer.Write((ushort)body.Length);
            _writer.Write(body);
        }

        private static void BVarChar(BinaryWriter writer, string text)
        {
            writer.Write((byte)text.Length);
            writer.Write(text.ToCharArray());
        }

        private static byte[] Build(System.Action<BinaryWriter> write)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream, Encoding.Unicode);
            write(writer);
            writer.Flush();
            return stream.ToArray();
        }
    }
}
