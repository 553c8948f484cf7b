// Stand-in for SQL Server: one client connection — PRELOGIN, LOGIN7, SQL batches, RPC sp_executesql, attention, reset.
using System.Buffers.Binary;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

public sealed record Options(int Port, string User, string Password, string DataDir);

public sealed class Session
{
    const string ServerName = "STANDIN";
    const ushort SelectCommand = 0xC1;
    static int nextSpid = 51;

    readonly TcpClient client;
    readonly Stream net;
    readonly Options options;
    readonly ushort spid = (ushort)Interlocked.Increment(ref nextSpid);
    int packetSize = 4096;
    string catalog;
    SqliteConnection db;

    /// <summary>One result of a statement: a row set (Columns set) or a count of affected rows (-1 = none).</summary>
    sealed record Result(List<Column> Columns, List<object[]> Rows, long Count, bool FromProcedure);

    public Session(TcpClient client, Options options)
    {
        this.client = client;
        this.options = options;
        net = client.GetStream();
    }

    public void Run()
    {
        try
        {
            while (true)
            {
                var (type, status, payload) = ReadMessage();
                if (payload == null) return;
                switch (type)
                {
                    case Tds.PreLogin:
                        SendPreLogin();
                        break;
                    case Tds.Login7:
                        if (!Login(payload)) return;
                        break;
                    case Tds.SqlBatch:
                    case Tds.Rpc:
                        if (db == null) return;
                        bool reset = (status & (Tds.ResetConnection | Tds.ResetConnectionSkipTran)) != 0;
                        if (reset) ResetConnection();
                        if (type == Tds.SqlBatch) Batch(payload, reset);
                        else Rpc(payload, reset);
                        break;
                    case Tds.Attention:
                        var w = new TdsWriter();
                        w.DoneToken(Tds.Done, Tds.DoneAttention, 0, 0);
                        w.Send(net, Tds.TabularResult, packetSize, spid);
                        break;
                    default:
                        var unsupported = new TdsWriter();
                        unsupported.ErrorToken(40000, 16, $"The stand-in SQL Server does not support TDS requests of type 0x{type:X2}.", ServerName);
                        unsupported.DoneToken(Tds.Done, Tds.DoneError, 0, 0);
                        unsupported.Send(net, Tds.TabularResult, packetSize, spid);
                        break;
                }
            }
        }
        catch (Exception e) when (e is IOException or ObjectDisposedException or SocketException) { }
        catch (Exception e) { Console.Error.WriteLine($"session {spid}: {e}"); }
        finally
        {
            db?.Dispose();
            client.Close();
        }
    }

    /// <summary>Reads packets up to end-of-message; gives the type and first status byte, or a null payload at end of stream.</summary>
    (byte Type, byte Status, byte[] Payload) ReadMessage()
    {
        var payload = new MemoryStream();
        var header = new byte[8];
        byte type = 0, status = 0;
        bool first = true;
        while (true)
        {
            if (!ReadExactly(header)) return (0, 0, null);
            int length = BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2));
            var body = new byte[Math.Max(0, length - 8)];
            if (!ReadExactly(body)) return (0, 0, null);
            if (first) { type = header[0]; status = header[1]; first = false; }
            payload.Write(body);
            if ((header[1] & Tds.EndOfMessage) != 0) return (type, status, payload.ToArray());
        }
    }

    bool ReadExactly(byte[] buffer)
    {
        int read = 0;
        while (read < buffer.Length)
        {
            int n = net.Read(buffer, read, buffer.Length - read);
            if (n == 0) return false;
            read += n;
        }
        return true;
    }

    /// <summary>
    /// SQL Server can negotiate TLS, but this stub always answers that encryption is not supported,
    /// so the login and every later packet cross the socket unencrypted.
    /// </summary>
    void SendPreLogin()
    {
        // Options VERSION, ENCRYPTION (ENCRYPT_NOT_SUP), INSTOPT, THREADID, MARS (off), then the terminator and the data.
        byte[][] data = { new byte[] { 16, 0, 0x03, 0xE8, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
        var w = new TdsWriter();
        int offset = data.Length * 5 + 1;
        for (int i = 0; i < data.Length; i++)
        {
            w.Byte((byte)i);
            w.Byte((byte)(offset >> 8)); w.Byte((byte)offset);
            w.Byte(0); w.Byte((byte)data[i].Length);
            offset += data[i].Length;
        }
        w.Byte(0xFF);
        foreach (var d in data) w.Bytes(d);
        w.Send(net, Tds.TabularResult, packetSize, spid);
    }

    bool Login(byte[] p)
    {
        string Field(int at)
        {
            int offset = BinaryPrimitives.ReadUInt16LittleEndian(p.AsSpan(at)), chars = BinaryPrimitives.ReadUInt16LittleEndian(p.AsSpan(at + 2));
            return Encoding.Unicode.GetString(p, offset, chars * 2);
        }
        int requestedPacketSize = BinaryPrimitives.ReadInt32LittleEndian(p.AsSpan(8));
        string user = Field(40), database = Field(68);
        int pwOffset = BinaryPrimitives.ReadUInt16LittleEndian(p.AsSpan(44)), pwChars = BinaryPrimitives.ReadUInt16LittleEndian(p.AsSpan(46));
        var pw = new byte[pwChars * 2];
        for (int i = 0; i < pw.Length; i++)
        {
            int b = p[pwOffset + i] ^ 0xA5;
            pw[i] = (byte)(((b & 0x0F) << 4) | (b >> 4));
        }
        string password = Encoding.Unicode.GetString(pw);

        var w = new TdsWriter();
        string cat = string.IsNullOrEmpty(database) ? "master" : Catalogs.Canonical(database);
        if (!user.Equals(options.User, StringComparison.OrdinalIgnoreCase) || password != options.Password || cat == null)
        {
            if (cat == null)
                w.ErrorToken(4060, 11, $"Cannot open database \"{database}\" requested by the login. The login failed.", ServerName);
            w.ErrorToken(18456, 14, $"Login failed for user '{user}'.", ServerName);
            w.DoneToken(Tds.Done, Tds.DoneError, 0, 0);
            w.Send(net, Tds.TabularResult, packetSize, spid);
            return false;
        }

        catalog = cat;
        db = Catalogs.Open();
        int newSize = requestedPacketSize <= 0 ? 4096 : Math.Clamp(requestedPacketSize, 512, 32767);
        w.EnvChange(1, catalog, "master");
        w.EnvChangeBytes(7, Tds.Collation);
        w.EnvChange(2, "us_english", "");
        w.LoginAckToken("Microsoft SQL Server");
        w.EnvChange(4, newSize.ToString(), packetSize.ToString());
        w.DoneToken(Tds.Done, Tds.DoneFinal, 0, 0);
        w.Send(net, Tds.TabularResult, packetSize, spid);
        packetSize = newSize;
        return true;
    }

    /// <summary>sp_reset_connection: a pooled connection is reused, so this session's temp tables go.</summary>
    void ResetConnection()
    {
        // SQL Server's sp_reset_connection also rolls back open transactions and restores session
        // settings; this stub only drops the session's temp tables and leaves everything else on
        // the SQLite connection as it was.
        var names = new List<string>();
        using var cmd = db.CreateCommand();
        cmd.CommandText = "SELECT name FROM temp.sqlite_master WHERE type = 'table'";
        using (var r = cmd.ExecuteReader())
            while (r.Read()) names.Add(r.GetString(0));
        foreach (string name in names)
        {
            cmd.CommandText = $"DROP TABLE temp.\"{name.Replace("\"", "\"\"")}\"";
            cmd.ExecuteNonQuery();
        }
    }

    static int SkipAllHeaders(byte[] payload) =>
        payload.Length >= 4 ? BinaryPrimitives.ReadInt32LittleEndian(payload) : 0;

    void Batch(byte[] payload, bool reset)
    {
        int start = SkipAllHeaders(payload);
        string text = Encoding.Unicode.GetString(payload, start, payload.Length - start);
        Respond(reset, rpc: false, () => RunText(text, new Dictionary<string, (object, SqlType)>()));
    }

    void Rpc(byte[] payload, bool reset)
    {
        var r = new TdsReader(payload, SkipAllHeaders(payload));
        int nameLength = r.UShort();
        // Only procedure id 10, sp_executesql, is recognised; SQL Server also accepts other
        // well-known ids, such as the prepare, execute and cursor procedures, which this stub
        // turns into error 2812.
        string procName = nameLength == 0xFFFF ? (r.UShort() == 10 ? "sp_executesql" : null) : r.Unicode(nameLength);
        r.UShort(); // option flags
        Respond(reset, rpc: true, () =>
        {
            var args = new List<(string Name, object Value, SqlType Type)>();
            while (!r.AtEnd && r.Peek() is not (0xFF or 0x80))
            {
                string name = r.BVarChar();
                // The status flags are ignored, so output parameters are never sent back as SQL
                // Server would send them, and the return status written later is always 0.
                r.Byte(); // status flags
                var (value, type) = r.TypedValue();
                args.Add((name, value, type));
            }
            if (procName == null) throw new SqlError(2812, "Could not find stored procedure.");
            if (procName.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                if (args.Count == 0 || args[0].Value is not string statement)
                    throw new SqlError(214, "Procedure expects parameter '@statement' of type 'ntext/nchar/nvarchar'.");
                var parameters = new Dictionary<string, (object, SqlType)>();
                // The second argument, the @params declaration, is skipped, so values bind by name
                // without being checked against it, whereas SQL Server rejects a value for a
                // parameter that is not declared.
                foreach (var a in args.Skip(2)) parameters[a.Name.TrimStart('@').ToLowerInvariant()] = (a.Value, a.Type);
                return RunText(statement, parameters);
            }
            return RunProcedure(procName, args.Select(a => a.Value).ToList());
        });
    }

    /// <summary>Runs the request and sends its tokens. Statements run one after another; the first error ends the batch
    /// and comes back as an ERROR token (the connection stays usable).</summary>
    void Respond(bool reset, bool rpc, Func<IEnumerable<Result>> run)
    {
        var w = new TdsWriter();
        if (reset) w.EnvChange(18, "", "");
        bool error = false;
        // Any error stops the rest of the request, while SQL Server ends only the failing
        // statement for many run-time errors and goes on with the batch.
        try
        {
            foreach (var result in run())
            {
                bool inProc = rpc || result.FromProcedure;
                if (result.Columns != null)
                {
                    w.ColMetadataToken(result.Columns);
                    foreach (var row in result.Rows) w.RowToken(result.Columns, row);
                    w.DoneToken(inProc ? Tds.DoneInProc : Tds.Done, Tds.DoneMore | Tds.DoneCount, SelectCommand, result.Rows.Count);
                }
                else if (result.FromProcedure)
                {
                    if (!rpc)
                    {
                        w.Byte(Tds.ReturnStatus); w.Int(0);
                        w.DoneToken(Tds.DoneProc, Tds.DoneMore, 0, 0);
                    }
                }
                else
                    w.DoneToken(inProc ? Tds.DoneInProc : Tds.Done, (ushort)(Tds.DoneMore | (result.Count >= 0 ? Tds.DoneCount : 0)), 0, Math.Max(0, result.Count));
            }
        }
        catch (SqlError e)
        {
            error = true;
            w.ErrorToken(e.Number, e.Class, e.Message, ServerName);
        }
        catch (SqliteException e)
        {
            error = true;
            var (number, message) = FromSqlite(e);
            w.ErrorToken(number, 16, message, ServerName);
        }
        catch (Exception e) when (e is not IOException)
        {
            error = true;
            w.ErrorToken(50000, 16, e.Message, ServerName);
        }
        if (rpc)
        {
            if (!error) { w.Byte(Tds.ReturnStatus); w.Int(0); }
            w.DoneToken(Tds.DoneProc, error ? Tds.DoneError : Tds.DoneFinal, 0, 0);
        }
        else
            w.DoneToken(Tds.Done, error ? Tds.DoneError : Tds.DoneFinal, 0, 0);
        w.Send(net, Tds.TabularResult, packetSize, spid);
    }

    /// <summary>SQLite's message for an error, as SQL Server's number and message.</summary>
    static (int Number, string Message) FromSqlite(SqliteException e)
    {
        string m = e.Message;
        int at = m.IndexOf("SQLERR:", StringComparison.Ordinal);
        if (at >= 0)
        {
            var parts = m[(at + 7)..].Split(':', 2);
            string text = parts[1].EndsWith("'.", StringComparison.Ordinal) ? parts[1][..^2] : parts[1];
            return (int.Parse(parts[0]), text);
        }
        var match = Regex.Match(m, @"(no such column|no such table|ambiguous column name): ""?([^""' ]+)");
        if (match.Success)
        {
            string name = match.Groups[2].Value;
            return match.Groups[1].Value switch
            {
                "no such column" => (207, $"Invalid column name '{name[(name.LastIndexOf('.') + 1)..]}'."),
                "no such table" => (208, $"Invalid object name '{name}'."),
                _ => (209, $"Ambiguous column name '{name[(name.LastIndexOf('.') + 1)..]}'."),
            };
        }
        return (50000, m.StartsWith("SQLite Error") && m.Contains(": '") ? m[(m.IndexOf(": '", StringComparison.Ordinal) + 3)..].TrimEnd('.').TrimEnd('\'') : m);
    }

    IEnumerable<Result> RunText(string text, Dictionary<string, (object, SqlType)> parameters)
    {
        var translator = new Translator(db, catalog, parameters);
        foreach (var statement in Translator.Parse(text))
        {
            switch (translator.Translate(statement))
            {
                case QueryPlan q when q.IntoTemp != null:
                    yield return SelectInto(q, parameters);
                    break;
                case QueryPlan q:
                    yield return Select(q, parameters);
                    break;
                case DropPlan d:
                    foreach (string table in d.Tables) Drop(table);
                    yield return new Result(null, null, -1, false);
                    break;
                case ExecPlan e:
                    foreach (var r in RunProcedure(e.Name, e.Args)) yield return r;
                    break;
            }
        }
    }

    IEnumerable<Result> RunProcedure(string name, List<object> values)
    {
        var procedure = StoredProcedure.Find(name, catalog);
        var args = procedure.Bind(values);
        var results = new List<Result>();
        foreach (var set in procedure.Run(new ProcedureContext(db), args))
        {
            var rows = set.Rows.Select(row => set.Columns.Select((c, i) => c.Type.Convert(i < row.Length ? row[i] : null)).ToArray()).ToList();
            results.Add(new Result(set.Columns, rows, rows.Count, true));
        }
        results.Add(new Result(null, null, -1, true));
        return results;
    }

    SqliteCommand Command(string sql, Dictionary<string, (object Value, SqlType Type)> parameters)
    {
        var cmd = db.CreateCommand();
        cmd.CommandText = sql;
        foreach (var (name, p) in parameters) cmd.Parameters.AddWithValue("@" + name, SqlType.ToSqlite(p.Value));
        return cmd;
    }

    Result Select(QueryPlan q, Dictionary<string, (object, SqlType)> parameters)
    {
        using var cmd = Command(q.Sql, parameters);
        using var r = cmd.ExecuteReader();
        var raw = new List<object[]>();
        while (r.Read())
        {
            var row = new object[r.FieldCount];
            r.GetValues(row);
            raw.Add(row);
        }
        // A type the translation could not tell comes from the declared type, else from the first value.
        var columns = q.Columns.Select((c, i) =>
        {
            if (c.Type.Kind != SqlKind.Unknown) return c;
            var declared = SqlType.Parse(r.GetDataTypeName(i));
            if (declared.Kind != SqlKind.Unknown) return c with { Type = declared };
            var sample = raw.Select(row => row[i]).FirstOrDefault(v => v is not DBNull);
            return c with { Type = sample == null ? SqlType.Int : SqlType.OfValue(sample) };
        }).ToList();
        var rows = raw.Select(row => columns.Select((c, i) => c.Type.Convert(row[i])).ToArray()).ToList();
        return new Result(columns, rows, rows.Count, false);
    }

    /// <summary>select ... into #name: a temp table whose columns keep the source columns' T-SQL types.</summary>
    Result SelectInto(QueryPlan q, Dictionary<string, (object, SqlType)> parameters)
    {
        using var cmd = db.CreateCommand();
        cmd.CommandText = "SELECT count(*) FROM temp.sqlite_master WHERE name = @name COLLATE NOCASE";
        cmd.Parameters.AddWithValue("@name", q.IntoTemp);
        if ((long)cmd.ExecuteScalar() > 0) throw new SqlError(2714, $"There is already an object named '{q.IntoTemp}' in the database.");
        var names = q.Columns.Select((c, i) => c.Name.Length > 0 ? c.Name : "_c" + (i + 1)).ToList();
        string table = "\"" + q.IntoTemp.Replace("\"", "\"\"") + "\"";
        cmd.CommandText = $"CREATE TEMP TABLE {table} ("
                          + string.Join(", ", q.Columns.Select((c, i) => $"\"{names[i]}\" {c.Type.Declaration}")) + ")";
        cmd.Parameters.Clear();
        cmd.ExecuteNonQuery();
        using var insert = Command($"INSERT INTO temp.{table} SELECT * FROM ({q.Sql})", parameters);
        return new Result(null, null, insert.ExecuteNonQuery(), false);
    }

    void Drop(string table)
    {
        // Only #temp tables can be dropped: a permanent table gives error 3701 here even when it
        // exists, whereas SQL Server drops it given permission.
        bool temp = table.StartsWith('#');
        using var cmd = db.CreateCommand();
        cmd.CommandText = "SELECT count(*) FROM temp.sqlite_master WHERE type = 'table' AND name = @name COLLATE NOCASE";
        cmd.Parameters.AddWithValue("@name", table);
        if (!temp || (long)cmd.ExecuteScalar() == 0)
            throw new SqlError(3701, $"Cannot drop the table '{table}', because it does not exist or you do not have permission.", 11);
        cmd.CommandText = $"DROP TABLE temp.\"{table.Replace("\"", "\"\"")}\"";
        cmd.Parameters.Clear();
        cmd.ExecuteNonQuery();
    }
}
