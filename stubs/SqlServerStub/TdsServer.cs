// Stand-in for the head office's SQL Server; it is not SQL Server. It speaks just enough TDS 7.4
// for the System.Data.SqlClient of POSTransfer (pre-login without encryption, LOGIN7, SQL
// batches and sp_executesql) and runs each statement on a SQLite file, after rewriting the few
// T-SQL forms that src/DownLoadDAL.cs sends. A new database file is first filled from
// headoffice.sql.
using System.Buffers.Binary;
using System.Data.SqlTypes;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using SQLitePCL;

namespace SqlServerStub;

public sealed class TdsServer : IDisposable
{
    readonly TcpListener listener;
    readonly string connectionString, user, password;

    public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

    /// <summary>Listens on 127.0.0.1:port (0 picks a free port) for logins as user/password.</summary>
    public TdsServer(int port, string databaseFile, string user, string password)
    {
        this.user = user;
        this.password = password;
        connectionString = new SqliteConnectionStringBuilder { DataSource = databaseFile }.ToString();
        if (!File.Exists(databaseFile))
        {
            using var db = new SqliteConnection(connectionString);
            db.Open();
            using var cmd = db.CreateCommand();
            cmd.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "headoffice.sql"));
            cmd.ExecuteNonQuery();
        }
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Task.Run(AcceptLoop);
    }

    public void Dispose() => listener.Stop();

    async Task AcceptLoop()
    {
        while (true)
        {
            TcpClient client;
            try { client = await listener.AcceptTcpClientAsync(); }
            catch (Exception) { return; } // stopped
            _ = Task.Run(() => new Session(this, client).Run());
        }
    }

    enum Kind { Text, Binary, Int, Float, Numeric, DateTime }

    record Column(string Name, Kind Kind, byte Size = 0, byte Precision = 0, byte Scale = 0);

    sealed class Session(TdsServer server, TcpClient client)
    {
        // SQL_Latin1_General_CP1_CI_AS: SqlClient needs a collation before it sends string parameters.
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
        const byte Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;

        readonly NetworkStream stream = client.GetStream();
        SqliteConnection db;
        int packetSize = 4096;
        byte packetId;

        public void Run()
        {
            try
            {
                while (true)
                {
                    var (type, payload) = ReadMessage();
                    switch (type)
                    {
                        case 0x12: Send(PreLoginResponse()); break;
                        case 0x10: if (!Login(payload)) return; break;
                        case 0x01:
                            int start = BinaryPrimitives.ReadInt32LittleEndian(payload); // ALL_HEADERS
                            Send(Execute(Encoding.Unicode.GetString(payload, start, payload.Length - start), [], false));
                            break;
                        case 0x03: Send(Rpc(payload)); break;
                        case 0x06: Send(Build(w => WriteDone(w, Done, DoneAttention, 0, 0))); break;
                        // Any other message type, such as the transaction manager request
                        // SqlClient sends for BeginTransaction, ends the session without a reply,
                        // whereas SQL Server answers it.
                        default: return;
                    }
                }
            }
            catch (IOException) { } // the client went away
            catch (Exception ex) { Console.Error.WriteLine(ex); }
            finally
            {
                db?.Dispose();
                client.Dispose();
            }
        }

        (byte type, byte[] payload) ReadMessage()
        {
            var header = new byte[8];
            var body = new MemoryStream();
            do
            {
                stream.ReadExactly(header);
                var data = new byte[BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2)) - 8];
                stream.ReadExactly(data);
                body.Write(data);
            } while ((header[1] & 0x01) == 0); // end of message
            return (header[0], body.ToArray());
        }

        /// <summary>Sends a tabular result, split into packets of the negotiated size.</summary>
        void Send(byte[] message)
        {
            int offset = 0;
            do
            {
                int n = Math.Min(packetSize - 8, message.Length - offset);
                var header = new byte[8];
                header[0] = 0x04;
                header[1] = (byte)(offset + n == message.Length ? 0x01 : 0x00);
                BinaryPrimitives.WriteUInt16BigEndian(header.AsSpan(2), (ushort)(n + 8));
                // Every session reports spid 51, while SQL Server gives each session its own.
                header[5] = 51; // spid
                header[6] = packetId++;
                stream.Write(header);
                stream.Write(message, offset, n);
                offset += n;
            } while (offset < message.Length);
        }

        static byte[] Build(Action<BinaryWriter> write)
        {
            var ms = new MemoryStream();
            using (var w = new BinaryWriter(ms)) write(w);
            return ms.ToArray();
        }

        static byte[] PreLoginResponse() => Build(w =>
        {
            // VERSION, ENCRYPTION = not supported, INSTOPT = ok, MARS = off
            byte[][] options = { new byte[] { 11, 0, 0x0C, 0x38, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, null, new byte[] { 0 } };
            int offset = 4 * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                if (options[i] == null) continue;
                w.Write((byte)i);
                w.Write(BinaryPrimitives.ReverseEndianness((ushort)offset));
                w.Write(BinaryPrimitives.ReverseEndianness((ushort)options[i].Length));
                offset += options[i].Length;
            }
            w.Write((byte)0xFF);
            foreach (var option in options.Where(o => o != null)) w.Write(option);
        });

        bool Login(byte[] p)
        {
            int requestedPacketSize = BinaryPrimitives.ReadInt32LittleEndian(p.AsSpan(8));
            byte[] Field(int at) => p.AsSpan(BinaryPrimitives.ReadUInt16LittleEndian(p.AsSpan(at)),
                BinaryPrimitives.ReadUInt16LittleEndian(p.AsSpan(at + 2)) * 2).ToArray();
            string loginUser = Encoding.Unicode.GetString(Field(40));
            // LOGIN7 scrambles the password: every byte has its nibbles swapped and is XORed with 0xA5.
            string loginPassword = Encoding.Unicode.GetString(Field(44).Select(b => (byte)(((b ^ 0xA5) << 4 & 0xF0) | (b ^ 0xA5) >> 4)).ToArray());
            string database = Encoding.Unicode.GetString(Field(68));
            // Only the one user and password given at startup are accepted. The requested database
            // name is echoed back without a check, and every session uses the same SQLite file,
            // whereas SQL Server rejects a login to a database that does not exist.
            if (loginUser != server.user || loginPassword != server.password)
            {
                Send(Build(w =>
                {
                    WriteError(w, 18456, 14, $"Login failed for user '{loginUser}'.");
                    WriteDone(w, Done, DoneError, 0, 0);
                }));
                return false;
            }
            db = new SqliteConnection(server.connectionString);
            db.Open();
            using (var cmd = db.CreateCommand())
            {
                cmd.CommandText = "CREATE TEMP VIEW IF NOT EXISTS sysobjects AS SELECT name, name AS id, 'U' AS type FROM sqlite_master WHERE type = 'table'";
                cmd.ExecuteNonQuery();
            }
            Send(Build(w =>
            {
                WriteEnvChange(w, 1, database, "master");
                w.Write((byte)0xE3); w.Write((ushort)8); w.Write((byte)7); // collation
                w.Write((byte)5); w.Write(Collation); w.Write((byte)0);
                WriteEnvChange(w, 4, requestedPacketSize.ToString(CultureInfo.InvariantCulture), packetSize.ToString(CultureInfo.InvariantCulture));
                const string program = "Microsoft SQL Server";
                w.Write((byte)0xAD); w.Write((ushort)(10 + program.Length * 2)); // LOGINACK
                w.Write((byte)1); w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 }); // TDS 7.4
                WriteBVarChar(w, program); w.Write(new byte[] { 11, 0, 0x0C, 0x38 });
                WriteDone(w, Done, 0, 0, 0);
            }));
            packetSize = requestedPacketSize;
            return true;
        }

        /// <summary>An RPC request: only sp_executesql, with string (nvarchar) parameters.</summary>
        byte[] Rpc(byte[] p)
        {
            var values = new List<(string Name, string Value)>();
            try
            {
                int pos = BinaryPrimitives.ReadInt32LittleEndian(p); // ALL_HEADERS
                int nameLength = BinaryPrimitives.ReadUInt16LittleEndian(p.AsSpan(pos));
                pos += 2;
                string proc = nameLength == 0xFFFF ? BinaryPrimitives.ReadUInt16LittleEndian(p.AsSpan(pos)) == 10 ? "sp_executesql" : "?"
                    : Encoding.Unicode.GetString(p, pos, nameLength * 2);
                pos += (nameLength == 0xFFFF ? 2 : nameLength * 2) + 2; // and the option flags
                // A procedure other than sp_executesql, or a parameter that isn't nvarchar, is
                // answered with error 50000 and nothing runs. SQL Server would run the call or
                // report its own error number.
                if (proc != "sp_executesql") throw new NotSupportedException($"procedure {proc}");
                while (pos < p.Length && p[pos] != 0x80 && p[pos] != 0xFF)
                {
                    string name = Encoding.Unicode.GetString(p, pos + 1, p[pos] * 2);
                    pos += 1 + p[pos] * 2 + 1; // and the status flags
                    byte type = p[pos];
                    if (type != 0xE7) throw new NotSupportedException($"parameter type 0x{type:X2}");
                    bool plp = BinaryPrimitives.ReadUInt16LittleEndian(p.AsSpan(pos + 1)) == 0xFFFF;
                    pos += 1 + 2 + 5; // type, maximum length, collation
                    byte[] value = null;
                    if (plp && BinaryPrimitives.ReadUInt64LittleEndian(p.AsSpan(pos)) != ulong.MaxValue)
                    {
                        var chunks = new MemoryStream();
                        for (pos += 8; ;)
                        {
                            int chunk = BinaryPrimitives.ReadInt32LittleEndian(p.AsSpan(pos));
                            pos += 4;
                            if (chunk == 0) break;
                            chunks.Write(p, pos, chunk);
                            pos += chunk;
                        }
                        value = chunks.ToArray();
                    }
                    else if (plp) pos += 8;
                    else
                    {
                        int length = BinaryPrimitives.ReadUInt16LittleEndian(p.AsSpan(pos));
                        pos += 2;
                        if (length != 0xFFFF)
                        {
                            value = p.AsSpan(pos, length).ToArray();
                            pos += length;
                        }
                    }
                    values.Add((name, value == null ? null : Encoding.Unicode.GetString(value)));
                }
            }
            catch (Exception ex)
            {
                return Build(w => { WriteError(w, 50000, 16, ex.Message); WriteDone(w, DoneProc, DoneError, 0, 0); });
            }
            // @stmt, @params (the declarations), then the values by name
            return Execute(values[0].Value, values.Skip(2).ToList(), true);
        }

        byte[] Execute(string sql, List<(string Name, string Value)> parameters, bool rpc)
        {
            byte done = rpc ? DoneInProc : Done;
            ushort more = rpc ? DoneMore : (ushort)0;
            try
            {
                return Build(w =>
                {
                    using var cmd = db.CreateCommand();
                    cmd.CommandText = TSql.ToSqlite(sql);
                    foreach (var (name, value) in parameters) cmd.Parameters.AddWithValue(name, (object)value ?? DBNull.Value);
                    using var reader = cmd.ExecuteReader();
                    if (reader.FieldCount > 0)
                    {
                        var rows = new List<object[]>();
                        while (reader.Read())
                        {
                            var row = new object[reader.FieldCount];
                            reader.GetValues(row);
                            rows.Add(row);
                        }
                        var columns = Describe(cmd.CommandText, reader, rows);
                        WriteColumns(w, columns);
                        foreach (var row in rows) WriteRow(w, columns, row);
                        // Only the first result set is sent, and the whole batch ends with a
                        // single DONE token, while SQL Server ends each statement in a batch with
                        // its own DONE.
                        WriteDone(w, done, (ushort)(DoneCount | more), 0xC1, rows.Count); // SELECT
                    }
                    else
                    {
                        int affected = reader.RecordsAffected;
                        WriteDone(w, done, (ushort)((affected >= 0 ? DoneCount : 0) | more), 0xC3, Math.Max(affected, 0));
                    }
                    if (rpc)
                    {
                        w.Write((byte)0x79); w.Write(0); // RETURNSTATUS
                        WriteDone(w, DoneProc, 0, 0xE0, 0);
                    }
                });
            }
            catch (Exception ex)
            {
                var (number, message) = TSql.Error(ex);
                return Build(w => { WriteError(w, number, 16, message); WriteDone(w, rpc ? DoneProc : Done, DoneError, 0, 0); });
            }
        }

        /// <summary>Result column types come from the declared SQLite type, else from the values.</summary>
        List<Column> Describe(string sql, SqliteDataReader reader, List<object[]> rows)
        {
            raw.sqlite3_prepare_v2(db.Handle, sql, out sqlite3_stmt stmt, out _);
            using (stmt)
            {
                return Enumerable.Range(0, reader.FieldCount).Select(i =>
                {
                    string name = reader.GetName(i);
                    string type = raw.sqlite3_column_decltype(stmt, i).utf8_to_string()?.ToLowerInvariant() ?? "";
                    var m = Regex.Match(type, @"\((\d+)\s*(?:,\s*(\d+))?\)");
                    if (type.Contains("char") || type.Contains("text")) return new Column(name, Kind.Text);
                    if (type.Contains("int"))
                        return new Column(name, Kind.Int, (byte)(type.Contains("tinyint") ? 1 : type.Contains("smallint") ? 2 : type.Contains("bigint") ? 8 : 4));
                    if (type.StartsWith("numeric") || type.StartsWith("decimal"))
                        return new Column(name, Kind.Numeric, 17, m.Success ? byte.Parse(m.Groups[1].Value) : (byte)18,
                            m.Groups[2].Success ? byte.Parse(m.Groups[2].Value) : (byte)0);
                    if (type.Contains("date")) return new Column(name, Kind.DateTime, 8);
                    if (type.Contains("image") || type.Contains("binary") || type.Contains("blob")) return new Column(name, Kind.Binary);
                    if (type.Contains("float") || type.Contains("real") || type.Contains("double")) return new Column(name, Kind.Float, 8);
                    // An expression column is typed from its values, so with no rows, or only
                    // NULLs, it is announced as text, where SQL Server would report the
                    // expression's own type.
                    var values = rows.Select(r => r[i]).ToList(); // an expression
                    if (values.Any(v => v is string)) return new Column(name, Kind.Text);
                    if (values.Any(v => v is byte[])) return new Column(name, Kind.Binary);
                    if (values.Any(v => v is double)) return new Column(name, Kind.Float, 8);
                    if (values.Any(v => v is long)) return new Column(name, Kind.Int, 8);
                    return new Column(name, Kind.Text);
                }).ToList();
            }
        }

        static void WriteColumns(BinaryWriter w, List<Column> columns)
        {
            w.Write((byte)0x81); // COLMETADATA
            w.Write((ushort)columns.Count);
            foreach (var c in columns)
            {
                w.Write(0u); // user type
                // Every column is announced as nullable, and every text or binary column as max
                // length, whatever its declaration says; SQL Server reports each column's real
                // type, length and nullability.
                w.Write((ushort)0x0001); // nullable
                switch (c.Kind)
                {
                    case Kind.Text: w.Write((byte)0xE7); w.Write((ushort)0xFFFF); w.Write(Collation); break; // nvarchar(max)
                    case Kind.Binary: w.Write((byte)0xA5); w.Write((ushort)0xFFFF); break; // varbinary(max)
                    case Kind.Int: w.Write((byte)0x26); w.Write(c.Size); break;
                    case Kind.Float: w.Write((byte)0x6D); w.Write(c.Size); break;
                    case Kind.Numeric: w.Write((byte)0x6A); w.Write(c.Size); w.Write(c.Precision); w.Write(c.Scale); break;
                    case Kind.DateTime: w.Write((byte)0x6F); w.Write(c.Size); break;
                }
                WriteBVarChar(w, c.Name);
            }
        }

        static void WriteRow(BinaryWriter w, List<Column> columns, object[] row)
        {
            w.Write((byte)0xD1); // ROW
            for (int i = 0; i < columns.Count; i++)
            {
                var c = columns[i];
                object v = row[i];
                if (v is DBNull && c.Kind is Kind.Text or Kind.Binary) { w.Write(ulong.MaxValue); continue; } // PLP null
                if (v is DBNull) { w.Write((byte)0); continue; }
                switch (c.Kind)
                {
                    case Kind.Text:
                    case Kind.Binary:
                        byte[] data = v as byte[] ?? Encoding.Unicode.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture));
                        w.Write((ulong)data.Length);
                        if (data.Length > 0) { w.Write(data.Length); w.Write(data); }
                        w.Write(0); // last chunk
                        break;
                    case Kind.Int:
                        var bytes = new byte[8];
                        BinaryPrimitives.WriteInt64LittleEndian(bytes, Convert.ToInt64(v, CultureInfo.InvariantCulture));
                        w.Write(c.Size); w.Write(bytes, 0, c.Size);
                        break;
                    case Kind.Float:
                        w.Write(c.Size); w.Write(Convert.ToDouble(v, CultureInfo.InvariantCulture));
                        break;
                    case Kind.Numeric:
                        var d = SqlDecimal.ConvertToPrecScale(new SqlDecimal(Convert.ToDecimal(v, CultureInfo.InvariantCulture)), c.Precision, c.Scale);
                        w.Write(c.Size); w.Write((byte)(d.IsPositive ? 1 : 0));
                        foreach (int part in d.Data) w.Write(part);
                        break;
                    case Kind.DateTime:
                        var t = Convert.ToDateTime(v, CultureInfo.InvariantCulture);
                        int days = (t.Date - new DateTime(1900, 1, 1)).Days;
                        long ticks = (long)Math.Round(t.TimeOfDay.Ticks / (TimeSpan.TicksPerSecond / 300.0)); // 1/300 s
                        if (ticks == 300L * 86400) { days++; ticks = 0; }
                        w.Write(c.Size); w.Write(days); w.Write((uint)ticks);
                        break;
                }
            }
        }

        static void WriteBVarChar(BinaryWriter w, string s)
        {
            w.Write((byte)s.Length);
            w.Write(Encoding.Unicode.GetBytes(s));
        }

        static void WriteEnvChange(BinaryWriter w, byte type, string newValue, string oldValue)
        {
            w.Write((byte)0xE3);
            w.Write((ushort)(3 + 2 * (newValue.Length + oldValue.Length)));
            w.Write(type);
            WriteBVarChar(w, newValue);
            WriteBVarChar(w, oldValue);
        }

        static void WriteError(BinaryWriter w, int number, byte severity, string message)
        {
            const string serverName = "HEADOFFICE";
            w.Write((byte)0xAA);
            w.Write((ushort)(4 + 1 + 1 + 2 + message.Length * 2 + 1 + serverName.Length * 2 + 1 + 4));
            w.Write(number);
            w.Write((byte)1); // state
            w.Write(severity);
            w.Write((ushort)message.Length);
            w.Write(Encoding.Unicode.GetBytes(message));
            WriteBVarChar(w, serverName);
            WriteBVarChar(w, ""); // procedure
            w.Write(1); // line
        }

        static void WriteDone(BinaryWriter w, byte token, ushort status, ushort command, long rows)
        {
            w.Write(token);
            w.Write(status);
            w.Write(command);
            w.Write(rows);
        }
    }
}
