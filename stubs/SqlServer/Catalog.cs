// Stand-in for SQL Server (see README): the catalog views (sys.*, INFORMATION_SCHEMA.*) that the
// clients query, made per database over SQLite's own schema, and the T-SQL functions SQLite lacks.
using System.Globalization;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

public static class Catalog
{
    static readonly (string Name, int Id)[] Types =
    {
        ("image", 34), ("text", 35), ("uniqueidentifier", 36), ("date", 40), ("time", 41), ("datetime2", 42),
        ("tinyint", 48), ("smallint", 52), ("int", 56), ("smalldatetime", 58), ("real", 59), ("money", 60),
        ("datetime", 61), ("float", 62), ("ntext", 99), ("bit", 104), ("decimal", 106), ("numeric", 108),
        ("bigint", 127), ("varbinary", 165), ("varchar", 167), ("binary", 173), ("char", 175), ("nvarchar", 231),
        ("nchar", 239), ("xml", 241)
    };

    /// <summary>Base type name of a declared type: "VARCHAR(50)" gives "varchar".</summary>
    public static string BaseType(string declared)
    {
        var b = (declared ?? "").Split('(')[0].Trim().ToLowerInvariant();
        return b switch { "integer" => "int", "" => "sql_variant", "boolean" => "bit", "double" => "float", "blob" => "varbinary", _ => b };
    }

    static int[] Args(string declared) =>
        declared != null && declared.Contains('(')
            ? declared[(declared.IndexOf('(') + 1)..declared.LastIndexOf(')')].Split(',').Select(a => int.TryParse(a.Trim(), out var v) ? v : -1).ToArray()
            : Array.Empty<int>();

    public static long TypeId(string declared) => Types.FirstOrDefault(t => t.Name == BaseType(declared)).Id;

    /// <summary>sys.columns.max_length: bytes, -1 for (MAX).</summary>
    public static long MaxLength(string declared)
    {
        var b = BaseType(declared);
        var a = Args(declared);
        return b switch
        {
            "int" => 4, "smallint" => 2, "tinyint" => 1, "bigint" => 8, "bit" => 1, "datetime" => 8, "smalldatetime" => 4,
            "float" => 8, "real" => 4, "money" => 8, "uniqueidentifier" => 16, "date" => 3, "text" or "ntext" or "image" => 16,
            "decimal" or "numeric" => (a.FirstOrDefault() is var p && p > 0 ? p : 18) switch { <= 9 => 5, <= 19 => 9, <= 28 => 13, _ => 17 },
            "nvarchar" or "nchar" => a.Length == 0 ? 2 : a[0] < 0 ? -1 : a[0] * 2,
            "varchar" or "char" or "varbinary" or "binary" => a.Length == 0 ? 1 : a[0] < 0 ? -1 : a[0],
            _ => a.FirstOrDefault()
        };
    }

    /// <summary>INFORMATION_SCHEMA CHARACTER_MAXIMUM_LENGTH: characters, -1 for (MAX), null for
    /// other than character and binary types.</summary>
    public static object CharLength(string declared)
    {
        var b = BaseType(declared);
        if (b is not ("varchar" or "char" or "nvarchar" or "nchar" or "varbinary" or "binary" or "text" or "ntext")) return null;
        var a = Args(declared);
        return b is "text" or "ntext" ? 2147483647L : a.Length == 0 ? 1L : (long)a[0];
    }

    public static void CreateViews(SqliteConnection c, string schema)
    {
        string v(string name) => $"temp.\"{schema}.{name}\"";
        string s = schema == "main" ? "main" : $"\"{schema}\"";
        var sql = $@"
CREATE TEMP VIEW ""{schema}.sys_tables"" AS SELECT name, rowid AS object_id, 1 AS schema_id, 'U' AS type FROM {s}.sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite!_%' ESCAPE '!' AND name NOT LIKE '!_!_%' ESCAPE '!';
CREATE TEMP VIEW ""{schema}.sys_views"" AS SELECT name, rowid AS object_id, 1 AS schema_id, 'V' AS type FROM {s}.sqlite_master WHERE type = 'view';
CREATE TEMP VIEW ""{schema}.sys_procedures"" AS SELECT name, -rowid AS object_id, 1 AS schema_id, 'P' AS type FROM {s}.__procedures;
CREATE TEMP VIEW ""{schema}.sys_objects"" AS SELECT name, object_id, schema_id, type FROM {v("sys_tables")} UNION ALL SELECT name, object_id, schema_id, type FROM {v("sys_views")} UNION ALL SELECT name, object_id, schema_id, type FROM {v("sys_procedures")};
CREATE TEMP VIEW ""{schema}.sys_types"" AS SELECT column1 AS name, column2 AS system_type_id, column2 AS user_type_id FROM (VALUES {string.Join(",", Types.Select(t => $"('{t.Name}',{t.Id})"))});
CREATE TEMP VIEW ""{schema}.sys_columns"" AS SELECT m.rowid AS object_id, p.name AS name, p.cid + 1 AS column_id, SQLTYPEID(p.type) AS system_type_id, SQLTYPEID(p.type) AS user_type_id, SQLMAXLENGTH(p.type) AS max_length, CASE WHEN p.""notnull"" = 0 AND p.pk = 0 THEN 1 ELSE 0 END AS is_nullable FROM {s}.sqlite_master m JOIN pragma_table_info(m.name, '{schema}') p WHERE m.type IN ('table', 'view');
CREATE TEMP VIEW ""{schema}.sys_databases"" AS SELECT name, database_id, collation_name FROM temp.sys_databases_all;
CREATE TEMP VIEW ""{schema}.information_schema_tables"" AS SELECT '{schema}' AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, name AS TABLE_NAME, CASE type WHEN 'U' THEN 'BASE TABLE' ELSE 'VIEW' END AS TABLE_TYPE FROM {v("sys_tables")} UNION ALL SELECT '{schema}', 'dbo', name, 'VIEW' FROM {v("sys_views")};
CREATE TEMP VIEW ""{schema}.information_schema_columns"" AS SELECT '{schema}' AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, m.name AS TABLE_NAME, p.name AS COLUMN_NAME, p.cid + 1 AS ORDINAL_POSITION, p.dflt_value AS COLUMN_DEFAULT, CASE WHEN p.""notnull"" = 0 THEN 'YES' ELSE 'NO' END AS IS_NULLABLE, SQLBASETYPE(p.type) AS DATA_TYPE, SQLCHARLENGTH(p.type) AS CHARACTER_MAXIMUM_LENGTH FROM {s}.sqlite_master m JOIN pragma_table_info(m.name, '{schema}') p WHERE m.type IN ('table', 'view') AND m.name NOT LIKE '!_!_%' ESCAPE '!';
";
        using var cmd = c.CreateCommand();
        cmd.CommandText = sql;
        cmd.ExecuteNonQuery();
    }
}

public static class Functions
{
    static string Now() => Dates.Format(DateTime.Now);

    public static void Register(SqliteConnection c, Dictionary<string, object> context, int spid)
    {
        c.CreateFunction("SPID", () => (long)spid);
        // dbo.TRK, the ERP database's Turkish-text function: the stand-in keeps text as Unicode,
        // so it is the text itself.
        c.CreateFunction("TRK", (string s) => s);
        c.CreateFunction("SQLTYPEID", (string d) => Catalog.TypeId(d));
        c.CreateFunction("SQLMAXLENGTH", (string d) => Catalog.MaxLength(d));
        c.CreateFunction("SQLBASETYPE", (string d) => Catalog.BaseType(d));
        c.CreateFunction("SQLCHARLENGTH", (string d) => Catalog.CharLength(d));
        c.CreateFunction("OBJNAME", (string n) => n?.Split('.').Last().Trim('[', ']', '"'));
        // The default schema (SQLAlchemy asks it when it connects).
        c.CreateFunction("SCHEMA_NAME", () => "dbo");
        c.CreateFunction("GETDATE", Now, isDeterministic: false);
        c.CreateFunction("SYSDATETIME", Now, isDeterministic: false);
        c.CreateFunction("GETUTCDATE", () => Dates.Format(DateTime.UtcNow), isDeterministic: false);
        c.CreateFunction("NEWID", () => Guid.NewGuid().ToString().ToUpperInvariant(), isDeterministic: false);
        c.CreateFunction("SESSION_CONTEXT", (string key) => Values.ToSqlite(context.GetValueOrDefault(key ?? "")) is var v && v is DBNull ? null : v, isDeterministic: false);
        c.CreateFunction("LEN", (string s) => s == null ? (long?)null : s.TrimEnd(' ').Length);
        c.CreateFunction("LEFT", (string s, long n) => s == null ? null : s[..(int)Math.Min(n, s.Length)]);
        c.CreateFunction("RIGHT", (string s, long n) => s == null ? null : s[^(int)Math.Min(n, s.Length)..]);
        c.CreateFunction("CHARINDEX", (string find, string s) => s == null || find == null ? (long?)null : s.IndexOf(find, StringComparison.OrdinalIgnoreCase) + 1);
        c.CreateFunction("CHARINDEX", (string find, string s, long start) => s == null || find == null ? (long?)null : s.IndexOf(find, (int)Math.Max(start - 1, 0), StringComparison.OrdinalIgnoreCase) + 1);
        c.CreateFunction("SPACE", (long n) => new string(' ', (int)n));
        c.CreateFunction("REPLICATE", (string s, long n) => string.Concat(Enumerable.Repeat(s, (int)n)));
        c.CreateFunction("YEAR", (object d) => d == null ? (long?)null : Dates.From(d).Year);
        c.CreateFunction("MONTH", (object d) => d == null ? (long?)null : Dates.From(d).Month);
        c.CreateFunction("DAY", (object d) => d == null ? (long?)null : Dates.From(d).Day);
        c.CreateFunction("DATEPART", (string part, object d) => d == null ? (long?)null : Part(part, Dates.From(d)));
        c.CreateFunction("DATEADD", (string part, double n, object d) => d == null ? null : Dates.Format(Add(part, n, Dates.From(d))));
        c.CreateFunction("DATEDIFF", (string part, object a, object b) => a == null || b == null ? (long?)null : Diff(part, Dates.From(a), Dates.From(b)));
        c.CreateFunction("DATECAST", (object d, string type) => d == null ? null : Dates.Format(type == "DATE" ? Dates.From(d).Date : Dates.From(d)));
        c.CreateFunction("CONVERTTO", (string type, object v) => Convert(type, v, 0));
        c.CreateFunction("CONVERTTO", (string type, object v, long style) => Convert(type, v, style));
    }

    static long Part(string part, DateTime d) => part switch
    {
        "YEAR" or "YY" or "YYYY" => d.Year,
        "QUARTER" or "QQ" or "Q" => (d.Month - 1) / 3 + 1,
        "MONTH" or "MM" or "M" => d.Month,
        "DAYOFYEAR" or "DY" or "Y" => d.DayOfYear,
        "DAY" or "DD" or "D" => d.Day,
        "WEEK" or "WK" or "WW" => CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(d, CalendarWeekRule.FirstDay, DayOfWeek.Sunday),
        "WEEKDAY" or "DW" => (int)d.DayOfWeek + 1,
        "HOUR" or "HH" => d.Hour,
        "MINUTE" or "MI" or "N" => d.Minute,
        "SECOND" or "SS" or "S" => d.Second,
        _ => d.Millisecond
    };

    static DateTime Add(string part, double n, DateTime d) => part switch
    {
        "YEAR" or "YY" or "YYYY" => d.AddYears((int)n),
        "QUARTER" or "QQ" or "Q" => d.AddMonths(3 * (int)n),
        "MONTH" or "MM" or "M" => d.AddMonths((int)n),
        "WEEK" or "WK" or "WW" => d.AddDays(7 * (int)n),
        "HOUR" or "HH" => d.AddHours((int)n),
        "MINUTE" or "MI" or "N" => d.AddMinutes((int)n),
        "SECOND" or "SS" or "S" => d.AddSeconds((int)n),
        "MILLISECOND" or "MS" => d.AddMilliseconds((int)n),
        _ => d.AddDays((int)n)
    };

    /// <summary>T-SQL DATEDIFF counts the boundaries crossed, not whole periods.</summary>
    static long Diff(string part, DateTime a, DateTime b) => part switch
    {
        "YEAR" or "YY" or "YYYY" => b.Year - a.Year,
        "QUARTER" or "QQ" or "Q" => (b.Year - a.Year) * 4 + (b.Month - 1) / 3 - (a.Month - 1) / 3,
        "MONTH" or "MM" or "M" => (b.Year - a.Year) * 12 + b.Month - a.Month,
        "WEEK" or "WK" or "WW" => ((long)(b.Date.AddDays(-(int)b.DayOfWeek) - a.Date.AddDays(-(int)a.DayOfWeek)).TotalDays) / 7,
        "HOUR" or "HH" => (long)(Trunc(b, TimeSpan.TicksPerHour) - Trunc(a, TimeSpan.TicksPerHour)) / TimeSpan.TicksPerHour,
        "MINUTE" or "MI" or "N" => (long)(Trunc(b, TimeSpan.TicksPerMinute) - Trunc(a, TimeSpan.TicksPerMinute)) / TimeSpan.TicksPerMinute,
        "SECOND" or "SS" or "S" => (long)(Trunc(b, TimeSpan.TicksPerSecond) - Trunc(a, TimeSpan.TicksPerSecond)) / TimeSpan.TicksPerSecond,
        "MILLISECOND" or "MS" => (long)(b - a).TotalMilliseconds,
        _ => (long)(b.Date - a.Date).TotalDays
    };

    static long Trunc(DateTime d, long unit) => d.Ticks / unit * unit;

    /// <summary>CONVERT(type, value, style): dates to text in the styles the code uses, text to
    /// dates, and numbers.</summary>
    static object Convert(string type, object v, long style)
    {
        if (v == null) return null;
        var b = Catalog.BaseType(type);
        switch (b)
        {
            case "date": return Dates.Format(Dates.From(v).Date);
            case "datetime": case "smalldatetime": case "datetime2": return Dates.Format(Dates.From(v));
            case "int": case "bigint": case "smallint": case "tinyint": case "bit": return Values.ToLong(v);
            case "decimal": case "numeric": case "float": case "real": case "money": return Values.ToDouble(v);
            case "varchar": case "nvarchar": case "char": case "nchar":
            {
                string text;
                if (style != 0 && (v is string s && LooksLikeDate(s)))
                {
                    var d = Dates.From(v);
                    text = style switch
                    {
                        104 => d.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture),
                        103 => d.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture),
                        112 => d.ToString("yyyyMMdd", CultureInfo.InvariantCulture),
                        108 => d.ToString("HH:mm:ss", CultureInfo.InvariantCulture),
                        111 => d.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture),
                        120 => d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                        121 => Dates.Format(d),
                        126 => d.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture),
                        23 => d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                        _ => Dates.Format(d)
                    };
                }
                else text = TypeDesc.Text(v);
                var a = Args(type);
                return a > 0 && text.Length > a ? text[..a] : text;
            }
            default: return v;
        }
    }

    static int Args(string type) => type.Contains('(') && int.TryParse(type[(type.IndexOf('(') + 1)..type.IndexOf(')')], out var n) ? n : -1;

    static bool LooksLikeDate(string s) => s.Length >= 10 && s[4] == '-' && s[7] == '-';
}
