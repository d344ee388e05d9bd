// Stand-in for SQL Server, which can't be had here: the tests and the site reach it through Mono's real
// System.Data.SqlClient. It listens on 127.0.0.1 at the given port, speaks the part of SQL Server's wire
// protocol (TDS) that the client uses (prelogin, login, SQL batches and sp_executesql calls) and hands
// each statement to SQLite (Microsoft.Data.Sqlite) on the given database file. It translates only what
// the project's SQL needs: "select top N ..." and charindex(a, b). Every column goes back as NVARCHAR.
// On a new database file it first runs the schema script (drarara/schema.sql, or the one given).
// Usage: SqlServerStandIn PORT DATABASE_FILE [SCHEMA_SCRIPT]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: SqlServerStandIn PORT DATABASE_FILE [SCHEMA_SCRIPT]");
                return 2;
            }
            string database = new SqliteConnectionStringBuilder { DataSource = Path.GetFullPath(args[1]) }.ToString();
            if (!File.Exists(args[1]))
            {
                string script = args.Length > 2 ? args[2] : Path.Combine(AppContext.BaseDirectory, "schema.sql");
                using (SqliteConnection conn = new SqliteConnection(database))
                {
                    conn.Open();
                    SqliteCommand cmd = conn.CreateCommand();
                    cmd.CommandText = File.ReadAllText(script);
                    cmd.ExecuteNonQuery();
                }
            }
            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("listening on 127.0.0.1:" + args[0]);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => new Session(client, database).Run()) { IsBackground = true }.Start();
            }
        }
    }

    class Session
    {
        const byte DONE = 0xFD, DONEPROC = 0xFE;
        readonly TcpClient client;
        readonly NetworkStream stream;
        readonly SqliteConnection db;

        public Session(TcpClient client, string database)
        {
            this.client = client;
            stream = client.GetStream();
            db = new SqliteConnection(database);
        }

        public void Run()
        {
            using (client)
            using (db)
            {
                db.Open();
                byte[] payload;
                int type;
                while ((type = ReadMessage(out payload)) != -1)
                {
                    if (type == 0x12)
                    {
                        Send(PreloginAnswer());
                    }
                    else if (type == 0x10)
                    {
                        // Any login is accepted, because the login payload is never read. SQL
                        // Server checks the user and password and answers a bad login with an
                        // error.
                        Send(LoginAnswer());
                    }
                    else if (type == 0x01)
                    {
                        int headers = BitConverter.ToInt32(payload, 0);
                        Send(Execute(Encoding.Unicode.GetString(payload, headers, payload.Length - headers), new List<SqliteParameter>(), DONE));
                    }
                    else if (type == 0x03)
                    {
                        Send(Call(payload));
                    }
                    else
                    {
                        // Other message types, such as an attention (0x06) or a transaction
                        // manager request (0x0E), get an error answer here. SQL Server would
                        // cancel the running request, or begin or end a transaction.
                        Send(Failure("message type " + type + " is not supported", DONE));
                    }
                }
            }
        }

        // Reads the packets of one message; -1 when the client has gone.
        int ReadMessage(out byte[] payload)
        {
            MemoryStream ms = new MemoryStream();
            byte[] header = new byte[8];
            payload = null;
            while (true)
            {
                if (!ReadFull(header, 8))
                {
                    return -1;
                }
                byte[] body = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadFull(body, body.Length))
                {
                    return -1;
                }
                ms.Write(body, 0, body.Length);
                if ((header[1] & 0x01) != 0)
                {
                    payload = ms.ToArray();
                    return header[0];
                }
            }
        }

        bool ReadFull(byte[] buf, int count)
        {
            int got = 0;
            while (got < count)
            {
                int n = stream.Read(buf, got, count - got);
                if (n <= 0)
                {
                    return false;
                }
                got += n;
            }
            return true;
        }

        // Sends one answer message (type 0x04) in packets of at most 4096 bytes.
        void Send(byte[] payload)
        {
            int offset = 0;
            byte id = 1;
            do
            {
                int size = Math.Min(4096 - 8, payload.Length - offset);
                bool last = offset + size == payload.Length;
                int length = size + 8;
                byte[] header = { 0x04, (byte)(last ? 0x01 : 0x00), (byte)(length >> 8), (byte)length, 0, 0, id++, 0 };
                stream.Write(header, 0, 8);
                stream.Write(payload, offset, size);
                offset += size;
            } while (offset < payload.Length);
        }

        static byte[] PreloginAnswer()
        {
            // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID (empty), MARS; then 0xFF and the data.
            byte[] tokens = { 0x00, 0x01, 0x02, 0x03, 0x04 };
            int[] lengths = { 6, 1, 1, 0, 1 };
            byte[] data = { 0x0F, 0x00, 0x07, 0xD0, 0x00, 0x00, 0x02, 0x00, 0x00 };
            MemoryStream ms = new MemoryStream();
            int offset = tokens.Length * 5 + 1;
            for (int i = 0; i < tokens.Length; i++)
            {
                ms.Write(new byte[] { tokens[i], (byte)(offset >> 8), (byte)offset, 0, (byte)lengths[i] }, 0, 5);
                offset += lengths[i];
            }
            ms.WriteByte(0xFF);
            ms.Write(data, 0, data.Length);
            return ms.ToArray();
        }

        static byte[] LoginAnswer()
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            string program = "SqlServerStandIn";
            // ENVCHANGE: the default collation, which the client puts on the strings it sends.
            w.Write(new byte[] { 0xE3, 8, 0, 7, 5, 0x09, 0x04, 0xD0, 0x00, 0x34, 0 });
            w.Write((byte)0xAD);
            w.Write((ushort)(1 + 4 + 1 + program.Length * 2 + 4));
            w.Write((byte)1);
            w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            BVarChar(w, program);
            w.Write(new byte[] { 0x0F, 0x00, 0x07, 0xD0 });
            Done(w, DONE, 0, 0);
            return ms.ToArray();
        }

        // An RPC request: sp_executesql (procedure id 10) with the statement, its declarations and its values.
        byte[] Call(byte[] payload)
        {
            BinaryReader r = new BinaryReader(new MemoryStream(payload));
            r.BaseStream.Position = r.ReadInt32();
            ushort nameLength = r.ReadUInt16();
            string procedure = nameLength == 0xFFFF ? (r.ReadUInt16() == 10 ? "sp_executesql" : "") : Encoding.Unicode.GetString(r.ReadBytes(nameLength * 2));
            r.ReadUInt16();
            if (!procedure.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                return Failure("only sp_executesql is supported", DONEPROC);
            }
            List<SqliteParameter> values = new List<SqliteParameter>();
            try
            {
                while (r.BaseStream.Position < r.BaseStream.Length)
                {
                    string name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
                    r.ReadByte();
                    values.Add(new SqliteParameter(name, ReadValue(r) ?? DBNull.Value));
                }
            }
            catch (NotSupportedException e)
            {
                return Failure(e.Message, DONEPROC);
            }
            string sql = (string)values[0].Value;
            // The declarations string is dropped unread, so parameter types come only from each
            // value's own type info. SQL Server types the parameters from those declarations.
            values.RemoveRange(0, Math.Min(2, values.Count));
            return Execute(sql, values, DONEPROC);
        }

        // A parameter's type info and value: the types that the client sends for strings and whole numbers.
        static object ReadValue(BinaryReader r)
        {
            byte type = r.ReadByte();
            if (type == 0xE7 || type == 0xA7)
            {
                ushort max = r.ReadUInt16();
                r.ReadBytes(5);
                // VARCHAR values are decoded as Latin-1 whatever their collation bytes, which are
                // skipped above. SQL Server decodes them by the collation's code page.
                Encoding enc = type == 0xE7 ? Encoding.Unicode : Encoding.Latin1;
                if (max != 0xFFFF)
                {
                    ushort length = r.ReadUInt16();
                    return length == 0xFFFF ? null : enc.GetString(r.ReadBytes(length));
                }
                if (r.ReadUInt64() == ulong.MaxValue)
                {
                    return null;
                }
                MemoryStream ms = new MemoryStream();
                for (uint chunk = r.ReadUInt32(); chunk != 0; chunk = r.ReadUInt32())
                {
                    ms.Write(r.ReadBytes((int)chunk));
                }
                return enc.GetString(ms.ToArray());
            }
            if (type == 0x26)
            {
                r.ReadByte();
                byte length = r.ReadByte();
                byte[] b = r.ReadBytes(length);
                if (length == 0)
                {
                    return null;
                }
                long value = 0;
                for (int i = length - 1; i >= 0; i--)
                {
                    value = (value << 8) | b[i];
                }
                int shift = 64 - length * 8;
                return (value << shift) >> shift;
            }
            // Parameters of any other type, such as dates, bits or floats, are refused with an
            // error, whereas SQL Server accepts them.
            throw new NotSupportedException("parameter type 0x" + type.ToString("X2") + " is not supported");
        }

        byte[] Execute(string sql, List<SqliteParameter> values, byte done)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            try
            {
                using (SqliteCommand cmd = db.CreateCommand())
                {
                    cmd.CommandText = Translate(sql);
                    cmd.Parameters.AddRange(values);
                    using (SqliteDataReader reader = cmd.ExecuteReader())
                    {
                        long count = 0;
                        bool table = reader.FieldCount > 0;
                        if (table)
                        {
                            w.Write((byte)0x81);
                            w.Write((ushort)reader.FieldCount);
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                w.Write(0);
                                w.Write((ushort)0x0001);
                                w.Write((byte)0xE7);
                                w.Write((ushort)8000);
                                w.Write(new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 });
                                BVarChar(w, reader.GetName(i));
                            }
                            while (reader.Read())
                            {
                                w.Write((byte)0xD1);
                                for (int i = 0; i < reader.FieldCount; i++)
                                {
                                    if (reader.IsDBNull(i))
                                    {
                                        w.Write((ushort)0xFFFF);
                                        continue;
                                    }
                                    byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(reader.GetValue(i), System.Globalization.CultureInfo.InvariantCulture));
                                    w.Write((ushort)text.Length);
                                    w.Write(text);
                                }
                                count++;
                            }
                        }
                        reader.Close();
                        if (!table)
                        {
                            count = Math.Max(reader.RecordsAffected, 0);
                        }
                        Done(w, done, 0x0010, count);
                    }
                }
                return ms.ToArray();
            }
            catch (SqliteException e)
            {
                return Failure(e.Message, done);
            }
        }

        // What the project's SQL needs of SQL Server's dialect, in SQLite's.
        static string Translate(string sql)
        {
            sql = Regex.Replace(sql, @"^\s*select\s+top\s+(\d+)\s+(.*)$", "select $2 limit $1", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            return Regex.Replace(sql, @"charindex\(\s*('(?:[^']|'')*')\s*,\s*([^()]+?)\s*\)", "instr($2, $1)", RegexOptions.IgnoreCase);
        }

        static byte[] Failure(string message, byte done)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            string server = "127.0.0.1";
            w.Write((byte)0xAA);
            w.Write((ushort)(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + 4));
            // Every failure is reported as error 50000, severity 16, state 1, carrying SQLite's
            // message. SQL Server sends the number and severity that belong to each error.
            w.Write(50000);
            w.Write((byte)1);
            w.Write((byte)16);
            w.Write((ushort)message.Length);
            w.Write(Encoding.Unicode.GetBytes(message));
            BVarChar(w, server);
            BVarChar(w, "");
            w.Write(1);
            Done(w, done, 0x0002, 0);
            return ms.ToArray();
        }

        static void Done(BinaryWriter w, byte token, ushort status, long count)
        {
            w.Write(token);
            w.Write(status);
            w.Write((ushort)0);
            w.Write(count);
        }

        static void BVarChar(BinaryWriter w, string s)
        {
            w.Write((byte)s.Length);
            w.Write(Encoding.Unicode.GetBytes(s));
        }
    }
}
