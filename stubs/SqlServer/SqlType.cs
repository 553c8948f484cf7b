// Stand-in for SQL Server: the T-SQL data types of columns, parameters and results, and value conversion to them.
using System.Globalization;

namespace SqlServerStandIn;

public enum SqlKind { Unknown, Bit, TinyInt, Int, BigInt, Decimal, Float, DateTime, DateTimeOffset, Guid, VarChar, NVarChar }

/// <summary>A T-SQL type: kind plus length (-1 = max) or precision/scale.</summary>
public sealed class SqlType
{
    public SqlKind Kind { get; }
    public int Length { get; }
    public byte Precision { get; }
    public byte Scale { get; }

    public SqlType(SqlKind kind, int length = 0, byte precision = 0, byte scale = 0)
    {
        Kind = kind; Length = length; Precision = precision; Scale = scale;
    }

    public static readonly SqlType Unknown = new(SqlKind.Unknown);
    public static readonly SqlType Bit = new(SqlKind.Bit);
    public static readonly SqlType TinyInt = new(SqlKind.TinyInt);
    public static readonly SqlType Int = new(SqlKind.Int);
    public static readonly SqlType BigInt = new(SqlKind.BigInt);
    public static readonly SqlType Float = new(SqlKind.Float);
    public static readonly SqlType DateTime = new(SqlKind.DateTime);
    public static readonly SqlType DateTimeOffset = new(SqlKind.DateTimeOffset);
    public static readonly SqlType Guid = new(SqlKind.Guid);
    public static SqlType NVarChar(int length) => new(SqlKind.NVarChar, length);
    public static SqlType VarChar(int length) => new(SqlKind.VarChar, length);
    public static SqlType Decimal(int precision, int scale) => new(SqlKind.Decimal, 0, (byte)precision, (byte)scale);

    public bool IsString => Kind is SqlKind.VarChar or SqlKind.NVarChar;
    public bool IsInteger => Kind is SqlKind.Bit or SqlKind.TinyInt or SqlKind.Int or SqlKind.BigInt;
    public bool IsTextLike => IsString || Kind == SqlKind.Guid;

    /// <summary>The declaration used for columns of temp tables (SQLite keeps it as the declared type).</summary>
    public string Declaration => Kind switch
    {
        SqlKind.Decimal => $"decimal({Precision},{Scale})",
        SqlKind.VarChar or SqlKind.NVarChar => $"{Kind.ToString().ToLowerInvariant()}({(Length < 0 ? "max" : Length.ToString())}) COLLATE NOCASE",
        SqlKind.Guid => "uniqueidentifier COLLATE NOCASE",
        SqlKind.Unknown => "nvarchar(max) COLLATE NOCASE",
        _ => Kind.ToString().ToLowerInvariant(),
    };

    /// <summary>Parses a declared type name as written in the catalog schemas ("nvarchar(256)", "datetime", ...).</summary>
    public static SqlType Parse(string declared)
    {
        if (string.IsNullOrWhiteSpace(declared)) return Unknown;
        string text = declared.Trim().ToLowerInvariant();
        int paren = text.IndexOf('(');
        string name = (paren < 0 ? text : text[..paren]).Trim();
        string[] args = paren < 0 ? Array.Empty<string>() : text[(paren + 1)..].TrimEnd(')', ' ').Split(',');
        int Arg(int i, int fallback) => i < args.Length && int.TryParse(args[i].Trim(), out int v) ? v : (i < args.Length && args[i].Trim() == "max" ? -1 : fallback);
        // The names smallint, datetime2, smalldatetime, date and real have no kinds of their own
        // in this stub, so they parse as int, datetime or float; SQL Server keeps each as a
        // distinct type.
        return name switch
        {
            "bit" => Bit,
            "tinyint" => TinyInt,
            "smallint" or "int" or "integer" => Int,
            "bigint" => BigInt,
            "decimal" or "numeric" => Decimal(Arg(0, 18), Arg(1, 0)),
            "float" or "real" => Float,
            "datetime" or "datetime2" or "smalldatetime" or "date" => DateTime,
            "datetimeoffset" => DateTimeOffset,
            "uniqueidentifier" => Guid,
            "varchar" or "char" => VarChar(Arg(0, 1)),
            "text" => VarChar(-1),
            "nvarchar" or "nchar" or "sysname" => NVarChar(Arg(0, 1)),
            "ntext" or "xml" => NVarChar(-1),
            _ => Unknown,
        };
    }

    static int Rank(SqlKind k) => k switch
    {
        SqlKind.DateTimeOffset => 11, SqlKind.DateTime => 10, SqlKind.Float => 9, SqlKind.Decimal => 8,
        SqlKind.BigInt => 7, SqlKind.Int => 6, SqlKind.TinyInt => 5, SqlKind.Bit => 4, SqlKind.Guid => 3,
        SqlKind.NVarChar => 2, SqlKind.VarChar => 1, _ => 0,
    };

    /// <summary>The type of an expression combining a and b, by T-SQL data type precedence.</summary>
    public static SqlType Higher(SqlType a, SqlType b)
    {
        // With two decimals, this stub takes the larger precision and the larger scale, while SQL
        // Server derives them from the operator, so decimal(5,2) + decimal(5,2) gives decimal(6,2)
        // there and decimal(5,2) here.
        if (a.Kind == b.Kind && a.Kind == SqlKind.Decimal) return Decimal(Math.Max(a.Precision, b.Precision), Math.Max(a.Scale, b.Scale));
        if (a.Kind == b.Kind && a.IsString) return new SqlType(a.Kind, a.Length < 0 || b.Length < 0 ? -1 : Math.Max(a.Length, b.Length));
        return Rank(a.Kind) >= Rank(b.Kind) ? a : b;
    }

    /// <summary>The type of a value whose type the translation could not tell (taken from the value itself).</summary>
    public static SqlType OfValue(object value) => value switch
    {
        long l => l is >= int.MinValue and <= int.MaxValue ? Int : BigInt,
        int => Int,
        double => Float,
        string => NVarChar(4000),
        _ => Int,
    };

    /// <summary>Converts a value read from SQLite (or computed by a procedure) to the CLR value of this type.</summary>
    public object Convert(object value)
    {
        if (value == null || value is DBNull) return null;
        var inv = CultureInfo.InvariantCulture;
        switch (Kind)
        {
            case SqlKind.Bit:
                // In this stub any string other than "1" or "true" (any case) gives false, whereas
                // SQL Server raises a conversion error for text such as "abc".
                return value is string sb ? sb == "1" || sb.Equals("true", StringComparison.OrdinalIgnoreCase) : System.Convert.ToInt64(value, inv) != 0;
            case SqlKind.TinyInt:
                return System.Convert.ToByte(value is double db ? Math.Truncate(db) : value, inv);
            case SqlKind.Int:
                // A decimal input goes through Convert.ToInt32, which rounds (1.7 gives 2), while
                // SQL Server truncates a decimal to int (1.7 gives 1).
                return System.Convert.ToInt32(value is double di ? Math.Truncate(di) : value, inv);
            case SqlKind.BigInt:
                return System.Convert.ToInt64(value is double dl ? Math.Truncate(dl) : value, inv);
            case SqlKind.Decimal:
                return Math.Round(System.Convert.ToDecimal(value, inv), Scale, MidpointRounding.AwayFromZero);
            case SqlKind.Float:
                return System.Convert.ToDouble(value, inv);
            case SqlKind.DateTime:
                return value is System.DateTime dt ? dt : Dates.Parse(System.Convert.ToString(value, inv)).DateTime;
            case SqlKind.DateTimeOffset:
                return value is System.DateTimeOffset dto ? dto : Dates.Parse(System.Convert.ToString(value, inv));
            case SqlKind.Guid:
                return value switch { System.Guid g => g, byte[] b => new System.Guid(b), _ => System.Guid.Parse(System.Convert.ToString(value, inv)) };
            default:
                return value switch
                {
                    string s => s,
                    double d => d.ToString("R", inv),
                    System.DateTime d => Dates.Format(d),
                    System.DateTimeOffset d => Dates.Format(d),
                    System.Guid g => g.ToString("D").ToUpperInvariant(),
                    bool b => b ? "1" : "0",
                    _ => System.Convert.ToString(value, inv),
                };
        }
    }

    /// <summary>The value as SQLite stores and compares it (datetimes as ISO text, GUIDs as upper-case text).</summary>
    public static object ToSqlite(object value) => value switch
    {
        null => DBNull.Value,
        System.DateTime d => Dates.Format(d),
        System.DateTimeOffset d => Dates.Format(d),
        System.Guid g => g.ToString("D").ToUpperInvariant(),
        bool b => b ? 1L : 0L,
        decimal m => (double)m,
        _ => value,
    };

    public override string ToString() => Declaration;
}

/// <summary>A result or source column: name and T-SQL type.</summary>
public sealed record Column(string Name, SqlType Type);
