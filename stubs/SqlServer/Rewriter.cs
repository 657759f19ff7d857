// Stand-in for SQL Server (see README): rewrites one T-SQL statement into SQLite's dialect. Only what
// the project's code sends is rewritten; SQLite takes the rest as it is.
using System.Text;

namespace SqlServerStandIn;

public interface INameContext
{
    /// <summary>Current database name.</summary>
    string Database { get; }
    /// <summary>True when a database of this name exists (it is then attached under its own name).</summary>
    bool IsDatabase(string name);
    /// <summary>The value of @@TRANCOUNT.</summary>
    int TranCount { get; }
}

public static class Rewriter
{
    static readonly HashSet<string> Hints = new(StringComparer.OrdinalIgnoreCase)
    { "NOLOCK", "READUNCOMMITTED", "ROWLOCK", "UPDLOCK", "HOLDLOCK", "READPAST", "TABLOCK", "TABLOCKX", "XLOCK", "PAGLOCK", "NOWAIT", "READCOMMITTED", "SERIALIZABLE", "REPEATABLEREAD", "FORCESEEK", "INDEX" };

    static readonly HashSet<string> TextTypes = new(StringComparer.OrdinalIgnoreCase)
    { "CHAR", "VARCHAR", "NCHAR", "NVARCHAR", "TEXT", "NTEXT" };

    static readonly HashSet<string> DateTypes = new(StringComparer.OrdinalIgnoreCase)
    { "DATE", "DATETIME", "SMALLDATETIME", "DATETIME2", "DATETIMEOFFSET", "TIME" };

    static readonly HashSet<string> DateParts = new(StringComparer.OrdinalIgnoreCase)
    { "YEAR", "YY", "YYYY", "QUARTER", "QQ", "Q", "MONTH", "MM", "M", "DAYOFYEAR", "DY", "Y", "DAY", "DD", "D", "WEEK", "WK", "WW", "WEEKDAY", "DW", "HOUR", "HH", "MINUTE", "MI", "N", "SECOND", "SS", "S", "MILLISECOND", "MS" };

    public static string Translate(List<Token> input, INameContext ctx)
    {
        var t = new List<Token>(input);
        // VARCHAR(MAX) and the like: SQLite's type names take numbers only.
        for (int i = 1; i + 1 < t.Count; i++)
            if (t[i].Is("MAX") && t[PrevSig(t, i)].Is("(") && NextSig(t, i) < t.Count && t[NextSig(t, i)].Is(")")) t[i] = new Token(Tok.Num, "-1");
        RemoveHints(t);
        DateLiterals(t);
        Names(t, ctx);
        Functions(t, ctx);
        CreateTable(t);
        Top(t);
        OffsetFetch(t);
        QualifiedColumns(t);
        Concat(t);
        var sb = new StringBuilder();
        foreach (var tok in t)
            sb.Append(tok.Kind == Tok.Var && !tok.Text.StartsWith("@@") ? tok.Text.ToLowerInvariant() : tok.Text);
        return sb.ToString();
    }

    static int NextSig(List<Token> t, int i)
    {
        i++;
        while (i < t.Count && t[i].Kind == Tok.Space) i++;
        return i;
    }

    static int PrevSig(List<Token> t, int i)
    {
        i--;
        while (i >= 0 && t[i].Kind == Tok.Space) i--;
        return i;
    }

    static int Close(List<Token> t, int open)
    {
        int depth = 0;
        for (int i = open; i < t.Count; i++)
        {
            if (t[i].Is("(")) depth++;
            else if (t[i].Is(")") && --depth == 0) return i;
        }
        return t.Count - 1;
    }

    static void Blank(List<Token> t, int from, int to)
    {
        for (int i = from; i <= to && i < t.Count; i++) t[i] = new Token(Tok.Space, " ");
    }

    static readonly System.Text.RegularExpressions.Regex DateLiteral = new(@"^'(\d{4}-\d{2}-\d{2})([ T]\d{2}:\d{2}(:\d{2}(\.\d{1,3})?)?)?'$");

    /// <summary>Dates are kept as text in one form ('yyyy-MM-dd HH:mm:ss.fff'), so that they compare
    /// in order; a date literal is written in that form too, as SQL Server would convert it.</summary>
    static void DateLiterals(List<Token> t)
    {
        for (int i = 0; i < t.Count; i++)
            if (t[i].Kind == Tok.Str && DateLiteral.IsMatch(t[i].Text))
                t[i] = new Token(Tok.Str, "'" + Dates.Format(Dates.Parse(t[i].Text[1..^1])) + "'");
    }

    /// <summary>Table hints (WITH (NOLOCK), (NOLOCK)) and COLLATE clauses mean nothing to SQLite.</summary>
    static void RemoveHints(List<Token> t)
    {
        for (int i = 0; i < t.Count; i++)
        {
            if (t[i].Is("COLLATE"))
            {
                Blank(t, i, NextSig(t, i));
                continue;
            }
            if (!t[i].Is("(")) continue;
            int n = NextSig(t, i);
            if (n >= t.Count || !Hints.Contains(t[n].Text) || t[n].Kind != Tok.Ident) continue;
            int close = Close(t, i);
            int before = PrevSig(t, i);
            Blank(t, i, close);
            if (before >= 0 && t[before].Is("WITH")) Blank(t, before, before);
        }
    }

    /// <summary>db..table, db.dbo.table and dbo.table name the table in its database; sys.* and
    /// INFORMATION_SCHEMA.* name the catalog views the stand-in keeps per database.</summary>
    static void Names(List<Token> t, INameContext ctx)
    {
        for (int i = 0; i < t.Count; i++)
        {
            if (t[i].Kind is not (Tok.Ident or Tok.Quoted)) continue;
            if (i > 0 && t[i - 1].Is(".")) continue;
            // Collect name.name..name
            var parts = new List<string> { t[i].Name };
            int j = i + 1;
            while (j + 1 < t.Count && t[j].Is("."))
            {
                if (t[j + 1].Is(".")) { parts.Add(""); j++; continue; }
                if (t[j + 1].Kind is Tok.Ident or Tok.Quoted) { parts.Add(t[j + 1].Name); j += 2; continue; }
                break;
            }
            if (parts.Count < 2) continue;
            string db = null, schema = null, obj;
            if (parts.Count >= 3) { db = parts[0]; schema = parts[1]; obj = parts[2]; }
            else { schema = parts[0]; obj = parts[1]; }
            bool catalog = schema.Equals("sys", StringComparison.OrdinalIgnoreCase) || schema.Equals("INFORMATION_SCHEMA", StringComparison.OrdinalIgnoreCase);
            if (parts.Count == 2 && !catalog && !schema.Equals("dbo", StringComparison.OrdinalIgnoreCase)) continue;
            if (db != null && !ctx.IsDatabase(db) && !db.Equals(ctx.Database, StringComparison.OrdinalIgnoreCase)) continue;
            bool other = db != null && !db.Equals(ctx.Database, StringComparison.OrdinalIgnoreCase);
            string replacement;
            if (catalog)
                replacement = $"temp.\"{(other ? db.ToUpperInvariant() : "main")}.{schema.ToLowerInvariant()}_{obj.ToLowerInvariant()}\"";
            else
                replacement = other ? $"\"{db.ToUpperInvariant()}\".\"{obj}\"" : $"\"{obj}\"";
            int end = i + parts.Count + (parts.Count - 1) - 1;
            // Recount the tokens used: each part after the first used one dot, empty parts none.
            end = j - 1;
            Blank(t, i, end);
            t[i] = new Token(Tok.Quoted, replacement);
            i = end;
        }
    }

    static void Functions(List<Token> t, INameContext ctx)
    {
        for (int i = 0; i < t.Count; i++)
        {
            var tok = t[i];
            if (tok.Kind == Tok.Var && tok.Text.StartsWith("@@"))
            {
                t[i] = tok.Upper switch
                {
                    "@@IDENTITY" => new Token(Tok.Ident, "last_insert_rowid()"),
                    "@@ROWCOUNT" => new Token(Tok.Ident, "changes()"),
                    "@@VERSION" => new Token(Tok.Str, "'SQL Server stand-in over SQLite'"),
                    "@@TRANCOUNT" => new Token(Tok.Num, ctx.TranCount.ToString()),
                    "@@SPID" => new Token(Tok.Ident, "SPID()"),
                    "@@ERROR" => new Token(Tok.Num, "0"),
                    "@@SERVERNAME" => new Token(Tok.Str, "'" + Environment.MachineName + "'"),
                    _ => tok
                };
                continue;
            }
            if (tok.Kind is Tok.Ident or Tok.Quoted && tok.Name.Equals("NETPROCESSID", StringComparison.OrdinalIgnoreCase) && NextSig(t, i) < t.Count && t[NextSig(t, i)].Is("("))
            {
                // dbo.NETPROCESSID(): the net session that NSP_FRNETSESGUNCELLE registered for this connection,
                // as the company's NETCONTEXT view shows it.
                Blank(t, i, Close(t, NextSig(t, i)));
                t[i] = new Token(Tok.Space, "(SELECT \"V$PROCESSID\" FROM \"NETCONTEXT\")");
                continue;
            }
            if (tok.Kind != Tok.Ident) continue;
            int open = NextSig(t, i);
            bool call = open < t.Count && t[open].Is("(");
            if (!call) continue;
            switch (tok.Upper)
            {
                case "OBJECT_ID":
                {
                    // The catalog view of the current database holds every object's id.
                    int close = Close(t, open);
                    var arg = string.Concat(t.GetRange(open + 1, close - open - 1).Select(x => x.Kind == Tok.Var ? x.Text.ToLowerInvariant() : x.Text));
                    Blank(t, i, close);
                    t[i] = new Token(Tok.Space, $"(SELECT object_id FROM temp.\"main.sys_objects\" WHERE name = OBJNAME({arg}) COLLATE NOCASE)");
                    break;
                }
                case "DB_NAME":
                    Blank(t, i, Close(t, open));
                    t[i] = new Token(Tok.Str, "'" + ctx.Database + "'");
                    break;
                case "ISNULL":
                    t[i] = new Token(Tok.Ident, "IFNULL");
                    break;
                case "SCOPE_IDENTITY":
                case "IDENT_CURRENT":
                    t[i] = new Token(Tok.Ident, "last_insert_rowid");
                    Blank(t, open + 1, Close(t, open) - 1);
                    break;
                case "DATEADD":
                case "DATEDIFF":
                case "DATEPART":
                case "DATENAME":
                {
                    int part = NextSig(t, open);
                    if (part < t.Count && t[part].Kind == Tok.Ident && DateParts.Contains(t[part].Text))
                        t[part] = new Token(Tok.Str, "'" + t[part].Upper + "'");
                    break;
                }
                case "CAST":
                {
                    // CAST(x AS DATETIME) would give SQLite's numeric affinity: dates go through DATECAST.
                    int close = Close(t, open);
                    int depth = 0;
                    for (int k = open + 1; k < close; k++)
                    {
                        if (t[k].Is("(")) depth++;
                        else if (t[k].Is(")")) depth--;
                        else if (depth == 0 && t[k].Is("AS"))
                        {
                            int type = NextSig(t, k);
                            if (type < close && DateTypes.Contains(t[type].Name))
                            {
                                t[i] = new Token(Tok.Ident, "DATECAST");
                                t[k] = new Token(Tok.Punct, ",");
                                t[type] = new Token(Tok.Str, "'" + t[type].Name.ToUpperInvariant() + "'");
                            }
                            break;
                        }
                    }
                    break;
                }
                case "CONVERT":
                {
                    // CONVERT(type, x[, style]) -> CONVERTTO('type', x[, style])
                    int type = NextSig(t, open);
                    int typeEnd = type;
                    int after = NextSig(t, type);
                    if (after < t.Count && t[after].Is("(")) typeEnd = Close(t, after);
                    var typeText = string.Concat(t.GetRange(type, typeEnd - type + 1).Select(x => x.Text)).Replace(" ", "");
                    Blank(t, type, typeEnd);
                    t[type] = new Token(Tok.Str, "'" + typeText.ToUpperInvariant().Replace("[", "").Replace("]", "") + "'");
                    t[i] = new Token(Tok.Ident, "CONVERTTO");
                    break;
                }
            }
        }
    }

    /// <summary>CREATE TABLE: IDENTITY columns become SQLite's autoincrement keys, (MAX) lengths -1,
    /// text columns compare without case as under the server's CI collation, and table constraints
    /// move behind the columns as SQLite wants them.</summary>
    static void CreateTable(List<Token> t)
    {
        int c = NextSig(t, -1);
        if (c >= t.Count || !t[c].Is("CREATE")) return;
        int tbl = NextSig(t, c);
        if (tbl >= t.Count || !t[tbl].Is("TABLE")) return;
        int open = tbl;
        while (open < t.Count && !t[open].Is("(")) open++;
        if (open >= t.Count) return;
        int close = Close(t, open);
        // Split the definition list at top-level commas.
        var items = new List<List<Token>>();
        var cur = new List<Token>();
        int depth = 0;
        for (int k = open + 1; k < close; k++)
        {
            if (t[k].Is("(")) depth++;
            if (t[k].Is(")")) depth--;
            if (depth == 0 && t[k].Is(",")) { items.Add(cur); cur = new List<Token>(); continue; }
            cur.Add(t[k]);
        }
        items.Add(cur);
        string identityColumn = null;
        var columns = new List<string>();
        var constraints = new List<string>();
        foreach (var item in items)
        {
            var sig = item.Where(x => x.Kind != Tok.Space).ToList();
            if (sig.Count == 0) continue;
            bool constraint = sig[0].Is("CONSTRAINT") || sig[0].Is("PRIMARY") || sig[0].Is("UNIQUE") || sig[0].Is("FOREIGN") || sig[0].Is("CHECK");
            var text = new StringBuilder();
            bool identity = false;
            for (int k = 0; k < sig.Count; k++)
            {
                var x = sig[k];
                if (x.Is("IDENTITY"))
                {
                    identity = true;
                    if (k + 1 < sig.Count && sig[k + 1].Is("(")) while (k < sig.Count && !sig[k].Is(")")) k++;
                    continue;
                }
                if (x.Is("CLUSTERED") || x.Is("NONCLUSTERED")) continue;
                if (x.Is("ASC") || x.Is("DESC")) continue;
                text.Append(x.Text).Append(' ');
            }
            if (identity)
            {
                identityColumn = sig[0].Name;
                columns.Add($"\"{identityColumn}\" INTEGER PRIMARY KEY AUTOINCREMENT");
            }
            else if (constraint) constraints.Add(text.ToString());
            else columns.Add(text.ToString().Replace("PRIMARY KEY", identityColumn == null ? "PRIMARY KEY" : "UNIQUE")
                + (sig.Count > 1 && TextTypes.Contains(sig[1].Name) ? "COLLATE NOCASE" : ""));
        }
        if (identityColumn != null)
            for (int k = 0; k < constraints.Count; k++)
                if (constraints[k].Contains("PRIMARY KEY", StringComparison.OrdinalIgnoreCase))
                    constraints[k] = constraints[k].Contains(identityColumn, StringComparison.OrdinalIgnoreCase) && constraints[k].Count(ch => ch == ',') == 0
                        ? "" : constraints[k].Replace("PRIMARY KEY", "UNIQUE", StringComparison.OrdinalIgnoreCase);
        var body = string.Join(", ", columns.Concat(constraints.Where(s => s.Length > 0)));
        Blank(t, open + 1, close - 1);
        t[open + 1] = new Token(Tok.Space, body);
        // ON [PRIMARY], TEXTIMAGE_ON ... after the list
        for (int k = close + 1; k < t.Count; k++) t[k] = new Token(Tok.Space, " ");
    }

    /// <summary>SELECT TOP n ... becomes SELECT ... LIMIT n, at the end of its query or subquery; TOP n PERCENT
    /// limits to n percent of the query's rows, rounded up.</summary>
    static void Top(List<Token> t)
    {
        for (int i = 0; i < t.Count; i++)
        {
            if (!t[i].Is("TOP")) continue;
            int before = PrevSig(t, i);
            if (before < 0 || !(t[before].Is("SELECT") || t[before].Is("DISTINCT"))) continue;
            int n = NextSig(t, i);
            string count;
            int last;
            if (t[n].Is("("))
            {
                last = Close(t, n);
                count = string.Concat(t.GetRange(n, last - n + 1).Select(x => x.Text));
            }
            else { count = t[n].Text; last = n; }
            int after = NextSig(t, last);
            bool percent = after < t.Count && t[after].Is("PERCENT");
            if (percent) last = after;
            Blank(t, i, last);
            // End of this query: the close of the parenthesis it stands in, else the end.
            int depth = 0, end = t.Count;
            for (int k = last + 1; k < t.Count; k++)
            {
                if (t[k].Is("(")) depth++;
                else if (t[k].Is(")") && --depth < 0) { end = k; break; }
            }
            if (!percent) { t.Insert(end, new Token(Tok.Space, " LIMIT " + count + " ")); continue; }
            var rows = t.GetRange(last + 1, end - last - 1);
            rows.Insert(0, new Token(Tok.Space, " LIMIT (SELECT (COUNT(*) * " + count + " + 99) / 100 FROM (SELECT " + (t[before].Is("DISTINCT") ? "DISTINCT " : "")));
            rows.Add(new Token(Tok.Space, ")) "));
            t.InsertRange(end, rows);
        }
    }

    /// <summary>OFFSET n ROWS FETCH NEXT m ROWS ONLY becomes LIMIT m OFFSET n.</summary>
    static void OffsetFetch(List<Token> t)
    {
        for (int i = 0; i < t.Count; i++)
        {
            if (!t[i].Is("OFFSET")) continue;
            int rows = i;
            var offset = new StringBuilder();
            int k = NextSig(t, i);
            int depth = 0;
            while (k < t.Count && !(depth == 0 && (t[k].Is("ROWS") || t[k].Is("ROW"))))
            {
                if (t[k].Is("(")) depth++;
                if (t[k].Is(")")) depth--;
                offset.Append(t[k].Text);
                k++;
            }
            if (k >= t.Count) return;
            rows = k;
            int fetch = NextSig(t, rows);
            if (fetch >= t.Count || !t[fetch].Is("FETCH"))
            {
                Blank(t, i, rows);
                t[i] = new Token(Tok.Space, " LIMIT -1 OFFSET " + offset + " ");
                continue;
            }
            int next = NextSig(t, fetch);
            var count = new StringBuilder();
            k = NextSig(t, next);
            depth = 0;
            while (k < t.Count && !(depth == 0 && (t[k].Is("ROWS") || t[k].Is("ROW"))))
            {
                if (t[k].Is("(")) depth++;
                if (t[k].Is(")")) depth--;
                count.Append(t[k].Text);
                k++;
            }
            int only = NextSig(t, k);
            Blank(t, i, only);
            t[i] = new Token(Tok.Space, " LIMIT " + count + " OFFSET " + offset + " ");
        }
    }

    /// <summary>A select-list item T.COL without alias is named COL: SQL Server then finds it by that
    /// name in ORDER BY, SQLite only when it is written as an alias.</summary>
    static void QualifiedColumns(List<Token> t)
    {
        for (int i = 0; i < t.Count; i++)
        {
            if (!t[i].Is("SELECT")) continue;
            var item = new List<int>();
            for (int k = NextSig(t, i); k < t.Count; k = NextSig(t, k))
            {
                if (t[k].Is("(")) { item.Add(k); k = Close(t, k); item.Add(k); continue; }
                bool end = t[k].Is(",") || t[k].Is("FROM") || t[k].Is(")") || t[k].Is(";") || t[k].Is("INTO");
                if (end && item.Count == 3 && t[item[1]].Is(".") && t[item[0]].Kind is Tok.Ident or Tok.Quoted && t[item[2]].Kind is Tok.Ident or Tok.Quoted)
                    t[item[2]] = new Token(t[item[2]].Kind, t[item[2]].Text + " AS " + t[item[2]].Text);
                if (!t[k].Is(",") && end) break;
                if (t[k].Is(",")) item.Clear(); else item.Add(k);
            }
        }
    }

    /// <summary>T-SQL joins strings with +, SQLite with ||: a + beside a string literal joins strings.</summary>
    static void Concat(List<Token> t)
    {
        for (int i = 0; i < t.Count; i++)
        {
            if (!t[i].Is("+")) continue;
            int a = PrevSig(t, i), b = NextSig(t, i);
            bool stringy = (a >= 0 && t[a].Kind == Tok.Str) || (b < t.Count && t[b].Kind == Tok.Str)
                           || (a >= 0 && t[a].Is(")") && OpensWithStringFunction(t, a))
                           || (b < t.Count && StringFunctions.Contains(t[b].Text))
                           || (b < t.Count && t[b].Is("(") && CaseOfStrings(t, NextSig(t, b)));
            if (stringy) t[i] = new Token(Tok.Punct, "||");
        }
    }

    /// <summary>A CASE whose first THEN gives a string literal.</summary>
    static bool CaseOfStrings(List<Token> t, int k)
    {
        if (k >= t.Count || !t[k].Is("CASE")) return false;
        while (k < t.Count && !t[k].Is("THEN")) k++;
        return k < t.Count && NextSig(t, k) < t.Count && t[NextSig(t, k)].Kind == Tok.Str;
    }

    static readonly HashSet<string> StringFunctions = new(StringComparer.OrdinalIgnoreCase)
    { "CONVERTTO", "LTRIM", "RTRIM", "LEFT", "RIGHT", "SUBSTRING", "UPPER", "LOWER", "REPLACE", "STR" };

    static bool OpensWithStringFunction(List<Token> t, int close)
    {
        int depth = 0;
        for (int k = close; k >= 0; k--)
        {
            if (t[k].Is(")")) depth++;
            else if (t[k].Is("(") && --depth == 0)
            {
                int f = PrevSig(t, k);
                return f >= 0 && StringFunctions.Contains(t[f].Text);
            }
        }
        return false;
    }
}
