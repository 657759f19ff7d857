// Stand-in for SQL Server (see README): runs T-SQL batches on SQLite, one file per database. A
// session keeps the current database (main) with every other database attached under its own name,
// the batch's variables, the transaction count and the session context.
using System.Text.Json;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

public abstract record Outcome;
public record ResultOutcome(string[] Names, TypeDesc[] Types, List<object[]> Rows) : Outcome;
public record CountOutcome(long Rows, bool Counted) : Outcome;
public record ErrorOutcome(int Number, byte Class, string Message) : Outcome;
public record DatabaseOutcome(string NewName, string OldName) : Outcome;
public record TransactionOutcome(byte Type, long Descriptor) : Outcome;

public class SqlError : Exception
{
    public int Number { get; }
    public SqlError(int number, string message) : base(message) => Number = number;
}

public class Server
{
    public int Port { get; }
    public string DataFolder { get; }
    public string DefaultDatabase { get; }
    public string Collation { get; }
    readonly Dictionary<string, string> _logins;

    public Server(string settingsPath)
    {
        var json = JsonDocument.Parse(File.ReadAllText(settingsPath)).RootElement;
        var dir = Path.GetDirectoryName(Path.GetFullPath(settingsPath));
        Port = json.GetProperty("Port").GetInt32();
        DataFolder = Path.GetFullPath(Path.Combine(dir, json.GetProperty("DataFolder").GetString()));
        DefaultDatabase = json.GetProperty("DefaultDatabase").GetString();
        Collation = json.GetProperty("Collation").GetString();
        _logins = json.GetProperty("Logins").EnumerateObject().ToDictionary(p => p.Name, p => p.Value.GetString(), StringComparer.OrdinalIgnoreCase);
        Directory.CreateDirectory(DataFolder);
        CreateDatabase(DefaultDatabase);
    }

    public bool CheckLogin(string user, string password) => _logins.TryGetValue(user, out var p) && p == password;

    public string PathOf(string db) => Path.Combine(DataFolder, db.ToUpperInvariant() + ".db");

    public bool DatabaseExists(string db) => File.Exists(PathOf(db));

    public IEnumerable<string> Databases() =>
        Directory.GetFiles(DataFolder, "*.db").Select(f => Path.GetFileNameWithoutExtension(f)).OrderBy(n => n);

    public void CreateDatabase(string db)
    {
        using var c = new SqliteConnection($"Data Source={PathOf(db)};Pooling=False");
        c.Open();
        using var cmd = c.CreateCommand();
        cmd.CommandText = "PRAGMA journal_mode=WAL; CREATE TABLE IF NOT EXISTS __procedures(name TEXT PRIMARY KEY COLLATE NOCASE, definition TEXT);" +
            "CREATE TABLE IF NOT EXISTS __views(name TEXT PRIMARY KEY COLLATE NOCASE, definition TEXT)";
        cmd.ExecuteNonQuery();
    }
}

public class Session : INameContext, IDisposable
{
    enum Flow { Normal, Return, Break }

    readonly Server _server;
    SqliteConnection _conn;
    readonly List<string> _attached = new();
    public string Database { get; private set; }
    public int TranCount { get; private set; }
    long _descriptor;
    bool _noCount;
    object _returnValue;
    readonly Dictionary<string, object> _context = new(StringComparer.OrdinalIgnoreCase);
    readonly Dictionary<int, (string, string)> _prepared = new();

    static int _sessions;
    readonly int _spid = Interlocked.Increment(ref _sessions) + 50;

    public Session(Server server, string database)
    {
        _server = server;
        Open(database);
    }

    public bool IsDatabase(string name) => _attached.Contains(name.ToUpperInvariant()) || name.Equals(Database, StringComparison.OrdinalIgnoreCase);

    void Open(string database)
    {
        _conn?.Dispose();
        Database = _server.Databases().FirstOrDefault(d => d.Equals(database, StringComparison.OrdinalIgnoreCase)) ?? database.ToUpperInvariant();
        _conn = new SqliteConnection($"Data Source={_server.PathOf(Database)};Pooling=False;Default Timeout=30");
        _conn.Open();
        Functions.Register(_conn, _context, _spid);
        _attached.Clear();
        Run("PRAGMA busy_timeout=30000");
        Run("CREATE TEMP TABLE sys_databases_all(name TEXT, database_id INTEGER, collation_name TEXT)");
        int id = 1;
        foreach (var db in _server.Databases())
        {
            Run("INSERT INTO sys_databases_all VALUES ($n, $i, $c)", ("$n", db), ("$i", id++), ("$c", _server.Collation));
            if (db.Equals(Database, StringComparison.OrdinalIgnoreCase)) continue;
            Run($"ATTACH DATABASE $p AS \"{db}\"", ("$p", _server.PathOf(db)));
            _attached.Add(db);
        }
        foreach (var schema in _attached.Prepend("main")) Catalog.CreateViews(_conn, schema);
        var views = new List<string>();
        using (var cmd = Command("SELECT definition FROM main.__views", null))
        using (var reader = cmd.ExecuteReader())
            while (reader.Read()) views.Add(reader.GetString(0));
        foreach (var view in views) CreateView(view);
    }

    /// <summary>A database's views are kept as their T-SQL and made TEMP views of each session that
    /// uses the database: SQLite's own views may not reach other databases, and the session's
    /// functions (@@SPID) must be its own.</summary>
    void CreateView(string definition)
    {
        var sql = Rewriter.Translate(Lexer.Read(definition), this);
        sql = System.Text.RegularExpressions.Regex.Replace(sql, @"^\s*CREATE\s+VIEW", "CREATE TEMP VIEW", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        try { Run(sql); }
        catch (SqliteException e) { throw Map(e, sql); }
    }

    void Run(string sql, params (string, object)[] ps)
    {
        using var cmd = _conn.CreateCommand();
        cmd.CommandText = sql;
        foreach (var (n, v) in ps) cmd.Parameters.AddWithValue(n, v);
        cmd.ExecuteNonQuery();
    }

    public void Dispose()
    {
        _conn?.Dispose();
    }

    public int Prepare(string declaration, string sql)
    {
        int handle = _prepared.Count + 1;
        _prepared[handle] = (declaration, sql);
        return handle;
    }

    public (string Declaration, string Sql) Prepared(int handle) => _prepared[handle];

    /// <summary>Runs a batch; vars are the batch's parameters and receive what it sets.</summary>
    public List<Outcome> RunBatch(string sql, Dictionary<string, object> vars)
    {
        var outcomes = new List<Outcome>();
        try
        {
            foreach (var batch in Lexer.Batches(sql))
                foreach (var stmt in Parser.Parse(batch))
                    if (Exec(stmt, vars, outcomes) != Flow.Normal) break;
        }
        catch (SqlError e)
        {
            outcomes.Add(new ErrorOutcome(e.Number, 16, e.Message));
        }
        return outcomes;
    }

    public List<Outcome> Transaction(string kind)
    {
        var outcomes = new List<Outcome>();
        try { Exec(new TranStmt(kind), null, outcomes); }
        catch (SqlError e) { outcomes.Add(new ErrorOutcome(e.Number, 16, e.Message)); }
        return outcomes;
    }

    Flow Exec(Stmt stmt, Dictionary<string, object> vars, List<Outcome> outcomes)
    {
        switch (stmt)
        {
            case SqlStmt s:
                Sql(s.Tokens, vars, outcomes);
                return Flow.Normal;
            case BlockStmt b:
                foreach (var inner in b.Body)
                {
                    var flow = Exec(inner, vars, outcomes);
                    if (flow != Flow.Normal) return flow;
                }
                return Flow.Normal;
            case IfStmt i:
                if (Truth(i.Condition, vars)) return Exec(i.Then, vars, outcomes);
                return i.Else != null ? Exec(i.Else, vars, outcomes) : Flow.Normal;
            case WhileStmt wh:
                for (int n = 0; n < 1_000_000 && Truth(wh.Condition, vars); n++)
                    if (Exec(wh.Body, vars, outcomes) == Flow.Return) return Flow.Return;
                return Flow.Normal;
            case TryStmt t:
                try { return Exec(t.Try, vars, outcomes); }
                catch (SqlError e)
                {
                    vars["@@error_message"] = e.Message;
                    return Exec(t.Catch, vars, outcomes);
                }
            case DeclareStmt d:
                foreach (var (name, _, init) in d.Vars)
                    vars[name] = init.Any(x => x.Kind != Tok.Space) ? Eval(init, vars) : null;
                return Flow.Normal;
            case SetVarStmt sv:
                vars[sv.Name] = Eval(sv.Expr, vars);
                return Flow.Normal;
            case NoOpStmt n:
                if (n.What.StartsWith("SET NOCOUNT", StringComparison.OrdinalIgnoreCase)) _noCount = n.What.EndsWith("ON", StringComparison.OrdinalIgnoreCase);
                return Flow.Normal;
            case TranStmt tr:
                Tran(tr.Kind, outcomes);
                return Flow.Normal;
            case UseStmt u:
                if (!_server.DatabaseExists(u.Database)) throw new SqlError(911, $"Database '{u.Database}' does not exist. Make sure that the name is entered correctly.");
                var old = Database;
                Open(u.Database);
                outcomes.Add(new DatabaseOutcome(Database, old));
                return Flow.Normal;
            case ReturnStmt r:
                _returnValue = r.Expr.Any(x => x.Kind != Tok.Space) ? Eval(r.Expr, vars) : null;
                return Flow.Return;
            case RaiseStmt re:
            {
                var first = re.Args.FirstOrDefault(x => x.Kind is Tok.Str or Tok.Var);
                var message = first == null ? "error" : first.Kind == Tok.Str ? first.Text[1..^1].Replace("''", "'") : Convert.ToString(vars.GetValueOrDefault(first.Text));
                throw new SqlError(50000, message);
            }
            case CreateProcStmt cp:
                Run("INSERT OR REPLACE INTO main.__procedures(name, definition) VALUES ($n, $d)", ("$n", cp.Name), ("$d", cp.Definition));
                outcomes.Add(new CountOutcome(0, false));
                return Flow.Normal;
            case ExecStmt ex:
            {
                var args = ex.Args.Select(a => (a.Name, Eval(a.Value, vars), a.Output)).ToList();
                var (inner, _, outValues) = CallProcedure(ex.Procedure, args);
                outcomes.AddRange(inner);
                if (inner.LastOrDefault() is ErrorOutcome err) throw new SqlError(err.Number, err.Message);
                for (int k = 0; k < ex.Args.Count; k++)
                {
                    var v = ex.Args[k].Value.FirstOrDefault(x => x.Kind != Tok.Space);
                    if (ex.Args[k].Output && v?.Kind == Tok.Var) vars[v.Text] = outValues[k];
                }
                return Flow.Normal;
            }
        }
        throw new SqlError(102, "Incorrect syntax: " + stmt);
    }

    void Tran(string kind, List<Outcome> outcomes)
    {
        switch (kind)
        {
            case "BEGIN":
                if (TranCount++ == 0)
                {
                    Run("BEGIN");
                    outcomes.Add(new TransactionOutcome(8, ++_descriptor));
                }
                break;
            case "COMMIT":
                if (TranCount == 0) throw new SqlError(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
                if (--TranCount == 0)
                {
                    Run("COMMIT");
                    outcomes.Add(new TransactionOutcome(9, _descriptor));
                }
                break;
            default:
                if (TranCount == 0) throw new SqlError(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
                TranCount = 0;
                Run("ROLLBACK");
                outcomes.Add(new TransactionOutcome(10, _descriptor));
                break;
        }
    }

    bool Truth(List<Token> condition, Dictionary<string, object> vars)
    {
        var expr = Lexer.Read("CASE WHEN (").Concat(condition).Concat(Lexer.Read(") THEN 1 ELSE 0 END")).ToList();
        return Convert.ToInt64(Eval(expr, vars) ?? 0L) == 1;
    }

    object Eval(List<Token> expr, Dictionary<string, object> vars)
    {
        var tokens = Lexer.Read("SELECT ").Concat(expr).ToList();
        using var cmd = Command(Rewriter.Translate(tokens, this), vars);
        try
        {
            var v = cmd.ExecuteScalar();
            return v is DBNull ? null : v;
        }
        catch (SqliteException e) { throw Map(e, cmd.CommandText); }
    }

    SqliteCommand Command(string sql, Dictionary<string, object> vars)
    {
        var cmd = _conn.CreateCommand();
        cmd.CommandText = sql;
        cmd.CommandTimeout = 600;
        if (vars != null)
            foreach (var (name, value) in vars)
                if (name.StartsWith('@') && !name.StartsWith("@@"))
                    cmd.Parameters.AddWithValue(name.ToLowerInvariant(), Values.ToSqlite(value));
        return cmd;
    }

    void Sql(List<Token> tokens, Dictionary<string, object> vars, List<Outcome> outcomes)
    {
        var sig = tokens.Where(x => x.Kind != Tok.Space).ToList();
        if (sig.Count == 0) return;
        string first = sig[0].Upper;

        if (first == "CREATE" && sig.Count > 2 && sig[1].Is("VIEW"))
        {
            var definition = string.Concat(tokens.Select(t => t.Text));
            CreateView(definition);
            Run("INSERT OR REPLACE INTO main.__views(name, definition) VALUES ($n, $d)", ("$n", sig[2].Name.Split('.').Last()), ("$d", definition));
            outcomes.Add(new CountOutcome(0, false));
            return;
        }

        if (first == "CREATE" && sig.Count > 2 && sig[1].Is("DATABASE"))
        {
            _server.CreateDatabase(sig[2].Name);
            outcomes.Add(new CountOutcome(0, false));
            return;
        }

        tokens = ExpandApply(tokens, vars);

        // SELECT @a = x, @b = y FROM ...: the variables take the last row's values.
        var assigned = new List<string>();
        if (first == "SELECT" && sig.Count > 2 && sig[1].Kind == Tok.Var && sig[2].Is("="))
        {
            tokens = new List<Token>(tokens);
            int depth = 0;
            bool itemStart = true;
            for (int k = 0; k < tokens.Count; k++)
            {
                var x = tokens[k];
                if (x.Kind == Tok.Space) continue;
                if (x.Is("(")) depth++;
                if (x.Is(")")) depth--;
                if (depth == 0 && x.Is("FROM")) break;
                if (itemStart && x.Kind == Tok.Var)
                {
                    int eq = k + 1;
                    while (tokens[eq].Kind == Tok.Space) eq++;
                    if (tokens[eq].Is("="))
                    {
                        assigned.Add(x.Text);
                        tokens[k] = new Token(Tok.Space, " ");
                        tokens[eq] = new Token(Tok.Space, " ");
                        k = eq;
                        itemStart = false;
                        continue;
                    }
                }
                itemStart = depth == 0 && (x.Is(",") || x.Is("SELECT"));
            }
        }

        var sql = Rewriter.Translate(tokens, this);
        using var cmd = Command(sql, vars);
        try
        {
            using var reader = cmd.ExecuteReader();
            if (reader.FieldCount > 0)
            {
                var rows = new List<object[]>();
                var declared = new string[reader.FieldCount];
                while (reader.Read())
                {
                    var row = new object[reader.FieldCount];
                    for (int i = 0; i < row.Length; i++)
                    {
                        var v = reader.GetValue(i);
                        row[i] = v is DBNull ? null : v;
                        if (declared[i] == null || (row[i] != null && declared[i] == "BLOB" && row[i] is not byte[])) declared[i] = TypeName(reader, i, row[i]);
                    }
                    rows.Add(row);
                }
                for (int i = 0; i < declared.Length; i++) declared[i] ??= TypeName(reader, i, null);
                if (declared.Any(d => d?.Trim().ToUpperInvariant() is "DECIMAL" or "NUMERIC"))
                    DeclaredTypes(sql, declared);
                if (assigned.Count > 0)
                {
                    if (rows.Count > 0)
                        for (int i = 0; i < assigned.Count && i < rows[^1].Length; i++) vars[assigned[i]] = rows[^1][i];
                    return;
                }
                var names = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToArray();
                var types = declared.Select((d, i) => TypeDesc.FromSqlName(d, rows.Select(r => r[i]))).ToArray();
                outcomes.Add(new ResultOutcome(names, types, rows));
                while (reader.NextResult()) { }
                return;
            }
            reader.Close();
            bool counted = !_noCount && first is "INSERT" or "UPDATE" or "DELETE" or "MERGE";
            outcomes.Add(new CountOutcome(Math.Max(reader.RecordsAffected, 0), counted));
        }
        catch (SqliteException e) { throw Map(e, sql); }
        catch (InvalidOperationException e)
        {
            Console.Error.WriteLine($"[sqlserver] {e.Message}\n    in: {sql.Trim()}");
            throw new SqlError(137, e.Message);
        }
    }

    int _applies;

    /// <summary>
    /// CROSS APPLY / OUTER APPLY of a table-valued function kept with CREATE FUNCTION: SQLite has
    /// no lateral join, so the function is run for each distinct argument tuple of the sources
    /// before it, its rows kept in a temp table with the arguments, and the APPLY becomes a join on
    /// those arguments.
    /// </summary>
    List<Token> ExpandApply(List<Token> tokens, Dictionary<string, object> vars)
    {
        int Next(int i) { i++; while (i < tokens.Count && tokens[i].Kind == Tok.Space) i++; return i; }
        for (int i = 0; i < tokens.Count; i++)
        {
            if (!(tokens[i].Is("CROSS") || tokens[i].Is("OUTER"))) continue;
            int apply = Next(i);
            if (apply >= tokens.Count || !tokens[apply].Is("APPLY")) continue;
            // name[.name...](args) [AS] [alias]
            int k = Next(apply);
            string name = tokens[k].Name;
            while (Next(k) < tokens.Count && tokens[Next(k)].Is(".")) { k = Next(Next(k)); name = tokens[k].Name; }
            int open = Next(k);
            if (open >= tokens.Count || !tokens[open].Is("(")) continue;
            var definition = FunctionDefinition(name);
            if (definition == null) continue;
            var args = new List<List<Token>>();
            var arg = new List<Token>();
            int depth = 0, close = open;
            for (int j = open + 1; j < tokens.Count; j++)
            {
                if (tokens[j].Is("(")) depth++;
                if (tokens[j].Is(")") && depth-- == 0) { close = j; break; }
                if (depth == 0 && tokens[j].Is(",")) { args.Add(arg); arg = new List<Token>(); continue; }
                arg.Add(tokens[j]);
            }
            args.Add(arg);
            int end = close;
            string alias = name;
            int after = Next(close);
            if (after < tokens.Count && tokens[after].Is("AS")) after = Next(after);
            if (after < tokens.Count && tokens[after].Kind is Tok.Ident or Tok.Quoted && !Parser.IsKeyword(tokens[after].Text)) { alias = tokens[after].Name; end = after; }

            // The sources before the APPLY: from its FROM at the same depth.
            int from = i - 1;
            depth = 0;
            for (; from >= 0; from--)
            {
                if (tokens[from].Is(")")) depth++;
                if (tokens[from].Is("(")) { if (depth == 0) break; depth--; }
                if (depth == 0 && tokens[from].Is("FROM")) break;
            }
            var sources = tokens.GetRange(from + 1, i - from - 1);
            var argList = string.Join(", ", args.Select(a => string.Concat(a.Select(x => x.Text))));
            var tuples = Rows(Lexer.Read("SELECT DISTINCT " + argList + " FROM ").Concat(sources).ToList(), vars);

            var (parameters, body) = Procedure(definition);
            body = System.Text.RegularExpressions.Regex.Replace(body.Trim(), @"^RETURN\s*", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Trim();
            if (body.StartsWith("(") && body.EndsWith(")")) body = body[1..^1];
            string table = $"__apply{++_applies}";
            bool created = false;
            foreach (var tuple in tuples)
            {
                var scope = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                for (int p = 0; p < parameters.Count; p++) scope[parameters[p].Name] = p < tuple.Length ? tuple[p] : null;
                using var cmd = Command(Rewriter.Translate(Lexer.Read(body), this), scope);
                using var reader = cmd.ExecuteReader();
                var columns = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToList();
                if (!created)
                {
                    Run($"CREATE TEMP TABLE \"{table}\" ({string.Join(", ", Enumerable.Range(1, args.Count).Select(a => $"__a{a}").Concat(columns.Select(c => $"\"{c}\"")))})");
                    created = true;
                }
                while (reader.Read())
                {
                    var values = tuple.Concat(Enumerable.Range(0, reader.FieldCount).Select(c => reader.IsDBNull(c) ? null : reader.GetValue(c))).ToArray();
                    Run($"INSERT INTO \"{table}\" VALUES ({string.Join(", ", values.Select((_, v) => "$v" + v))})", values.Select((v, n) => ("$v" + n, v ?? DBNull.Value)).ToArray());
                }
            }
            if (!created)
            {
                // No tuples: the function's columns come from a run with no arguments.
                using var cmd = Command(Rewriter.Translate(Lexer.Read(body), this), parameters.ToDictionary(p => p.Name, p => (object)null, StringComparer.OrdinalIgnoreCase));
                using var reader = cmd.ExecuteReader();
                Run($"CREATE TEMP TABLE \"{table}\" ({string.Join(", ", Enumerable.Range(1, args.Count).Select(a => $"__a{a}").Concat(Enumerable.Range(0, reader.FieldCount).Select(c => $"\"{reader.GetName(c)}\"")))})");
            }
            var join = (tokens[i].Is("CROSS") ? "INNER JOIN" : "LEFT JOIN") + $" temp.\"{table}\" AS \"{alias}\" ON (" +
                string.Join(" AND ", args.Select((a, n) => $"\"{alias}\".__a{n + 1} IS ({string.Concat(a.Select(x => x.Text))})")) + ") ";
            tokens = tokens.Take(i).Concat(Lexer.Read(" " + join)).Concat(tokens.Skip(end + 1)).ToList();
        }
        return tokens;
    }

    string FunctionDefinition(string name)
    {
        using var cmd = Command("SELECT definition FROM main.__procedures WHERE name = $n", null);
        cmd.Parameters.AddWithValue("$n", name);
        return cmd.ExecuteScalar() as string;
    }

    /// <summary>Runs a T-SQL query and returns its rows.</summary>
    List<object[]> Rows(List<Token> query, Dictionary<string, object> vars)
    {
        var sql = Rewriter.Translate(query, this);
        using var cmd = Command(sql, vars);
        try
        {
            using var reader = cmd.ExecuteReader();
            var rows = new List<object[]>();
            while (reader.Read())
                rows.Add(Enumerable.Range(0, reader.FieldCount).Select(c => reader.IsDBNull(c) ? null : reader.GetValue(c)).ToArray());
            return rows;
        }
        catch (SqliteException e) { throw Map(e, sql); }
    }

    /// <summary>The column's declared type; for expressions, the storage class of its first value
    /// ("" for none yet).</summary>
    static string TypeName(SqliteDataReader reader, int i, object value)
    {
        try
        {
            var name = reader.GetDataTypeName(i);
            if (value == null && name is "BLOB" or "INTEGER" or "REAL" or "TEXT") return null;
            return name;
        }
        catch (InvalidOperationException) { return null; }
    }

    /// <summary>The reader's type names lack "(p,s)": takes the columns' whole declared types from the
    /// statement, so that DECIMAL(p,s) keeps its precision and scale.</summary>
    void DeclaredTypes(string sql, string[] declared)
    {
        if (SQLitePCL.raw.sqlite3_prepare_v2(_conn.Handle, sql, out var stmt) != SQLitePCL.raw.SQLITE_OK) { stmt.Dispose(); return; }
        using (stmt)
            for (int i = 0; i < declared.Length && i < SQLitePCL.raw.sqlite3_column_count(stmt); i++)
                if (SQLitePCL.raw.sqlite3_column_decltype(stmt, i).utf8_to_string() is { } full && full.Split('(')[0].Trim().Equals(declared[i]?.Trim(), StringComparison.OrdinalIgnoreCase))
                    declared[i] = full;
    }

    static SqlError Map(SqliteException e, string sql)
    {
        var m = e.Message.Replace("SQLite Error " + e.SqliteErrorCode + ": ", "").Trim('\'', ' ', '.');
        Console.Error.WriteLine($"[sqlserver] {m}\n    in: {sql.Trim()}");
        if (m.StartsWith("no such table: ")) return new SqlError(208, $"Invalid object name '{m[15..]}'.");
        if (m.StartsWith("no such column: ")) return new SqlError(207, $"Invalid column name '{m[16..]}'.");
        if (m.StartsWith("UNIQUE constraint failed")) return new SqlError(2627, "Violation of UNIQUE KEY constraint. Cannot insert duplicate key: " + m);
        if (m.StartsWith("NOT NULL constraint failed: ")) return new SqlError(515, $"Cannot insert the value NULL into column '{m[28..]}'; column does not allow nulls.");
        if (m.Contains("already exists")) return new SqlError(2714, "There is already an object named " + m.Split(' ').ElementAtOrDefault(1) + " in the database.");
        return new SqlError(50000, m);
    }

    /// <summary>Runs a stored procedure: the built-in ones the clients call, else one that a
    /// CREATE PROCEDURE stored. args are (name or null, value, output); the answer gives each
    /// argument's value after the call.</summary>
    public (List<Outcome>, int, object[]) CallProcedure(string name, List<(string Name, object Value, bool Output)> args)
    {
        var outcomes = new List<Outcome>();
        var outValues = args.Select(a => a.Value).ToArray();
        switch (name.ToLowerInvariant())
        {
            case "sp_executesql":
            {
                var vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                for (int i = 2; i < args.Count; i++) vars[args[i].Name ?? "@p" + i] = args[i].Value;
                outcomes = RunBatch((string)args[0].Value, vars);
                for (int i = 2; i < args.Count; i++) outValues[i] = vars.GetValueOrDefault(args[i].Name ?? "@p" + i);
                return (outcomes, 0, outValues);
            }
            case "sp_set_session_context":
                _context[Convert.ToString(Arg(args, "@key", 0))] = Arg(args, "@value", 1);
                return (outcomes, 0, outValues);
            case "sp_refreshview":
            case "sp_reset_connection":
                return (outcomes, 0, outValues);
        }
        string definition;
        using (var cmd = Command("SELECT definition FROM main.__procedures WHERE name = $n", null))
        {
            cmd.Parameters.AddWithValue("$n", name);
            definition = cmd.ExecuteScalar() as string;
        }
        if (definition == null)
            return (new List<Outcome> { new ErrorOutcome(2812, 16, $"Could not find stored procedure '{name}'.") }, 0, outValues);
        var (parameters, body) = Procedure(definition);
        var scope = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        for (int i = 0; i < parameters.Count; i++)
        {
            var p = parameters[i];
            int at = args.FindIndex(a => p.Name.Equals(a.Name, StringComparison.OrdinalIgnoreCase));
            if (at < 0 && i < args.Count && args[i].Name == null) at = i;
            scope[p.Name] = at >= 0 ? args[at].Value : p.Default.Count > 0 ? Eval(p.Default, scope) : null;
        }
        _returnValue = null;
        try
        {
            foreach (var stmt in Parser.Parse(body))
                if (Exec(stmt, scope, outcomes) != Flow.Normal) break;
        }
        catch (SqlError e) { outcomes.Add(new ErrorOutcome(e.Number, 16, e.Message)); }
        for (int i = 0; i < args.Count; i++)
        {
            var p = args[i].Name != null ? parameters.FirstOrDefault(q => q.Name.Equals(args[i].Name, StringComparison.OrdinalIgnoreCase)) : i < parameters.Count ? parameters[i] : default;
            if (args[i].Output && p.Name != null) outValues[i] = scope.GetValueOrDefault(p.Name);
        }
        int status = _returnValue == null ? 0 : Convert.ToInt32(_returnValue);
        return (outcomes, status, outValues);
    }

    static object Arg(List<(string Name, object Value, bool Output)> args, string name, int position)
    {
        int at = args.FindIndex(a => name.Equals(a.Name, StringComparison.OrdinalIgnoreCase));
        return at >= 0 ? args[at].Value : position < args.Count ? args[position].Value : null;
    }

    /// <summary>Reads CREATE PROC name [(]@p type [= default] [OUTPUT], ...[)] AS body.</summary>
    static (List<(string Name, List<Token> Default)>, string) Procedure(string definition)
    {
        var tokens = Lexer.Read(definition);
        int k = 0, seen = 0;
        while (k < tokens.Count && seen < 3) { if (tokens[k].Kind != Tok.Space) seen++; k++; }
        // Parameters run to the AS outside parentheses; a list in parentheses separates at depth 1.
        int firstSig = k;
        while (firstSig < tokens.Count && tokens[firstSig].Kind == Tok.Space) firstSig++;
        int separatorDepth = firstSig < tokens.Count && tokens[firstSig].Is("(") ? 1 : 0;
        var items = new List<List<Token>>();
        var current = new List<Token>();
        int depth = 0;
        for (; k < tokens.Count; k++)
        {
            var t = tokens[k];
            if (depth == 0 && t.Is("AS")) break;
            if (t.Is("(")) { depth++; if (depth == separatorDepth) continue; }
            if (t.Is(")")) { depth--; if (depth < separatorDepth) continue; }
            if (depth == separatorDepth && t.Is(",")) { items.Add(current); current = new List<Token>(); continue; }
            if (t.Kind != Tok.Space) current.Add(t);
        }
        items.Add(current);
        var list = new List<(string, List<Token>)>();
        foreach (var item in items.Where(i => i.Count > 0 && i[0].Kind == Tok.Var))
        {
            int eq = item.FindIndex(x => x.Is("="));
            var def = eq < 0 ? new List<Token>() : item.Skip(eq + 1).Where(x => !(x.Is("OUTPUT") || x.Is("OUT") || x.Is("READONLY"))).ToList();
            list.Add((item[0].Text, def));
        }
        return (list, string.Concat(tokens.Skip(k + 1).Select(t => t.Text)));
    }
}
