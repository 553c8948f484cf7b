// Stand-in for SQL Server: the catalogs, one SQLite file each, rebuilt at start from the schema + seed shipped in Catalogs/.
using System.Collections.Concurrent;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

public static class Catalogs
{
    /// <summary>Catalog names as SQL Server would list them; lookups ignore case.</summary>
    public static readonly string[] Names = { "lcsCDR", "QoEMetrics", "rgsconfig", "rgsdyn", "cpsdyn", "rtcab", "mgc", "LcsLog", "master" };

    static string dataDir;
    static readonly ConcurrentDictionary<string, List<Column>> ColumnCache = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>The catalog's canonical name, or null if there is no such catalog.</summary>
    public static string Canonical(string name) =>
        Names.FirstOrDefault(n => n.Equals((name ?? "").Trim(), StringComparison.OrdinalIgnoreCase));

    /// <summary>The name under which a catalog is attached to every session's SQLite connection.</summary>
    public static string Schema(string catalog) => catalog.ToLowerInvariant();

    static string FileOf(string catalog) => Path.Combine(dataDir, catalog + ".db");

    /// <summary>Deletes the old catalog files in dir and builds each catalog from Catalogs/NAME.sql.
    /// Seed times are written with ago(minutes): UTC, that many minutes before the moment of loading.</summary>
    public static void Build(string dir)
    {
        dataDir = Path.GetFullPath(dir);
        Directory.CreateDirectory(dataDir);
        string source = Path.Combine(AppContext.BaseDirectory, "Catalogs");
        DateTime now = DateTime.UtcNow;
        now = now.AddTicks(-(now.Ticks % TimeSpan.TicksPerSecond));
        foreach (string name in Names)
        {
            string path = FileOf(name);
            foreach (string suffix in new[] { "", "-journal", "-wal", "-shm" })
                File.Delete(path + suffix);
            using var c = new SqliteConnection($"Data Source={path};Pooling=False");
            c.Open();
            c.CreateFunction("ago", (double minutes) => Dates.Format(now.AddMinutes(-minutes)), true);
            using var tx = c.BeginTransaction();
            using var cmd = c.CreateCommand();
            cmd.Transaction = tx;
            cmd.CommandText = File.ReadAllText(Path.Combine(source, name + ".sql"));
            cmd.ExecuteNonQuery();
            tx.Commit();
        }
    }

    /// <summary>A new SQLite connection for one session: an empty main database, every catalog attached under its
    /// lower-case name, temp tables in memory, and the T-SQL functions the translation calls.</summary>
    public static SqliteConnection Open()
    {
        var c = new SqliteConnection("Data Source=:memory:;Pooling=False");
        c.Open();
        using (var cmd = c.CreateCommand())
        {
            foreach (string name in Names)
            {
                cmd.CommandText = $"ATTACH DATABASE @file AS \"{Schema(name)}\"";
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@file", FileOf(name));
                cmd.ExecuteNonQuery();
            }
            cmd.Parameters.Clear();
            cmd.CommandText = "PRAGMA temp_store = MEMORY";
            cmd.ExecuteNonQuery();
        }
        c.CreateFunction<object, object>("tsql_datetime", v => Guard(() => Dates.ToDateTime(v)), true);
        c.CreateFunction<object, object>("tsql_datetimeoffset", v => Guard(() => Dates.ToDateTimeOffset(v)), true);
        c.CreateFunction<object, object, object>("tsql_switchoffset", (v, o) => Guard(() => Dates.SwitchOffset(v, o)), true);
        c.CreateFunction<object, object, object>("tsql_datepart", (u, v) => Guard(() => Dates.DatePart(u, v)), true);
        c.CreateFunction<object, object, object>("tsql_datename", (u, v) => Guard(() => Dates.DateName(u, v)), true);
        c.CreateFunction<object, object, object, object>("tsql_datediff", (u, a, b) => Guard(() => Dates.DateDiff(u, a, b)), true);
        c.CreateFunction("tsql_sysdatetimeoffset", () => Dates.SysDateTimeOffset());
        c.CreateFunction("tsql_getdate", () => Dates.GetDate());
        return c;
    }

    /// <summary>SQLite passes only a message out of a user function, so the error number travels inside it.</summary>
    static object Guard(Func<object> f)
    {
        try { return f(); }
        catch (SqlError e) { throw new InvalidOperationException($"SQLERR:{e.Number}:{e.Message}"); }
    }

    /// <summary>The columns and declared (SQL Server) types of a table; empty if there is no such table.</summary>
    public static List<Column> TableColumns(SqliteConnection c, string schema, string table)
    {
        bool temp = schema == "temp";
        string key = schema + "." + table;
        if (!temp && ColumnCache.TryGetValue(key, out var cached)) return cached;
        var list = new List<Column>();
        using (var cmd = c.CreateCommand())
        {
            cmd.CommandText = $"PRAGMA \"{schema}\".table_info(\"{table.Replace("\"", "\"\"")}\")";
            using var r = cmd.ExecuteReader();
            while (r.Read()) list.Add(new Column(r.GetString(1), SqlType.Parse(r.IsDBNull(2) ? "" : r.GetString(2))));
        }
        if (!temp && list.Count > 0) ColumnCache[key] = list;
        return list;
    }
}
