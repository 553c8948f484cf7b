// Stand-in for SQL Server: TDS 7.4 packets, tokens and the encoding of typed values (MS-TDS).
using System.Buffers.Binary;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn;

public static class Tds
{
    // Packet types
    public const byte SqlBatch = 0x01, Rpc = 0x03, TabularResult = 0x04, Attention = 0x06, Login7 = 0x10, PreLogin = 0x12;
    // Packet status bits
    public const byte EndOfMessage = 0x01, ResetConnection = 0x08, ResetConnectionSkipTran = 0x10;
    // Tokens
    public const byte ColMetadata = 0x81, Row = 0xD1, Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF, Error = 0xAA,
        Info = 0xAB, LoginAck = 0xAD, EnvChange = 0xE3, ReturnStatus = 0x79;
    // DONE status bits
    public const ushort DoneFinal = 0x00, DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
    // Data types
    public const byte IntN = 0x26, BitN = 0x68, FltN = 0x6D, DecimalN = 0x6A, NumericN = 0x6C, DateTimeN = 0x6F, GuidType = 0x24,
        NVarChar = 0xE7, NChar = 0xEF, BigVarChar = 0xA7, BigChar = 0xAF, NText = 0x63, Text = 0x23, BigVarBinary = 0xA5,
        BigBinary = 0xAD, Image = 0x22, DateN = 0x28, TimeN = 0x29, DateTime2N = 0x2A, DateTimeOffsetN = 0x2B, MoneyN = 0x6E,
        Int1 = 0x30, Bit = 0x32, Int2 = 0x34, Int4 = 0x38, DateTime4 = 0x3A, Flt4 = 0x3B, DateTime = 0x3D, Flt8 = 0x3E, Int8 = 0x7F;

    /// <summary>SQL_Latin1_General_CP1_CI_AS: LCID 0x0409, case-insensitive, sort id 52.</summary>
    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
}

/// <summary>A growing buffer of little-endian TDS data, sent as packets of the negotiated size.</summary>
public sealed class TdsWriter
{
    readonly MemoryStream buffer = new();

    public int Length => (int)buffer.Length;
    public void Byte(byte v) => buffer.WriteByte(v);
    public void Bytes(ReadOnlySpan<byte> v) => buffer.Write(v);
    public void UShort(int v) { Span<byte> b = stackalloc byte[2]; BinaryPrimitives.WriteUInt16LittleEndian(b, (ushort)v); buffer.Write(b); }
    public void Int(int v) { Span<byte> b = stackalloc byte[4]; BinaryPrimitives.WriteInt32LittleEndian(b, v); buffer.Write(b); }
    public void UInt(uint v) { Span<byte> b = stackalloc byte[4]; BinaryPrimitives.WriteUInt32LittleEndian(b, v); buffer.Write(b); }
    public void Long(long v) { Span<byte> b = stackalloc byte[8]; BinaryPrimitives.WriteInt64LittleEndian(b, v); buffer.Write(b); }
    public void Unicode(string s) => Bytes(Encoding.Unicode.GetBytes(s ?? ""));
    public void BVarChar(string s) { Byte((byte)(s ?? "").Length); Unicode(s); }
    public void USVarChar(string s) { UShort((s ?? "").Length); Unicode(s); }

    /// <summary>Sends the buffer as one message of the given type, split into packets of at most packetSize bytes.</summary>
    public void Send(Stream net, byte type, int packetSize, ushort spid)
    {
        byte[] data = buffer.ToArray();
        int chunk = packetSize - 8, offset = 0;
        byte packetId = 1;
        do
        {
            int n = Math.Min(chunk, data.Length - offset);
            bool last = offset + n >= data.Length;
            var header = new byte[8];
            header[0] = type;
            header[1] = last ? Tds.EndOfMessage : (byte)0;
            BinaryPrimitives.WriteUInt16BigEndian(header.AsSpan(2), (ushort)(n + 8));
            BinaryPrimitives.WriteUInt16BigEndian(header.AsSpan(4), spid);
            header[6] = packetId++;
            net.Write(header);
            net.Write(data, offset, n);
            offset += n;
        } while (offset < data.Length);
        net.Flush();
        buffer.SetLength(0);
    }

    // ---- tokens ----

    public void DoneToken(byte token, ushort status, ushort curCmd, long count)
    {
        Byte(token); UShort(status); UShort(curCmd); Long(count);
    }

    public void ErrorToken(int number, byte severity, string message, string server, byte token = Tds.Error)
    {
        var body = new TdsWriter();
        // In this stub the state and the line number are always 1 and the procedure name is always
        // empty, whereas SQL Server sends the actual state, procedure and line of the failing
        // statement.
        body.Int(number); body.Byte(1); body.Byte(severity); body.USVarChar(message); body.BVarChar(server); body.BVarChar(""); body.Int(1);
        Byte(token); UShort(body.Length); Bytes(body.buffer.ToArray());
    }

    public void EnvChange(byte type, string newValue, string oldValue)
    {
        var body = new TdsWriter();
        body.Byte(type); body.BVarChar(newValue); body.BVarChar(oldValue);
        Byte(Tds.EnvChange); UShort(body.Length); Bytes(body.buffer.ToArray());
    }

    public void EnvChangeBytes(byte type, byte[] newValue)
    {
        Byte(Tds.EnvChange); UShort(3 + newValue.Length); Byte(type); Byte((byte)newValue.Length); Bytes(newValue); Byte(0);
    }

    public void LoginAckToken(string programName)
    {
        Byte(Tds.LoginAck); UShort(1 + 4 + 1 + programName.Length * 2 + 4);
        Byte(1);                                   // interface: SQL_TSQL
        Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 }); // TDS 7.4
        BVarChar(programName);
        Bytes(new byte[] { 16, 0, 0x03, 0xE8 });    // 16.0.1000
    }

    public void ColMetadataToken(IReadOnlyList<Column> columns)
    {
        Byte(Tds.ColMetadata); UShort(columns.Count);
        foreach (var c in columns)
        {
            UInt(0);          // user type
            UShort(0x0001);   // flags: nullable
            TypeInfo(c.Type);
            BVarChar(c.Name);
        }
    }

    public void RowToken(IReadOnlyList<Column> columns, object[] values)
    {
        Byte(Tds.Row);
        for (int i = 0; i < columns.Count; i++) Value(columns[i].Type, values[i]);
    }

    // ---- types and values (every column is sent nullable) ----

    static bool IsMax(SqlType t) => t.IsString && (t.Length < 0 || t.Length > 4000);

    void TypeInfo(SqlType t)
    {
        switch (t.Kind)
        {
            case SqlKind.Bit: Byte(Tds.BitN); Byte(1); break;
            case SqlKind.TinyInt: Byte(Tds.IntN); Byte(1); break;
            case SqlKind.Int: Byte(Tds.IntN); Byte(4); break;
            case SqlKind.BigInt: Byte(Tds.IntN); Byte(8); break;
            case SqlKind.Float: Byte(Tds.FltN); Byte(8); break;
            // In this stub every decimal column is declared 17 bytes long whatever its precision,
            // whereas SQL Server sizes it by precision (5 bytes up to 9 digits, 9 up to 19, 13 up
            // to 28, 17 up to 38); Decimal below always writes one sign byte and 16 magnitude
            // bytes to match.
            case SqlKind.Decimal: Byte(Tds.DecimalN); Byte(17); Byte(t.Precision); Byte(t.Scale); break;
            case SqlKind.DateTime: Byte(Tds.DateTimeN); Byte(8); break;
            case SqlKind.Guid: Byte(Tds.GuidType); Byte(16); break;
            default: // strings (and datetimeoffset, sent as its text)
                // varchar columns are also sent here as nvarchar with a Unicode byte length,
                // whereas SQL Server describes a varchar column with its single-byte type
                // (BigVarChar).
                Byte(Tds.NVarChar); UShort(IsMax(t) ? 0xFFFF : Math.Max(1, t.Length) * 2); Bytes(Tds.Collation); break;
        }
    }

    void Value(SqlType t, object v)
    {
        switch (t.Kind)
        {
            case SqlKind.Bit: if (v == null) Byte(0); else { Byte(1); Byte((bool)v ? (byte)1 : (byte)0); } break;
            case SqlKind.TinyInt: if (v == null) Byte(0); else { Byte(1); Byte((byte)v); } break;
            case SqlKind.Int: if (v == null) Byte(0); else { Byte(4); Int((int)v); } break;
            case SqlKind.BigInt: if (v == null) Byte(0); else { Byte(8); Long((long)v); } break;
            case SqlKind.Float: if (v == null) Byte(0); else { Byte(8); Long(BitConverter.DoubleToInt64Bits((double)v)); } break;
            case SqlKind.Guid: if (v == null) Byte(0); else { Byte(16); Bytes(((Guid)v).ToByteArray()); } break;
            case SqlKind.DateTime:
                if (v == null) { Byte(0); break; }
                var d = (DateTime)v;
                int days = (int)(d.Date - new DateTime(1900, 1, 1)).TotalDays;
                uint ticks = (uint)Math.Round(d.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
                if (ticks >= 300u * 86400) { days++; ticks = 0; }
                Byte(8); Int(days); UInt(ticks);
                break;
            case SqlKind.Decimal:
                if (v == null) { Byte(0); break; }
                Byte(17);
                Decimal((decimal)v, t.Scale);
                break;
            default:
                string s = v switch { null => null, string text => text, DateTimeOffset dto => Dates.Format(dto), _ => v.ToString() };
                if (IsMax(t))
                {
                    if (s == null) { Long(-1); break; }   // PLP NULL
                    byte[] bytes = Encoding.Unicode.GetBytes(s);
                    Long(bytes.Length);
                    if (bytes.Length > 0) { Int(bytes.Length); Bytes(bytes); }
                    Int(0);
                }
                else if (s == null) UShort(0xFFFF);
                else
                {
                    if (s.Length > 4000) s = s[..4000];
                    UShort(s.Length * 2); Unicode(s);
                }
                break;
        }
    }

    void Decimal(decimal value, int scale)
    {
        value = Math.Round(value, scale, MidpointRounding.AwayFromZero);
        int[] bits = decimal.GetBits(value);
        int currentScale = (bits[3] >> 16) & 0xFF;
        var magnitude = new BigInteger((uint)bits[0]) | (new BigInteger((uint)bits[1]) << 32) | (new BigInteger((uint)bits[2]) << 64);
        magnitude *= BigInteger.Pow(10, scale - currentScale);
        Byte(value < 0 ? (byte)0 : (byte)1);
        var mag = new byte[16];
        magnitude.TryWriteBytes(mag, out _, isUnsigned: true, isBigEndian: false);
        Bytes(mag);
    }
}

/// <summary>Reads the little-endian fields of a received message.</summary>
public sealed class TdsReader
{
    readonly byte[] data;
    public int Position;

    public TdsReader(byte[] data, int position = 0) { this.data = data; Position = position; }

    public bool AtEnd => Position >= data.Length;
    public byte Peek() => data[Position];
    public byte Byte() => data[Position++];
    public ushort UShort() { var v = BinaryPrimitives.ReadUInt16LittleEndian(data.AsSpan(Position)); Position += 2; return v; }
    public int Int() { var v = BinaryPrimitives.ReadInt32LittleEndian(data.AsSpan(Position)); Position += 4; return v; }
    public uint UInt() { var v = BinaryPrimitives.ReadUInt32LittleEndian(data.AsSpan(Position)); Position += 4; return v; }
    public long Long() { var v = BinaryPrimitives.ReadInt64LittleEndian(data.AsSpan(Position)); Position += 8; return v; }
    public byte[] Bytes(int n) { var v = data.AsSpan(Position, n).ToArray(); Position += n; return v; }
    public string Unicode(int chars) { var v = Encoding.Unicode.GetString(data, Position, chars * 2); Position += chars * 2; return v; }
    public string BVarChar() => Unicode(Byte());

    /// <summary>Reads an RPC parameter's TYPE_INFO and value; gives the value as a CLR object and its T-SQL type.</summary>
    public (object Value, SqlType Type) TypedValue()
    {
        byte type = Byte();
        switch (type)
        {
            case Tds.IntN:
            {
                int size = Byte(), n = Byte();
                var t = size switch { 1 => SqlType.TinyInt, 2 => SqlType.Int, 4 => SqlType.Int, _ => SqlType.BigInt };
                return (n switch { 0 => null, 1 => (object)Byte(), 2 => (int)(short)UShort(), 4 => Int(), _ => Long() }, t);
            }
            case Tds.Int1: return (Byte(), SqlType.TinyInt);
            case Tds.Int2: return ((int)(short)UShort(), SqlType.Int);
            case Tds.Int4: return (Int(), SqlType.Int);
            case Tds.Int8: return (Long(), SqlType.BigInt);
            case Tds.Bit: return (Byte() != 0, SqlType.Bit);
            case Tds.Flt8: return (BitConverter.Int64BitsToDouble(Long()), SqlType.Float);
            case Tds.Flt4: return ((double)BitConverter.Int32BitsToSingle(Int()), SqlType.Float);
            case Tds.DateTime: return (ReadDateTime(8), SqlType.DateTime);
            case Tds.DateTime4: return (ReadDateTime(4), SqlType.DateTime);
            case Tds.BitN: { Byte(); int n = Byte(); return (n == 0 ? null : Byte() != 0, SqlType.Bit); }
            case Tds.FltN:
            {
                Byte(); int n = Byte();
                return (n switch { 0 => null, 4 => (double)BitConverter.Int32BitsToSingle(Int()), _ => (object)BitConverter.Int64BitsToDouble(Long()) }, SqlType.Float);
            }
            case Tds.DateTimeN: { Byte(); int n = Byte(); return (n == 0 ? null : ReadDateTime(n), SqlType.DateTime); }
            case Tds.GuidType: { Byte(); int n = Byte(); return (n == 0 ? null : new Guid(Bytes(16)), SqlType.Guid); }
            case Tds.DecimalN:
            case Tds.NumericN:
            {
                Byte(); byte precision = Byte(), scale = Byte(); int n = Byte();
                var t = SqlType.Decimal(precision, scale);
                if (n == 0) return (null, t);
                bool positive = Byte() == 1;
                var magnitude = new BigInteger(Bytes(n - 1), isUnsigned: true, isBigEndian: false);
                decimal value = (decimal)magnitude / (decimal)Math.Pow(10, scale);
                return (positive ? value : -value, t);
            }
            // In this stub date and datetime2 parameters are typed as datetime, and the datetime2
            // scale only sizes the time field, unlike SQL Server, which keeps them as distinct
            // types.
            case Tds.DateN: { int n = Byte(); return (n == 0 ? null : ReadDate(), SqlType.DateTime); }
            case Tds.DateTime2N:
            {
                byte scale = Byte(); int n = Byte();
                if (n == 0) return (null, SqlType.DateTime);
                var time = ReadTime(n - 3, scale);
                return (ReadDate().Add(time), SqlType.DateTime);
            }
            case Tds.DateTimeOffsetN:
            {
                byte scale = Byte(); int n = Byte();
                if (n == 0) return (null, SqlType.DateTimeOffset);
                var time = ReadTime(n - 5, scale);
                var utc = ReadDate().Add(time);
                var offset = TimeSpan.FromMinutes((short)UShort());
                return (new DateTimeOffset(utc.Add(offset), offset), SqlType.DateTimeOffset);
            }
            case Tds.NVarChar:
            case Tds.NChar:
            case Tds.BigVarChar:
            case Tds.BigChar:
            {
                int max = UShort(); Bytes(5);
                bool unicode = type is Tds.NVarChar or Tds.NChar;
                var t = unicode ? SqlType.NVarChar(max == 0xFFFF ? -1 : max / 2) : SqlType.VarChar(max == 0xFFFF ? -1 : max);
                byte[] raw = max == 0xFFFF ? ReadPlp() : ReadShortLen();
                // Single-byte varchar bytes are decoded as Latin-1 whatever collation was sent
                // (text at 452 likewise), whereas SQL Server uses the collation's code page, so
                // bytes 0x80 to 0x9F read differently than under code page 1252.
                return (raw == null ? null : (unicode ? Encoding.Unicode : Encoding.Latin1).GetString(raw), t);
            }
            case Tds.NText:
            case Tds.Text:
            {
                Int(); Bytes(5);
                int n = Int();
                var t = type == Tds.NText ? SqlType.NVarChar(-1) : SqlType.VarChar(-1);
                if (n < 0) return (null, t);
                return ((type == Tds.NText ? Encoding.Unicode : Encoding.Latin1).GetString(Bytes(n)), t);
            }
            default:
                // Types that have constants above but no case here, such as money, binary,
                // varbinary and time, are rejected with this error, whereas SQL Server accepts
                // them as RPC parameters.
                throw new SqlError(8016, $"The incoming tabular data stream (TDS) remote procedure call (RPC) protocol stream is incorrect. Data type 0x{type:X2} is not supported by this server.");
        }
    }

    byte[] ReadShortLen() { int n = UShort(); return n == 0xFFFF ? null : Bytes(n); }

    byte[] ReadPlp()
    {
        long total = Long();
        if (total == -1) return null;
        var ms = new MemoryStream();
        for (int n = Int(); n > 0; n = Int()) ms.Write(Bytes(n));
        return ms.ToArray();
    }

    DateTime ReadDateTime(int n)
    {
        var baseDate = new DateTime(1900, 1, 1);
        if (n == 4) { int days = UShort(), minutes = UShort(); return baseDate.AddDays(days).AddMinutes(minutes); }
        int d = Int(); uint ticks = UInt();
        return baseDate.AddDays(d).AddTicks((long)Math.Round(ticks * (double)TimeSpan.TicksPerSecond / 300));
    }

    DateTime ReadDate() { int days = Byte() | (Byte() << 8) | (Byte() << 16); return DateTime.MinValue.AddDays(days); }

    TimeSpan ReadTime(int n, int scale)
    {
        long v = 0;
        for (int i = 0; i < n; i++) v |= (long)Byte() << (8 * i);
        return TimeSpan.FromTicks(v * (long)Math.Pow(10, 7 - scale));
    }
}
