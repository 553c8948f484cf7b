// Stand-in for SQL Server: datetime text form, string-to-datetime conversion and the T-SQL date functions.
using System.Globalization;

namespace SqlServerStandIn;

/// <summary>An error SQL Server would raise, with its message number and severity class.</summary>
public sealed class SqlError : Exception
{
    public int Number { get; }
    public byte Class { get; }
    public SqlError(int number, string message, byte severity = 16) : base(message) { Number = number; Class = severity; }
}

public static class Dates
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    static readonly DateTime Base1900 = new(1900, 1, 1);

    // Forms SQL Server accepts with its default (us_english, mdy) settings, plus ISO.
    static readonly string[] Formats =
    {
        "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-dd",
        "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm:ss", "yyyyMMdd", "yyyyMMdd HH:mm:ss", "yyyyMMdd HH:mm:ss.FFF",
        "M/d/yyyy h:mm:ss tt", "M/d/yyyy h:mm tt", "M/d/yyyy H:mm:ss", "M/d/yyyy H:mm:ss.FFF", "M/d/yyyy H:mm", "M/d/yyyy",
        "MMM d yyyy h:mmtt", "MMM d yyyy h:mm:sstt", "MMM d yyyy",
    };

    /// <summary>The text form datetimes are stored and compared in.</summary>
    public static string Format(DateTime d) => d.ToString("yyyy-MM-dd HH:mm:ss.fff", Inv);
    /// <summary>
    /// SQL Server's datetimeoffset keeps seven fractional digits by default, but this stub cuts
    /// values to milliseconds.
    /// </summary>
    public static string Format(DateTimeOffset d) => d.ToString("yyyy-MM-dd HH:mm:ss.fff zzz", Inv);

    /// <summary>Converts text to a date and time as CONVERT(datetime/datetimeoffset, text) does ('' gives 1900-01-01).
    /// A trailing offset (+hh:mm, -hh:mm or Z) is kept; without one the offset is +00:00.</summary>
    public static DateTimeOffset Parse(string text)
    {
        string s = (text ?? "").Trim();
        if (s.Length == 0) return new DateTimeOffset(Base1900, TimeSpan.Zero);
        TimeSpan offset = TimeSpan.Zero;
        if (s.EndsWith("Z", StringComparison.OrdinalIgnoreCase) && s.Length > 10) s = s[..^1];
        else if (s.Length > 16 && (s[^6] == '+' || s[^6] == '-') && s[^3] == ':'
                 && TimeSpan.TryParseExact(s[^5..], @"hh\:mm", Inv, out var off))
        {
            offset = s[^6] == '-' ? -off : off;
            s = s[..^6].TrimEnd();
        }
        s = string.Join(' ', s.Split(' ', StringSplitOptions.RemoveEmptyEntries));
        // Only these listed forms are read. SQL Server also reads other forms, such as '15 April
        // 2020', which raise error 241 here.
        if (!DateTime.TryParseExact(s, Formats, Inv, DateTimeStyles.AllowWhiteSpaces, out var dt))
            throw new SqlError(241, "Conversion failed when converting date and/or time from character string.");
        return new DateTimeOffset(DateTime.SpecifyKind(dt, DateTimeKind.Unspecified), offset);
    }

    static string Text(object v) => v == null || v is DBNull ? null : Convert.ToString(v, Inv);

    /// <summary>Canonical name of a T-SQL datepart, or null if it is not one.</summary>
    public static string Unit(string name) => name?.ToLowerInvariant() switch
    {
        "year" or "yy" or "yyyy" => "year",
        "quarter" or "qq" or "q" => "quarter",
        "month" or "mm" or "m" => "month",
        "dayofyear" or "dy" or "y" => "dayofyear",
        "day" or "dd" or "d" => "day",
        "week" or "wk" or "ww" => "week",
        "weekday" or "dw" or "w" => "weekday",
        "hour" or "hh" => "hour",
        "minute" or "mi" or "n" => "minute",
        "second" or "ss" or "s" => "second",
        "millisecond" or "ms" => "millisecond",
        "tzoffset" or "tz" => "tzoffset",
        _ => null,
    };

    // ---- SQLite user functions (registered by Catalogs.Open); NULL in gives NULL out. ----

    public static object ToDateTime(object v) => Text(v) is string s ? Format(Parse(s).DateTime) : null;

    public static object ToDateTimeOffset(object v) => Text(v) is string s ? Format(Parse(s)) : null;

    public static object SwitchOffset(object v, object offset)
    {
        if (Text(v) is not string s || Text(offset) is not string o) return null;
        var off = Parse("2000-01-01 00:00:00 " + o.Trim()).Offset;
        return Format(Parse(s).ToOffset(off));
    }

    public static object SysDateTimeOffset() => Format(DateTimeOffset.Now);

    public static object GetDate() => Format(DateTime.Now);

    public static object DatePart(object unit, object v)
    {
        if (Text(v) is not string s) return null;
        var d = Parse(s);
        var t = d.DateTime;
        // SQL Server also accepts the units iso_week, microsecond and nanosecond. Here they are
        // not known and raise error 155.
        return (long)(Unit(Text(unit)) switch
        {
            "year" => t.Year,
            "quarter" => (t.Month - 1) / 3 + 1,
            "month" => t.Month,
            "dayofyear" => t.DayOfYear,
            "day" => t.Day,
            "week" => (t.DayOfYear + (int)new DateTime(t.Year, 1, 1).DayOfWeek - 1) / 7 + 1,
            "weekday" => (int)t.DayOfWeek + 1,
            "hour" => t.Hour,
            "minute" => t.Minute,
            "second" => t.Second,
            "millisecond" => t.Millisecond,
            "tzoffset" => (int)d.Offset.TotalMinutes,
            _ => throw new SqlError(155, $"'{Text(unit)}' is not a recognized datepart option."),
        });
    }

    public static object DateName(object unit, object v)
    {
        if (Text(v) is not string s) return null;
        var d = Parse(s);
        return Unit(Text(unit)) switch
        {
            "tzoffset" => (d.Offset < TimeSpan.Zero ? "-" : "+") + d.Offset.ToString(@"hh\:mm", Inv),
            "month" => d.DateTime.ToString("MMMM", Inv),
            "weekday" => d.DateTime.ToString("dddd", Inv),
            _ => Convert.ToString(DatePart(unit, v), Inv),
        };
    }

    /// <summary>DATEDIFF: the number of unit boundaries crossed from a to b.</summary>
    public static object DateDiff(object unit, object a, object b)
    {
        if (Text(a) is not string sa || Text(b) is not string sb) return null;
        DateTimeOffset pa = Parse(sa), pb = Parse(sb);
        // With offsets on both sides SQL Server compares the UTC instants; plain datetimes carry +00:00 here.
        DateTime x = pa.UtcDateTime, y = pb.UtcDateTime;
        long Ticks(long per) => (long)Math.Floor((double)y.Ticks / per) - (long)Math.Floor((double)x.Ticks / per);
        // SQL Server's DATEDIFF returns int and raises an overflow error when the count leaves
        // that range, for example milliseconds across about 25 days. This stub returns a long and
        // never raises that error.
        return Unit(Text(unit)) switch
        {
            "year" => (long)(y.Year - x.Year),
            "quarter" => (long)((y.Year * 4 + (y.Month - 1) / 3) - (x.Year * 4 + (x.Month - 1) / 3)),
            "month" => (long)((y.Year * 12 + y.Month) - (x.Year * 12 + x.Month)),
            "dayofyear" or "day" or "weekday" => (long)(y.Date - x.Date).TotalDays,
            "week" => (long)((y.Date.AddDays(-(int)y.DayOfWeek) - x.Date.AddDays(-(int)x.DayOfWeek)).TotalDays / 7),
            "hour" => Ticks(TimeSpan.TicksPerHour),
            "minute" => Ticks(TimeSpan.TicksPerMinute),
            "second" => Ticks(TimeSpan.TicksPerSecond),
            "millisecond" => Ticks(TimeSpan.TicksPerMillisecond),
            _ => throw new SqlError(155, $"'{Text(unit)}' is not a recognized datepart option."),
        };
    }
}
