// Stand-in for SQL Server: base class, registry and argument binding of the catalogs' stored procedures.
// A procedure is one file in this folder: a sealed subclass of StoredProcedure that computes its result sets from the tables;
// it is found by reflection, so nothing else needs registering. For example:
//
//   public sealed class PoolList : StoredProcedure
//   {
//       public override string Name => "PoolList";
//       public override ProcedureParameter[] Parameters { get; } = { new("@Since", SqlType.DateTime, true, null) };
//       public override IEnumerable<ResultSet> Run(ProcedureContext context, object[] args)
//       {
//           var set = new ResultSet(new Column("PoolFQDN", SqlType.NVarChar(256)), new Column("Sessions", SqlType.Int));
//           foreach (var row in context.Query("SELECT p.PoolFQDN, count(s.SessionIdSeq) FROM lcscdr.Pools p LEFT JOIN lcscdr.SessionDetails s " +
//                                             "ON s.PoolId = p.PoolId AND s.SessionIdTime >= @p0 GROUP BY p.PoolFQDN", args[0]))
//               set.Add(row[0], row[1]);   // values are converted to the column types when sent (long -> int, text -> datetime)
//           yield return set;
//       }
//   }
using System.Reflection;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

/// <summary>One declared procedure parameter. Optional parameters take Default when the call leaves them out.</summary>
public sealed record ProcedureParameter(string Name, SqlType Type, bool Optional = false, object Default = null);

/// <summary>Rows a procedure returns, with the columns and T-SQL types its callers read.</summary>
public sealed class ResultSet
{
    public List<Column> Columns { get; } = new();
    public List<object[]> Rows { get; } = new();

    public ResultSet(params Column[] columns) => Columns.AddRange(columns);
    public void Add(params object[] values) => Rows.Add(values);
}

/// <summary>What a running procedure can use: the session's SQLite connection, on which every catalog is attached under its
/// lower-case name (lcscdr.SessionDetails, rgsconfig.Workflows, ...). Datetimes are stored as 'yyyy-MM-dd HH:mm:ss.fff' UTC text.</summary>
public sealed class ProcedureContext
{
    public SqliteConnection Connection { get; }
    public ProcedureContext(SqliteConnection connection) => Connection = connection;

    /// <summary>Runs SQLite SQL whose values are the parameters @p0, @p1, ... (DateTime and Guid are passed in stored form).</summary>
    public List<object[]> Query(string sql, params object[] args)
    {
        using var cmd = Connection.CreateCommand();
        cmd.CommandText = sql;
        for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@p" + i, SqlType.ToSqlite(args[i]));
        using var r = cmd.ExecuteReader();
        var rows = new List<object[]>();
        while (r.Read())
        {
            var row = new object[r.FieldCount];
            r.GetValues(row);
            for (int i = 0; i < row.Length; i++) if (row[i] is DBNull) row[i] = null;
            rows.Add(row);
        }
        return rows;
    }
}

public abstract class StoredProcedure
{
    /// <summary>The name callers use (matched ignoring case).</summary>
    public abstract string Name { get; }
    /// <summary>The catalog the procedure lives in; calls from a session in another catalog do not find it.</summary>
    public virtual string Catalog => "lcsCDR";
    public abstract ProcedureParameter[] Parameters { get; }

    /// <summary>Computes the result sets. args holds one value per declared parameter, converted to its type
    /// (int, long, byte, bool, decimal, double, DateTime, Guid or string), or null.</summary>
    public abstract IEnumerable<ResultSet> Run(ProcedureContext context, object[] args);

    static readonly Dictionary<string, StoredProcedure> Registry = typeof(StoredProcedure).Assembly.GetTypes()
        .Where(t => t.IsSubclassOf(typeof(StoredProcedure)) && !t.IsAbstract)
        .Select(t => (StoredProcedure)Activator.CreateInstance(t))
        .ToDictionary(p => p.Name, StringComparer.OrdinalIgnoreCase);

    /// <summary>The procedure of that name in the catalog, or error 2812 as SQL Server gives it.</summary>
    public static StoredProcedure Find(string name, string catalog)
    {
        if (Registry.TryGetValue(name, out var p) && p.Catalog.Equals(catalog, StringComparison.OrdinalIgnoreCase)) return p;
        throw new SqlError(2812, $"Could not find stored procedure '{name}'.");
    }

    /// <summary>Binds positional arguments: missing trailing ones take their defaults, each value is converted to the
    /// parameter's type as SQL Server converts it (text to datetime in us_english mdy or ISO form, '' to 1900-01-01).</summary>
    public object[] Bind(IReadOnlyList<object> values)
    {
        if (values.Count > Parameters.Length) throw new SqlError(8144, $"Procedure or function {Name} has too many arguments specified.");
        var args = new object[Parameters.Length];
        for (int i = 0; i < Parameters.Length; i++)
        {
            var p = Parameters[i];
            if (i >= values.Count)
            {
                if (!p.Optional) throw new SqlError(201, $"Procedure or function '{Name}' expects parameter '{p.Name}', which was not supplied.");
                args[i] = p.Default;
                continue;
            }
            args[i] = Convert(values[i], p.Type);
        }
        return args;
    }

    static object Convert(object value, SqlType type)
    {
        if (value == null) return null;
        try
        {
            if (type.Kind == SqlKind.DateTime && value is string s) return Dates.Parse(s).DateTime;
            if (type.IsInteger && value is string n) return type.Convert(long.Parse(n.Trim(), System.Globalization.CultureInfo.InvariantCulture));
            return type.Convert(value);
        }
        catch (SqlError) { throw; }
        catch (Exception)
        {
            string typeName = type.Declaration.Split(' ')[0];
            throw new SqlError(type.Kind == SqlKind.DateTime ? 241 : 245,
                type.Kind == SqlKind.DateTime ? "Conversion failed when converting date and/or time from character string."
                    : $"Conversion failed when converting the value '{value}' to data type {typeName}.");
        }
    }
}
