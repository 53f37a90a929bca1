// Stand-in for SQL Server, the repository's database server: a small TDS responder on 127.0.0.1.
//   SqlServer.exe <port> <store folder of this server>
// It answers PRELOGIN with encryption not supported, accepts any SQL authentication login (LOGINACK
// reports server version 10.50.1600), and answers the two queries that the repository look-ups send,
// from the folder-backed store that the mx.exe stand-in writes (<database>\<module>.tables):
//   sys.databases               the system databases and one database per store folder
//   INFORMATION_SCHEMA.TABLES   the login database's tables: schema = module, name = extent
// Any other query gets a SQL error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServer
{
    internal static class Program
    {
        private const byte Result = 0x04, DoneToken = 0xFD;
        private static readonly string[] SystemDatabases = { "master", "tempdb", "model", "msdb" };
        private static string store;

        private static void Main(string[] args)
        {
            store = args[1];
            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on port " + args[0]);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private static void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                string database = "master";
                byte type;
                byte[] message;
                try
                {
                    while ((message = ReadMessage(stream, out type)) != null)
                    {
                        if (type == 0x12)
                        {
                            Send(stream, PreLogin());
                        }
                        else if (type == 0x10)
                        {
                            // Any login is accepted here and its user name and password are never
                            // checked, unlike SQL Server, which rejects a login whose credentials
                            // fail.
                            database = LoginDatabase(message) ?? database;
                            Send(stream, Login(database));
                        }
                        else if (type == 0x01)
                        {
                            Send(stream, Batch(Encoding.Unicode.GetString(message, BitConverter.ToInt32(message, 0), message.Length - BitConverter.ToInt32(message, 0)), database));
                        }
                        else
                        {
                            // This stub answers every request type other than PRELOGIN, LOGIN7 and
                            // SQL batch with an error, whereas SQL Server also handles types such
                            // as RPC requests and attention signals.
                            Send(stream, Error("Request type " + type + " is not supported."));
                        }
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        #region Packets

        /// <summary>
        /// Reads the packets of one message; null when the client has closed the connection.
        /// </summary>
        private static byte[] ReadMessage(Stream stream, out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            do
            {
                if (!ReadFully(stream, header))
                {
                    return null;
                }
                type = header[0];
                byte[] payload = new byte[(header[2] << 8 | header[3]) - 8];
                if (!ReadFully(stream, payload))
                {
                    return null;
                }
                message.Write(payload, 0, payload.Length);
            }
            while ((header[1] & 0x01) == 0);
            return message.ToArray();
        }

        private static bool ReadFully(Stream stream, byte[] buffer)
        {
            for (int read = 0, count; read < buffer.Length; read += count)
            {
                if ((count = stream.Read(buffer, read, buffer.Length - read)) == 0)
                {
                    return false;
                }
            }
            return true;
        }

        private static void Send(Stream stream, byte[] message)
        {
            const int size = 4096 - 8;
            byte packet = 1;
            for (int offset = 0; offset < message.Length || offset == 0; offset += size)
            {
                int length = Math.Min(size, message.Length - offset);
                bool last = offset + length >= message.Length;
                stream.Write(new byte[] { Result, (byte)(last ? 0x01 : 0x00), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, packet++, 0 }, 0, 8);
                stream.Write(message, offset, length);
            }
            stream.Flush();
        }

        #endregion

        #region Login

        private static byte[] PreLogin()
        {
            // Options VERSION (6 bytes), ENCRYPTION (1), INSTOPT (1), THREADID (4), MARS (1), then their data.
            byte[][] data = { new byte[] { 10, 50, 0x06, 0x40, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
            MemoryStream message = new MemoryStream();
            int offset = data.Length * 5 + 1;
            for (int option = 0; option < data.Length; option++)
            {
                message.Write(new byte[] { (byte)option, (byte)(offset >> 8), (byte)offset, 0, (byte)data[option].Length }, 0, 5);
                offset += data[option].Length;
            }
            message.WriteByte(0xFF);
            foreach (byte[] value in data)
            {
                message.Write(value, 0, value.Length);
            }
            return message.ToArray();
        }

        /// <summary>
        /// The database named in the LOGIN7 message, or null when it names none.
        /// </summary>
        private static string LoginDatabase(byte[] login)
        {
            int offset = BitConverter.ToUInt16(login, 68), length = BitConverter.ToUInt16(login, 70);
            return length == 0 ? null : Encoding.Unicode.GetString(login, offset, length * 2);
        }

        private static byte[] Login(string database)
        {
            TokenWriter tokens = new TokenWriter();
            tokens.Token(0xE3, body => { body.Write((byte)1); body.BVarChar(database); body.BVarChar("master"); });
            tokens.Token(0xAD, body =>
            {
                body.Write((byte)1);
                body.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
                body.BVarChar("SQL Server stand-in");
                body.Write(new byte[] { 10, 50, 0x06, 0x40 });
            });
            tokens.Done(0, 0, 0);
            return tokens.ToArray();
        }

        #endregion

        #region Queries

        private static byte[] Batch(string query, string database)
        {
            // A query is matched only by whether its text contains this name, so its column list,
            // WHERE clause and any other statements in the batch are ignored, unlike SQL Server,
            // which runs the batch as written.
            if (query.IndexOf("sys.databases", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                IEnumerable<string> databases = SystemDatabases.Concat(Directory.Exists(store) ? Directory.GetDirectories(store).Select(Path.GetFileName) : new string[0]);
                return Rows(new[] { "name" }, databases.Select(name => new[] { name }));
            }
            if (query.IndexOf("INFORMATION_SCHEMA.TABLES", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                // Tables come only from the store folder of the database named at login, and a USE
                // statement in a batch does not change that database as it would on SQL Server.
                string folder = Path.Combine(store, database);
                IEnumerable<string[]> tables = Directory.Exists(folder)
                    ? Directory.GetFiles(folder, "*.tables").SelectMany(file => File.ReadAllLines(file).Where(line => line.Length > 0)
                        .Select(table => new[] { database, Path.GetFileNameWithoutExtension(file), table }))
                    : new string[0][];
                return Rows(new[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME" }, tables);
            }
            return Error("The SQL Server stand-in does not know this query: " + query);
        }

        /// <summary>
        /// A result set of nvarchar columns.
        /// </summary>
        private static byte[] Rows(string[] columns, IEnumerable<string[]> rows)
        {
            TokenWriter tokens = new TokenWriter();
            tokens.Write((byte)0x81);
            tokens.Write((ushort)columns.Length);
            foreach (string column in columns)
            {
                tokens.Write(0u);
                tokens.Write((ushort)0x0001);
                tokens.Write(new byte[] { 0xE7, 0x00, 0x01, 0x09, 0x04, 0xD0, 0x00, 0x34 });
                tokens.BVarChar(column);
            }
            long count = 0;
            foreach (string[] row in rows)
            {
                tokens.Write((byte)0xD1);
                foreach (string value in row)
                {
                    tokens.Write((ushort)(value.Length * 2));
                    tokens.Write(Encoding.Unicode.GetBytes(value));
                }
                count++;
            }
            tokens.Done(0x0010, 0x00C1, count);
            return tokens.ToArray();
        }

        private static byte[] Error(string text)
        {
            TokenWriter tokens = new TokenWriter();
            tokens.Token(0xAA, body =>
            {
                body.Write(102);
                body.Write((byte)1);
                body.Write((byte)16);
                body.Write((ushort)text.Length);
                body.Write(Encoding.Unicode.GetBytes(text));
                body.BVarChar("SQL Server stand-in");
                body.BVarChar(string.Empty);
                body.Write(1);
            });
            tokens.Done(0x0002, 0, 0);
            return tokens.ToArray();
        }

        #endregion

        /// <summary>
        /// Writes TDS tokens, little-endian.
        /// </summary>
        private class TokenWriter : BinaryWriter
        {
            public TokenWriter() : base(new MemoryStream())
            {
            }

            public void BVarChar(string value)
            {
                Write((byte)value.Length);
                Write(Encoding.Unicode.GetBytes(value));
            }

            /// <summary>
            /// A token whose body is preceded by its length.
            /// </summary>
            public void Token(byte token, Action<TokenWriter> write)
            {
                TokenWriter body = new TokenWriter();
                write(body);
                byte[] bytes = body.ToArray();
                Write(token);
                Write((ushort)bytes.Length);
                Write(bytes);
            }

            public void Done(ushort status, ushort command, long count)
            {
                Write(DoneToken);
                Write(status);
                Write(command);
                Write(count);
            }

            public byte[] ToArray()
            {
                return ((MemoryStream)BaseStream).ToArray();
            }
        }
    }
}
