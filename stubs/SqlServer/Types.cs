// Stand-in for SQL Server (see README): TDS type descriptions, and the encoding of values in TDS
// (parameters read from clients, columns and output parameters written to them).
using System.Buffers.Binary;
using System.Globalization;
using System.Text;

namespace SqlServerStandIn;

public class TypeDesc
{
    public byte Type;
    public int MaxLen;
    public byte Precision;
    public byte Scale;
    public byte[] Collation = Tds.DefaultCollation;

    public bool Plp => MaxLen == 0xFFFF && Type is 0xA5 or 0xA7 or 0xE7 or 0xAD or 0xAF or 0xEF or 0xF1;

    public static TypeDesc Int(int size) => new() { Type = 0x26, MaxLen = size };
    public static TypeDesc Bit() => new() { Type = 0x68, MaxLen = 1 };
    public static TypeDesc Float(int size = 8) => new() { Type = 0x6D, MaxLen = size };
    public static TypeDesc Decimal(byte p, byte s) => new() { Type = 0x6A, MaxLen = p <= 9 ? 5 : p <= 19 ? 9 : p <= 28 ? 13 : 17, Precision = p, Scale = s };
    public static TypeDesc DateTime() => new() { Type = 0x6F, MaxLen = 8 };
    public static TypeDesc Guid() => new() { Type = 0x24, MaxLen = 16 };
    public static TypeDesc NVarChar(bool max) => new() { Type = 0xE7, MaxLen = max ? 0xFFFF : 8000 };
    public static TypeDesc VarBinary(bool max) => new() { Type = 0xA5, MaxLen = max ? 0xFFFF : 8000 };

    /// <summary>The type a column declared in SQL (or a SQLite storage class) is answered with.</summary>
    public static TypeDesc FromSqlName(string declared, IEnumerable<object> values)
    {
        string d = (declared ?? "").Trim().ToUpperInvariant();
        string baseName = d.Split('(')[0].Trim();
        int[] args = d.Contains('(') ? d[(d.IndexOf('(') + 1)..d.LastIndexOf(')')].Split(',').Select(a => int.TryParse(a.Trim(), out var v) ? v : -1).ToArray() : Array.Empty<int>();
        switch (baseName)
        {
            case "INT": case "INTEGER": case "":
                if (baseName == "" && values.FirstOrDefault(v => v != null) is { } first)
                    return FromValue(first, values);
                return values.Any(v => v is long l && (l > int.MaxValue || l < int.MinValue)) ? Int(8) : Int(4);
            case "BIGINT": return Int(8);
            case "SMALLINT": return Int(2);
            case "TINYINT": return Int(1);
            case "BIT": case "BOOLEAN": return Bit();
            case "DECIMAL": case "NUMERIC":
                return Decimal((byte)(args.Length > 0 && args[0] > 0 ? args[0] : 18), (byte)(args.Length > 1 && args[1] >= 0 ? args[1] : 0));
            case "MONEY": case "SMALLMONEY": return Decimal(19, 4);
            case "FLOAT": case "DOUBLE": case "REAL": return Float();
            case "DATE": case "DATETIME": case "SMALLDATETIME": case "DATETIME2": case "DATETIMEOFFSET": return DateTime();
            case "UNIQUEIDENTIFIER": return Guid();
            case "VARBINARY": case "BINARY": case "IMAGE": case "BLOB": case "TIMESTAMP": case "ROWVERSION":
                return VarBinary(values.Any(v => v is byte[] b && b.Length > 8000) || args.FirstOrDefault() == -1);
            default:
                return NVarChar(values.Any(v => v != null && Tds.Unicode.GetByteCount(Text(v)) > 8000));
        }
    }

    static TypeDesc FromValue(object first, IEnumerable<object> values) => first switch
    {
        long => values.Any(v => v is long l && (l > int.MaxValue || l < int.MinValue)) ? Int(8) : values.Any(v => v is double) ? Float() : Int(4),
        double => Float(),
        byte[] => VarBinary(values.Any(v => v is byte[] b && b.Length > 8000)),
        _ => NVarChar(values.Any(v => v != null && Tds.Unicode.GetByteCount(Text(v)) > 8000))
    };

    public static string Text(object v) => v switch
    {
        null => null,
        string s => s,
        double d => d.ToString("R", CultureInfo.InvariantCulture),
        decimal m => m.ToString(CultureInfo.InvariantCulture),
        System.DateTime dt => Dates.Format(dt),
        byte[] b => Encoding.UTF8.GetString(b),
        bool b => b ? "1" : "0",
        _ => Convert.ToString(v, CultureInfo.InvariantCulture)
    };

    public void WriteInfo(TdsWriter w)
    {
        w.Byte(Type);
        switch (Type)
        {
            case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x24: case 0x6E:
                w.Byte((byte)MaxLen); break;
            case 0x6A: case 0x6C:
                w.Byte((byte)MaxLen); w.Byte(Precision); w.Byte(Scale); break;
            case 0xE7: case 0xA7: case 0xEF: case 0xAF:
                w.UShort((ushort)MaxLen); w.Bytes(Collation); break;
            case 0xA5: case 0xAD:
                w.UShort((ushort)MaxLen); break;
            case 0x28: break;
            case 0x29: case 0x2A: case 0x2B:
                w.Byte(Scale); break;
            default:
                throw new NotSupportedException($"type 0x{Type:X2}");
        }
    }

    public void WriteValue(TdsWriter w, object v)
    {
        switch (Type)
        {
            case 0x26:
                if (v == null) { w.Byte(0); return; }
                long l = Values.ToLong(v);
                w.Byte((byte)MaxLen);
                switch (MaxLen)
                {
                    case 1: w.Byte((byte)l); break;
                    case 2: w.UShort((ushort)(short)l); break;
                    case 4: w.Int((int)l); break;
                    default: w.Long(l); break;
                }
                return;
            case 0x68:
                if (v == null) { w.Byte(0); return; }
                w.Byte(1); w.Byte((byte)(Values.ToLong(v) != 0 ? 1 : 0)); return;
            case 0x6D:
                if (v == null) { w.Byte(0); return; }
                double d = Values.ToDouble(v);
                if (MaxLen == 4) { w.Byte(4); w.Bytes(BitConverter.GetBytes((float)d)); }
                else { w.Byte(8); w.Bytes(BitConverter.GetBytes(d)); }
                return;
            case 0x6A: case 0x6C:
            {
                if (v == null) { w.Byte(0); return; }
                decimal m = Math.Round(Values.ToDecimal(v), Scale, MidpointRounding.AwayFromZero);
                var scaled = new System.Numerics.BigInteger(Math.Abs(m) * Pow10(Scale));
                w.Byte((byte)MaxLen);
                w.Byte((byte)(m < 0 ? 0 : 1));
                var mag = scaled.ToByteArray(isUnsigned: true, isBigEndian: false);
                var buf = new byte[MaxLen - 1];
                Array.Copy(mag, buf, Math.Min(mag.Length, buf.Length));
                w.Bytes(buf);
                return;
            }
            case 0x6F:
            {
                if (v == null) { w.Byte(0); return; }
                var dt = Dates.From(v);
                var days = (int)(dt.Date - new System.DateTime(1900, 1, 1)).TotalDays;
                var ticks = (uint)Math.Round((dt - dt.Date).TotalMilliseconds * 0.3);
                w.Byte(8); w.Int(days); w.UInt(ticks);
                return;
            }
            case 0x24:
                if (v == null) { w.Byte(0); return; }
                w.Byte(16); w.Bytes(Values.ToGuid(v).ToByteArray()); return;
            case 0xE7: case 0xEF: case 0xA7: case 0xAF:
            {
                var bytes = v == null ? null : (Type is 0xE7 or 0xEF ? Tds.Unicode : Tds.CodePage(Collation)).GetBytes(Text(v));
                WriteBytes(w, bytes);
                return;
            }
            case 0xA5: case 0xAD:
                WriteBytes(w, v == null ? null : v is byte[] b ? b : Encoding.UTF8.GetBytes(Text(v)));
                return;
            default:
                throw new NotSupportedException($"type 0x{Type:X2}");
        }
    }

    void WriteBytes(TdsWriter w, byte[] bytes)
    {
        if (!Plp)
        {
            if (bytes == null) { w.UShort(0xFFFF); return; }
            w.UShort((ushort)bytes.Length); w.Bytes(bytes);
            return;
        }
        if (bytes == null) { w.Long(-1); return; }
        w.Long(bytes.Length);
        if (bytes.Length > 0) { w.Int(bytes.Length); w.Bytes(bytes); }
        w.Int(0);
    }

    static decimal Pow10(int n)
    {
        decimal r = 1;
        for (int i = 0; i < n; i++) r *= 10;
        return r;
    }

    /// <summary>Reads a TYPE_INFO as a parameter or column carries it.</summary>
    public static TypeDesc Read(TdsReader r)
    {
        var t = new TypeDesc { Type = r.Byte() };
        switch (t.Type)
        {
            case 0x1F: t.MaxLen = 0; break;
            case 0x30: t.MaxLen = 1; break;
            case 0x32: t.MaxLen = 1; break;
            case 0x34: t.MaxLen = 2; break;
            case 0x38: t.MaxLen = 4; break;
            case 0x3A: t.MaxLen = 4; break;
            case 0x3B: t.MaxLen = 4; break;
            case 0x3C: t.MaxLen = 8; break;
            case 0x3D: t.MaxLen = 8; break;
            case 0x3E: t.MaxLen = 8; break;
            case 0x7A: t.MaxLen = 4; break;
            case 0x7F: t.MaxLen = 8; break;
            case 0x24: case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F:
                t.MaxLen = r.Byte(); break;
            case 0x6A: case 0x6C:
                t.MaxLen = r.Byte(); t.Precision = r.Byte(); t.Scale = r.Byte(); break;
            case 0x28: break;
            case 0x29: case 0x2A: case 0x2B:
                t.Scale = r.Byte(); break;
            case 0xA5: case 0xAD:
                t.MaxLen = r.UShort(); break;
            case 0xA7: case 0xAF: case 0xE7: case 0xEF:
                t.MaxLen = r.UShort(); t.Collation = r.Bytes(5); break;
            case 0x22: case 0x23: case 0x63:
                t.MaxLen = r.Int();
                if (t.Type != 0x22) t.Collation = r.Bytes(5);
                break;
            case 0xF1:
                t.MaxLen = 0xFFFF;
                if (r.Byte() != 0) { r.BVarChar(); r.BVarChar(); r.UsVarChar(); }
                break;
            default:
                throw new NotSupportedException($"parameter type 0x{t.Type:X2}");
        }
        return t;
    }

    public object ReadValue(TdsReader r)
    {
        switch (Type)
        {
            case 0x1F: return null;
            case 0x30: return (long)r.Byte();
            case 0x32: return r.Byte() != 0;
            case 0x34: return (long)(short)r.UShort();
            case 0x38: return (long)r.Int();
            case 0x7F: return r.Long();
            case 0x3B: return (double)BitConverter.ToSingle(r.Bytes(4));
            case 0x3E: return BitConverter.ToDouble(r.Bytes(8));
            case 0x3D: return ReadDateTime(r, 8);
            case 0x3A: return ReadDateTime(r, 4);
            case 0x3C: return ReadMoney(r, 8);
            case 0x7A: return ReadMoney(r, 4);
        }
        if (Type is 0x22 or 0x23 or 0x63)
        {
            int n = r.Int();
            if (n < 0) return null;
            var b = r.Bytes(n);
            return Type == 0x22 ? b : Type == 0x63 ? Tds.Unicode.GetString(b) : Tds.CodePage(Collation).GetString(b);
        }
        if (Type is 0xA5 or 0xAD or 0xA7 or 0xAF or 0xE7 or 0xEF or 0xF1)
        {
            byte[] b;
            if (Plp)
            {
                long total = r.Long();
                if (total == -1) return null;
                var ms = new MemoryStream();
                for (int chunk = r.Int(); chunk != 0; chunk = r.Int()) ms.Write(r.Bytes(chunk));
                b = ms.ToArray();
            }
            else
            {
                int n = r.UShort();
                if (n == 0xFFFF) return null;
                b = r.Bytes(n);
            }
            return Type switch
            {
                0xA5 or 0xAD => b,
                0xE7 or 0xEF or 0xF1 => Tds.Unicode.GetString(b),
                _ => Tds.CodePage(Collation).GetString(b)
            };
        }
        int len = r.Byte();
        if (len == 0) return null;
        switch (Type)
        {
            case 0x26: return len switch { 1 => (long)r.Byte(), 2 => (long)(short)r.UShort(), 4 => (long)r.Int(), _ => r.Long() };
            case 0x68: return r.Byte() != 0;
            case 0x6D: return len == 4 ? (double)BitConverter.ToSingle(r.Bytes(4)) : BitConverter.ToDouble(r.Bytes(8));
            case 0x6E: return ReadMoney(r, len);
            case 0x6F: return ReadDateTime(r, len);
            case 0x24: return new Guid(r.Bytes(16));
            case 0x6A: case 0x6C:
            {
                bool positive = r.Byte() == 1;
                var mag = new System.Numerics.BigInteger(r.Bytes(len - 1), isUnsigned: true, isBigEndian: false);
                var value = (decimal)mag / Pow10(Scale);
                return positive ? value : -value;
            }
            case 0x28: return new System.DateTime(1, 1, 1).AddDays(Int24(r.Bytes(3)));
            case 0x29: return System.DateTime.MinValue.Add(ReadTime(r.Bytes(len)));
            case 0x2A:
            {
                var b = r.Bytes(len);
                var time = ReadTime(b[..^3]);
                return new System.DateTime(1, 1, 1).AddDays(Int24(b[^3..])).Add(time);
            }
            case 0x2B:
            {
                var b = r.Bytes(len);
                var time = ReadTime(b[..^5]);
                var utc = new System.DateTime(1, 1, 1).AddDays(Int24(b[^5..^2])).Add(time);
                return utc.AddMinutes(BinaryPrimitives.ReadInt16LittleEndian(b.AsSpan(len - 2)));
            }
        }
        throw new NotSupportedException($"parameter type 0x{Type:X2}");
    }

    TimeSpan ReadTime(byte[] b)
    {
        long units = 0;
        for (int i = b.Length - 1; i >= 0; i--) units = (units << 8) | b[i];
        for (int i = Scale; i < 7; i++) units *= 10;
        return TimeSpan.FromTicks(units);
    }

    static int Int24(byte[] b) => b[0] | (b[1] << 8) | (b[2] << 16);

    static object ReadMoney(TdsReader r, int len)
    {
        long raw = len == 4 ? r.Int() : ((long)r.Int() << 32) | r.UInt();
        return raw / 10000m;
    }

    static object ReadDateTime(TdsReader r, int len)
    {
        if (len == 4)
        {
            int days = r.UShort(), mins = r.UShort();
            return new System.DateTime(1900, 1, 1).AddDays(days).AddMinutes(mins);
        }
        int d = r.Int();
        uint ticks = r.UInt();
        return new System.DateTime(1900, 1, 1).AddDays(d).AddMilliseconds(Math.Round(ticks / 0.3));
    }
}

public static class Values
{
    public static long ToLong(object v) => v switch
    {
        long l => l,
        bool b => b ? 1 : 0,
        double d => (long)d,
        decimal m => (long)m,
        string s => s.Equals("true", StringComparison.OrdinalIgnoreCase) ? 1 : s.Equals("false", StringComparison.OrdinalIgnoreCase) ? 0 : (long)double.Parse(s, CultureInfo.InvariantCulture),
        _ => Convert.ToInt64(v, CultureInfo.InvariantCulture)
    };

    public static double ToDouble(object v) => v switch
    {
        string s => double.Parse(s, CultureInfo.InvariantCulture),
        _ => Convert.ToDouble(v, CultureInfo.InvariantCulture)
    };

    public static decimal ToDecimal(object v) => v switch
    {
        double d => (decimal)d,
        string s => decimal.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture),
        _ => Convert.ToDecimal(v, CultureInfo.InvariantCulture)
    };

    public static Guid ToGuid(object v) => v switch
    {
        Guid g => g,
        byte[] b => new Guid(b),
        _ => Guid.Parse(v.ToString())
    };

    /// <summary>What a .NET value is stored as in SQLite: dates as sortable text, GUIDs as upper-case
    /// text, decimals as reals, booleans as 0/1.</summary>
    public static object ToSqlite(object v) => v switch
    {
        null => DBNull.Value,
        System.DateTime dt => Dates.Format(dt),
        Guid g => g.ToString().ToUpperInvariant(),
        decimal m => (double)m,
        bool b => b ? 1L : 0L,
        _ => v
    };
}

public static class Dates
{
    public static string Format(DateTime dt) => dt.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);

    static readonly string[] Formats =
    {
        "yyyy-MM-dd HH:mm:ss.fff", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-dd", "yyyyMMdd", "yyyyMMdd HH:mm:ss",
        "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ss.fff", "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy-MM-dd HH:mm:ss.FFFFFFF", "dd.MM.yyyy", "dd.MM.yyyy HH:mm:ss"
    };

    public static DateTime From(object v) => v switch
    {
        DateTime dt => dt,
        string s => Parse(s),
        long l => new DateTime(1900, 1, 1).AddDays(l),
        double d => new DateTime(1900, 1, 1).AddDays(d),
        _ => Parse(v.ToString())
    };

    public static DateTime Parse(string s)
    {
        s = s.Trim();
        if (DateTime.TryParseExact(s, Formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dt)) return dt;
        return DateTime.Parse(s, CultureInfo.InvariantCulture);
    }
}
