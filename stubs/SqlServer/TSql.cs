// Stand-in for SQL Server (see README): reads the T-SQL that the project's code sends, splits a batch
// into statements and control flow, and rewrites the parts that SQLite lacks.
using System.Text;

namespace SqlServerStandIn;

public enum Tok { Space, Str, Ident, Quoted, Var, Num, Punct }

public record Token(Tok Kind, string Text)
{
    public bool Is(string word) => (Kind == Tok.Ident || Kind == Tok.Punct) && Text.Equals(word, StringComparison.OrdinalIgnoreCase);
    public string Upper => Text.ToUpperInvariant();
    /// <summary>The name without brackets or quotes.</summary>
    public string Name => Kind == Tok.Quoted ? Text[1..^1] : Text;
}

public static class Lexer
{
    public static List<Token> Read(string sql)
    {
        var list = new List<Token>();
        int i = 0;
        while (i < sql.Length)
        {
            char c = sql[i];
            int start = i;
            if (char.IsWhiteSpace(c))
            {
                while (i < sql.Length && char.IsWhiteSpace(sql[i])) i++;
                list.Add(new Token(Tok.Space, sql[start..i]));
            }
            else if (c == '-' && At(sql, i + 1) == '-')
            {
                while (i < sql.Length && sql[i] != '\n') i++;
                list.Add(new Token(Tok.Space, " "));
            }
            else if (c == '/' && At(sql, i + 1) == '*')
            {
                int end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                i = end < 0 ? sql.Length : end + 2;
                list.Add(new Token(Tok.Space, " "));
            }
            else if (c == '\'' || ((c == 'N' || c == 'n') && At(sql, i + 1) == '\''))
            {
                // N'..' is the same string to SQLite.
                if (c != '\'') { i++; start = i; }
                i++;
                while (i < sql.Length)
                {
                    if (sql[i] == '\'' && At(sql, i + 1) == '\'') i += 2;
                    else if (sql[i] == '\'') { i++; break; }
                    else i++;
                }
                list.Add(new Token(Tok.Str, sql[start..i]));
            }
            else if (c == '[' || c == '"')
            {
                char close = c == '[' ? ']' : '"';
                i++;
                while (i < sql.Length && sql[i] != close) i++;
                i = Math.Min(i + 1, sql.Length);
                list.Add(new Token(Tok.Quoted, sql[start..i]));
            }
            else if (c == '@')
            {
                i++;
                if (At(sql, i) == '@') i++;
                while (i < sql.Length && IsWordChar(sql[i])) i++;
                list.Add(new Token(Tok.Var, sql[start..i]));
            }
            else if (char.IsDigit(c) || (c == '.' && char.IsDigit(At(sql, i + 1))))
            {
                while (i < sql.Length && (char.IsDigit(sql[i]) || sql[i] == '.')) i++;
                if (i < sql.Length && (sql[i] == 'e' || sql[i] == 'E') && (char.IsDigit(At(sql, i + 1)) || At(sql, i + 1) == '-' || At(sql, i + 1) == '+'))
                {
                    i += 2;
                    while (i < sql.Length && char.IsDigit(sql[i])) i++;
                }
                list.Add(new Token(Tok.Num, sql[start..i]));
            }
            else if (IsWordChar(c))
            {
                while (i < sql.Length && IsWordChar(sql[i])) i++;
                list.Add(new Token(Tok.Ident, sql[start..i]));
            }
            else
            {
                string two = i + 1 < sql.Length ? sql.Substring(i, 2) : "";
                int len = two is "<=" or ">=" or "<>" or "!=" or "||" or "!<" or "!>" ? 2 : 1;
                i += len;
                list.Add(new Token(Tok.Punct, sql.Substring(start, len)));
            }
        }
        return list;
    }

    static char At(string s, int i) => i < s.Length ? s[i] : '\0';
    static bool IsWordChar(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '#' || c == '$';

    /// <summary>Splits a script at lines that hold only GO.</summary>
    public static IEnumerable<string> Batches(string script)
    {
        var sb = new StringBuilder();
        foreach (var line in script.Split('\n'))
        {
            if (line.Trim().Equals("GO", StringComparison.OrdinalIgnoreCase))
            {
                yield return sb.ToString();
                sb.Clear();
            }
            else sb.Append(line).Append('\n');
        }
        if (sb.ToString().Trim().Length > 0) yield return sb.ToString();
    }
}

public abstract record Stmt;
public record SqlStmt(List<Token> Tokens) : Stmt;
public record IfStmt(List<Token> Condition, Stmt Then, Stmt Else) : Stmt;
public record WhileStmt(List<Token> Condition, Stmt Body) : Stmt;
public record BlockStmt(List<Stmt> Body) : Stmt;
public record TryStmt(BlockStmt Try, BlockStmt Catch) : Stmt;
public record DeclareStmt(List<(string Name, List<Token> Type, List<Token> Init)> Vars) : Stmt;
public record SetVarStmt(string Name, List<Token> Expr) : Stmt;
public record NoOpStmt(string What) : Stmt;
public record TranStmt(string Kind) : Stmt;
public record UseStmt(string Database) : Stmt;
public record ReturnStmt(List<Token> Expr) : Stmt;
public record ExecStmt(string Procedure, List<(string Name, List<Token> Value, bool Output)> Args) : Stmt;
public record CreateProcStmt(string Name, string Definition) : Stmt;
public record RaiseStmt(List<Token> Args) : Stmt;

/// <summary>Turns a batch's tokens into statements, following T-SQL's rule that a statement may
/// end without a semicolon where the next one begins.</summary>
public class Parser
{
    static readonly HashSet<string> Starters = new(StringComparer.OrdinalIgnoreCase)
    {
        "SELECT", "INSERT", "UPDATE", "DELETE", "SET", "DECLARE", "IF", "BEGIN", "EXEC", "EXECUTE", "CREATE",
        "DROP", "ALTER", "PRINT", "RETURN", "USE", "COMMIT", "ROLLBACK", "TRUNCATE", "WHILE", "WITH", "MERGE",
        "RAISERROR", "THROW"
    };

    static readonly HashSet<string> Keywords = new(StringComparer.OrdinalIgnoreCase)
    { "WHERE", "JOIN", "INNER", "LEFT", "RIGHT", "FULL", "CROSS", "OUTER", "ON", "GROUP", "ORDER", "HAVING", "UNION", "EXCEPT", "INTERSECT", "WITH", "OPTION", "FOR" };

    public static bool IsKeyword(string word) => Keywords.Contains(word) || Starters.Contains(word);

    readonly List<Token> _t;
    int _p;
    readonly string _text;

    public Parser(string sql)
    {
        _text = sql;
        _t = Lexer.Read(sql).Where(t => t.Kind != Tok.Space || t.Text.Length > 0).ToList();
    }

    public static List<Stmt> Parse(string sql)
    {
        var parser = new Parser(sql);
        var list = new List<Stmt>();
        // A batch may begin with a procedure call without EXEC.
        var head = parser.Peek();
        if (head?.Kind == Tok.Ident && head.Text.StartsWith("sp_", StringComparison.OrdinalIgnoreCase))
            list.Add(parser.Exec(skipKeyword: false));
        while (true)
        {
            parser.SkipSpace();
            if (parser._p >= parser._t.Count) break;
            list.Add(parser.Statement());
        }
        return list;
    }

    Token Peek(int ahead = 0)
    {
        int p = _p, seen = 0;
        while (p < _t.Count)
        {
            if (_t[p].Kind != Tok.Space && !_t[p].Is(";"))
            {
                if (seen == ahead) return _t[p];
                seen++;
            }
            p++;
        }
        return null;
    }

    void SkipSpace()
    {
        while (_p < _t.Count && (_t[_p].Kind == Tok.Space || _t[_p].Is(";"))) _p++;
    }

    Token Next()
    {
        SkipSpace();
        return _p < _t.Count ? _t[_p++] : null;
    }

    bool NextIs(string word) => Peek()?.Is(word) == true;

    Stmt Statement()
    {
        SkipSpace();
        var first = _t[_p];
        string kw = first.Kind == Tok.Ident ? first.Upper : "";
        switch (kw)
        {
            case "IF":
            {
                Next();
                var cond = Collect(condition: true);
                var then = Statement();
                Stmt els = null;
                if (NextIs("ELSE")) { Next(); els = Statement(); }
                return new IfStmt(cond, then, els);
            }
            case "WHILE":
            {
                Next();
                var cond = Collect(condition: true);
                return new WhileStmt(cond, Statement());
            }
            case "BEGIN":
            {
                var second = Peek(1);
                if (second != null && (second.Is("TRAN") || second.Is("TRANSACTION") || second.Is("DISTRIBUTED")))
                {
                    Collect();
                    return new TranStmt("BEGIN");
                }
                Next();
                if (NextIs("TRY"))
                {
                    Next();
                    var tryBlock = Block("TRY");
                    Next(); // BEGIN
                    Next(); // CATCH
                    return new TryStmt(tryBlock, Block("CATCH"));
                }
                return Block(null);
            }
            case "COMMIT":
            case "ROLLBACK":
                Collect();
                return new TranStmt(kw);
            case "DECLARE":
                return Declare();
            case "SET":
            {
                Next();
                var target = Peek();
                if (target?.Kind == Tok.Var && !target.Text.StartsWith("@@"))
                {
                    Next();
                    var op = Next(); // = (or += style, taken as =)
                    var expr = Collect();
                    if (op.Text != "=")
                        expr = new List<Token> { target, new(Tok.Space, " "), new(Tok.Punct, op.Text.TrimEnd('=')), new(Tok.Punct, "(") }.Concat(expr).Append(new(Tok.Punct, ")")).ToList();
                    return new SetVarStmt(target.Text, expr);
                }
                var rest = Collect();
                return new NoOpStmt("SET " + string.Concat(rest.Select(t => t.Text)).Trim());
            }
            case "USE":
            {
                Next();
                return new UseStmt(Next().Name);
            }
            case "RETURN":
            {
                Next();
                return new ReturnStmt(Collect(returnExpr: true));
            }
            case "PRINT":
                Next();
                Collect();
                return new NoOpStmt("PRINT");
            case "RAISERROR":
            case "THROW":
                Next();
                return new RaiseStmt(Collect());
            case "EXEC":
            case "EXECUTE":
                return Exec();
            case "CREATE":
            case "ALTER":
            {
                var second = Peek(1);
                if (second != null && (second.Is("PROC") || second.Is("PROCEDURE") || second.Is("FUNCTION") || second.Is("VIEW") || second.Is("TRIGGER")))
                {
                    // The definition runs to the end of the batch.
                    int start = _p;
                    _p = _t.Count;
                    var tokens = _t.GetRange(start, _t.Count - start);
                    if (second.Is("PROC") || second.Is("PROCEDURE") || second.Is("FUNCTION"))
                    {
                        // Procedures and functions are kept by name, without a schema (dbo.X is X).
                        var sig = tokens.Where(t => t.Kind != Tok.Space).Skip(2).ToList();
                        int n = 0;
                        while (n + 2 < sig.Count && sig[n + 1].Is(".")) n += 2;
                        return new CreateProcStmt(sig[n].Name, string.Concat(tokens.Select(t => t.Text)));
                    }
                    return new SqlStmt(tokens);
                }
                return new SqlStmt(Collect());
            }
            default:
                return new SqlStmt(Collect());
        }
    }

    BlockStmt Block(string endWord)
    {
        var body = new List<Stmt>();
        while (true)
        {
            SkipSpace();
            if (_p >= _t.Count) break;
            if (_t[_p].Is("END"))
            {
                _p++;
                if (endWord != null && NextIs(endWord)) Next();
                break;
            }
            body.Add(Statement());
        }
        return new BlockStmt(body);
    }

    DeclareStmt Declare()
    {
        Next();
        var vars = new List<(string, List<Token>, List<Token>)>();
        while (true)
        {
            var name = Next();
            if (NextIs("AS")) Next();
            var type = new List<Token>();
            var init = new List<Token>();
            int depth = 0;
            var target = type;
            SkipSpace();
            while (_p < _t.Count)
            {
                var t = _t[_p];
                if (depth == 0 && (t.Is(",") || t.Is(";"))) break;
                if (depth == 0 && t.Kind == Tok.Ident && Starters.Contains(t.Text) && target == type && type.Count > 0) break;
                if (depth == 0 && target == init && t.Kind == Tok.Ident && Starters.Contains(t.Text) && !t.Is("SELECT")) break;
                if (depth == 0 && target == init && t.Is("SELECT") && init.Any(x => x.Kind != Tok.Space)) break;
                if (t.Is("(")) depth++;
                if (t.Is(")")) depth--;
                if (depth == 0 && t.Is("=") && target == type) { target = init; _p++; continue; }
                target.Add(t);
                _p++;
            }
            vars.Add((name.Text, type, init));
            if (_p < _t.Count && _t[_p].Is(",")) { _p++; continue; }
            break;
        }
        return new DeclareStmt(vars);
    }

    ExecStmt Exec(bool skipKeyword = true)
    {
        if (skipKeyword) Next();
        var tokens = Collect();
        var sig = tokens.Where(t => t.Kind != Tok.Space).ToList();
        // EXEC @ret = proc ...: the return value is not kept.
        int i = 0;
        if (sig.Count > 2 && sig[0].Kind == Tok.Var && sig[1].Is("=")) i = 2;
        var name = new StringBuilder();
        while (i < sig.Count && (sig[i].Kind is Tok.Ident or Tok.Quoted || sig[i].Is(".")))
        {
            name.Append(sig[i].Is(".") ? "." : sig[i].Name);
            i++;
        }
        var args = new List<(string, List<Token>, bool)>();
        var current = new List<Token>();
        int depth = 0;
        for (; i <= sig.Count; i++)
        {
            if (i == sig.Count || (depth == 0 && sig[i].Is(",")))
            {
                if (current.Count > 0)
                {
                    string argName = null;
                    if (current.Count > 1 && current[0].Kind == Tok.Var && current[1].Is("="))
                    {
                        argName = current[0].Text;
                        current = current.Skip(2).ToList();
                    }
                    bool output = current.Count > 1 && (current[^1].Is("OUTPUT") || current[^1].Is("OUT"));
                    if (output) current.RemoveAt(current.Count - 1);
                    args.Add((argName, Spaced(current), output));
                }
                current = new List<Token>();
                continue;
            }
            if (sig[i].Is("(")) depth++;
            if (sig[i].Is(")")) depth--;
            current.Add(sig[i]);
        }
        return new ExecStmt(name.ToString().Split('.').Last(), args);
    }

    static List<Token> Spaced(List<Token> tokens)
    {
        var list = new List<Token>();
        foreach (var t in tokens) { list.Add(t); list.Add(new Token(Tok.Space, " ")); }
        return list;
    }

    /// <summary>Takes the tokens of one statement (or of a condition) up to where the next begins.</summary>
    List<Token> Collect(bool condition = false, bool returnExpr = false)
    {
        SkipSpace();
        var list = new List<Token>();
        int depth = 0, caseDepth = 0;
        string first = null;
        bool insertHasBody = false, updateHasSet = false, cteHasSelect = false;
        Token prev = null;
        while (_p < _t.Count)
        {
            var t = _t[_p];
            if (depth == 0 && t.Is(";")) { _p++; break; }
            if (t.Is("(")) depth++;
            else if (t.Is(")")) depth--;
            if (t.Kind == Tok.Ident && depth == 0)
            {
                string w = t.Upper;
                if (w == "CASE") caseDepth++;
                else if (w == "END" && caseDepth > 0) caseDepth--;
                else if ((w == "END" || w == "ELSE") && caseDepth == 0 && list.Count > 0) break;
                else if (caseDepth == 0 && list.Count > 0 && Starters.Contains(w) && IsBoundary(w, first, prev, insertHasBody, updateHasSet, cteHasSelect))
                    break;
                if (returnExpr && list.Count == 0 && Starters.Contains(w) && w != "SELECT") break;
                if (first == null) first = w;
                if (first == "INSERT" && (w == "VALUES" || w == "SELECT")) insertHasBody = true;
                if (first == "UPDATE" && w == "SET") updateHasSet = true;
                if (first == "WITH" && w == "SELECT") cteHasSelect = true;
            }
            else if (first == null && t.Kind != Tok.Space) first = "";
            if (condition && depth == 0 && t.Kind == Tok.Ident && Starters.Contains(t.Text) && !t.Is("SELECT") && list.Count > 0) break;
            list.Add(t);
            if (t.Kind != Tok.Space) prev = t;
            _p++;
        }
        return list;

        bool IsBoundary(string w, string firstWord, Token before, bool insertBody, bool updateSet, bool cteSelect)
        {
            string prevWord = before?.Upper ?? "";
            switch (w)
            {
                case "SELECT":
                    if (prevWord is "UNION" or "ALL" or "EXCEPT" or "INTERSECT" or "(" or "AS") return false;
                    if (firstWord == "INSERT" && !insertBody) return false;
                    if (firstWord == "WITH" && !cteSelect) return false;
                    if (condition) return true;
                    return true;
                case "SET":
                    return !(firstWord == "UPDATE" && !updateSet);
                case "UPDATE":
                case "DELETE":
                    return prevWord != "ON" && prevWord != "FOR";
                case "DROP":
                case "ALTER":
                case "CREATE":
                    return firstWord != "ALTER";
                case "WITH":
                    return Peek(0) != null && PeekAfterCurrentIsIdent();
                default:
                    return true;
            }
        }

        bool PeekAfterCurrentIsIdent()
        {
            int p = _p + 1;
            while (p < _t.Count && _t[p].Kind == Tok.Space) p++;
            return p < _t.Count && _t[p].Kind is Tok.Ident or Tok.Quoted && !_t[p].Is("NOLOCK");
        }
    }
}
