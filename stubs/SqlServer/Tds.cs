// Stand-in for SQL Server (see README): the TDS protocol side. One TdsConnection a client: pre-login
// (no encryption), LOGIN7 checked against the logins in settings.json, SQL batches, RPC requests
// (sp_executesql, sp_prepexec/sp_execute, stored procedures), transaction requests and attention,
// answered with the tokens that SqlClient, Microsoft.Data.SqlClient and FreeTDS read.
using System.Buffers.Binary;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn;

public static class Tds
{
    public static readonly Encoding Unicode = new UnicodeEncoding(false, false);
    // Turkish_CI_AS: LCID 0x041F, code page 1254.
    public static readonly byte[] DefaultCollation = { 0x1F, 0x04, 0xD0, 0x00, 0x00 };

    static Tds() => Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

    public static Encoding CodePage(byte[] collation)
    {
        int lcid = collation[0] | (collation[1] << 8) | ((collation[2] & 0x0F) << 16);
        return Encoding.GetEncoding(lcid == 0x041F ? 1254 : 1252);
    }
}

public class TdsReader
{
    readonly byte[] _b;
    public int Pos;
    public TdsReader(byte[] b, int pos = 0) { _b = b; Pos = pos; }
    public bool More => Pos < _b.Length;
    public byte Byte() => _b[Pos++];
    public ushort UShort() { var v = BinaryPrimitives.ReadUInt16LittleEndian(_b.AsSpan(Pos)); Pos += 2; return v; }
    public int Int() { var v = BinaryPrimitives.ReadInt32LittleEndian(_b.AsSpan(Pos)); Pos += 4; return v; }
    public uint UInt() { var v = BinaryPrimitives.ReadUInt32LittleEndian(_b.AsSpan(Pos)); Pos += 4; return v; }
    public long Long() { var v = BinaryPrimitives.ReadInt64LittleEndian(_b.AsSpan(Pos)); Pos += 8; return v; }
    public byte[] Bytes(int n) { var v = _b.AsSpan(Pos, n).ToArray(); Pos += n; return v; }
    public string BVarChar() => Tds.Unicode.GetString(Bytes(Byte() * 2));
    public string UsVarChar() => Tds.Unicode.GetString(Bytes(UShort() * 2));
}

public class TdsWriter
{
    readonly MemoryStream _ms = new();
    public void Byte(byte v) => _ms.WriteByte(v);
    public void UShort(ushort v) { Span<byte> s = stackalloc byte[2]; BinaryPrimitives.WriteUInt16LittleEndian(s, v); _ms.Write(s); }
    public void Int(int v) { Span<byte> s = stackalloc byte[4]; BinaryPrimitives.WriteInt32LittleEndian(s, v); _ms.Write(s); }
    public void UInt(uint v) { Span<byte> s = stackalloc byte[4]; BinaryPrimitives.WriteUInt32LittleEndian(s, v); _ms.Write(s); }
    public void Long(long v) { Span<byte> s = stackalloc byte[8]; BinaryPrimitives.WriteInt64LittleEndian(s, v); _ms.Write(s); }
    public void Bytes(byte[] v) => _ms.Write(v);
    public void BVarChar(string s) { Byte((byte)s.Length); Bytes(Tds.Unicode.GetBytes(s)); }
    public void UsVarChar(string s) { UShort((ushort)s.Length); Bytes(Tds.Unicode.GetBytes(s)); }
    public int Length => (int)_ms.Length;
    public byte[] ToArray() => _ms.ToArray();
}

public class TdsConnection
{
    const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttn = 0x20;

    readonly Socket _socket;
    readonly NetworkStream _stream;
    readonly Server _server;
    Session _session;
    int _packetSize = 4096;
    uint _tdsVersion = 0x74000004;
    bool Wide => _tdsVersion >= 0x72000000;

    public TdsConnection(Socket socket, Server server)
    {
        _socket = socket;
        _stream = new NetworkStream(socket, true);
        _server = server;
    }

    public void Run()
    {
        try
        {
            while (true)
            {
                var (type, payload) = ReadMessage();
                if (payload == null) break;
                switch (type)
                {
                    case 0x12: PreLogin(); break;
                    case 0x10: if (!Login(payload)) return; break;
                    case 0x01: Batch(payload); break;
                    case 0x03: Rpc(payload); break;
                    case 0x0E: TransactionRequest(payload); break;
                    case 0x06: Attention(); break;
                    default: Log($"unsupported packet type 0x{type:X2}"); return;
                }
            }
        }
        catch (IOException) { }
        catch (Exception ex) { Log("connection failed: " + ex); }
        finally
        {
            _session?.Dispose();
            _stream.Dispose();
        }
    }

    static void Log(string s) => Console.Error.WriteLine($"[sqlserver] {s}");

    (byte, byte[]) ReadMessage()
    {
        var ms = new MemoryStream();
        byte type = 0;
        var header = new byte[8];
        while (true)
        {
            if (!ReadExactly(header)) return (0, null);
            type = header[0];
            int len = (header[2] << 8) | header[3];
            var body = new byte[len - 8];
            if (!ReadExactly(body)) return (0, null);
            ms.Write(body);
            if ((header[1] & 0x01) != 0) break;
        }
        return (type, ms.ToArray());
    }

    bool ReadExactly(byte[] buf)
    {
        int read = 0;
        while (read < buf.Length)
        {
            int n = _stream.Read(buf, read, buf.Length - read);
            if (n == 0) return false;
            read += n;
        }
        return true;
    }

    void Send(byte type, byte[] data)
    {
        int max = _packetSize - 8, offset = 0;
        byte id = 1;
        do
        {
            int n = Math.Min(max, data.Length - offset);
            var packet = new byte[n + 8];
            packet[0] = type;
            packet[1] = (byte)(offset + n >= data.Length ? 1 : 0);
            packet[2] = (byte)((n + 8) >> 8);
            packet[3] = (byte)(n + 8);
            packet[6] = id++;
            Array.Copy(data, offset, packet, 8, n);
            _stream.Write(packet);
            offset += n;
        } while (offset < data.Length);
    }

    void PreLogin()
    {
        // VERSION, ENCRYPTION (2 = not supported: the stand-in never encrypts), INSTOPT, THREADID, MARS.
        var options = new (byte Token, byte[] Data)[]
        {
            (0x00, new byte[] { 16, 0, 0x10, 0x00, 0, 0 }),
            (0x01, new byte[] { 0x02 }),
            (0x02, new byte[] { 0 }),
            (0x03, Array.Empty<byte>()),
            (0x04, new byte[] { 0 }),
        };
        var w = new TdsWriter();
        int offset = options.Length * 5 + 1;
        foreach (var (token, data) in options)
        {
            w.Byte(token);
            w.Byte((byte)(offset >> 8)); w.Byte((byte)offset);
            w.Byte((byte)(data.Length >> 8)); w.Byte((byte)data.Length);
            offset += data.Length;
        }
        w.Byte(0xFF);
        foreach (var (_, data) in options) w.Bytes(data);
        Send(0x04, w.ToArray());
    }

    bool Login(byte[] p)
    {
        _tdsVersion = Math.Min(BitConverter.ToUInt32(p, 4), 0x74000004u);
        int requested = BitConverter.ToInt32(p, 8);
        string Field(int at)
        {
            int off = BitConverter.ToUInt16(p, at), len = BitConverter.ToUInt16(p, at + 2);
            return Tds.Unicode.GetString(p, off, len * 2);
        }
        string user = Field(40);
        int poff = BitConverter.ToUInt16(p, 44), plen = BitConverter.ToUInt16(p, 46);
        var pw = new byte[plen * 2];
        for (int i = 0; i < pw.Length; i++)
        {
            byte b = (byte)(p[poff + i] ^ 0xA5);
            pw[i] = (byte)((b << 4) | (b >> 4));
        }
        string password = Tds.Unicode.GetString(pw);
        string database = Field(68);
        var w = new TdsWriter();
        if (!_server.CheckLogin(user, password))
        {
            Error(w, 18456, 14, $"Login failed for user '{user}'.");
            Done(w, 0xFD, DoneError, 0, 0);
            Send(0x04, w.ToArray());
            return false;
        }
        if (string.IsNullOrEmpty(database)) database = _server.DefaultDatabase;
        if (!_server.DatabaseExists(database))
        {
            Error(w, 4060, 11, $"Cannot open database \"{database}\" requested by the login. The login failed.");
            Error(w, 18456, 14, $"Login failed for user '{user}'.");
            Done(w, 0xFD, DoneError, 0, 0);
            Send(0x04, w.ToArray());
            return false;
        }
        _session = new Session(_server, database);
        if (requested >= 512 && requested <= 32767) _packetSize = requested;
        EnvChange(w, 1, _session.Database, "master");
        // Collation (7) and packet size (4).
        w.Byte(0xE3); w.UShort(8); w.Byte(7); w.Byte(5); w.Bytes(Tds.DefaultCollation); w.Byte(0);
        EnvChange(w, 4, _packetSize.ToString(), "4096");
        var name = "SQL Server stand-in";
        w.Byte(0xAD);
        w.UShort((ushort)(1 + 4 + 1 + name.Length * 2 + 4));
        w.Byte(1);
        w.Bytes(BitConverter.GetBytes(BinaryPrimitives.ReverseEndianness(_tdsVersion))); // big-endian here
        w.BVarChar(name);
        w.Bytes(new byte[] { 16, 0, 0x10, 0x00 });
        Done(w, 0xFD, 0, 0, 0);
        Send(0x04, w.ToArray());
        return true;
    }

    void EnvChange(TdsWriter w, byte type, string newValue, string oldValue)
    {
        w.Byte(0xE3);
        w.UShort((ushort)(1 + 1 + newValue.Length * 2 + 1 + oldValue.Length * 2));
        w.Byte(type);
        w.BVarChar(newValue);
        w.BVarChar(oldValue);
    }

    void TransactionEnv(TdsWriter w, byte type, long descriptor)
    {
        w.Byte(0xE3);
        w.UShort(1 + 1 + 8 + 1);
        w.Byte(type);
        if (type == 8) { w.Byte(8); w.Long(descriptor); w.Byte(0); }
        else { w.Byte(0); w.Byte(8); w.Long(descriptor); }
    }

    void Error(TdsWriter w, int number, byte cls, string message, string proc = "")
    {
        var server = "SQLSTANDIN";
        w.Byte(0xAA);
        w.UShort((ushort)(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + proc.Length * 2 + (Wide ? 4 : 2)));
        w.Int(number);
        w.Byte(1);
        w.Byte(cls);
        w.UsVarChar(message);
        w.BVarChar(server);
        w.BVarChar(proc);
        if (Wide) w.Int(1); else w.UShort(1);
    }

    void Done(TdsWriter w, byte token, ushort status, ushort curCmd, long rows)
    {
        w.Byte(token);
        w.UShort(status);
        w.UShort(curCmd);
        if (Wide) w.Long(rows); else w.Int((int)rows);
    }

    static int SkipAllHeaders(byte[] p)
    {
        if (p.Length < 4) return 0;
        int total = BitConverter.ToInt32(p, 0);
        return total >= 4 && total <= p.Length && total < 1024 ? total : 0;
    }

    void Batch(byte[] p)
    {
        int start = Wide ? SkipAllHeaders(p) : 0;
        string sql = Tds.Unicode.GetString(p, start, p.Length - start);
        var w = new TdsWriter();
        var outcomes = _session.RunBatch(sql, new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase));
        WriteOutcomes(w, outcomes, 0xFD);
        Done(w, 0xFD, (ushort)(outcomes.Any(o => o is ErrorOutcome) ? DoneError : 0), 0, 0);
        Send(0x04, w.ToArray());
    }

    void WriteOutcomes(TdsWriter w, List<Outcome> outcomes, byte doneToken)
    {
        foreach (var o in outcomes)
        {
            switch (o)
            {
                case ResultOutcome rs:
                    w.Byte(0x81);
                    w.UShort((ushort)rs.Types.Length);
                    for (int i = 0; i < rs.Types.Length; i++)
                    {
                        if (Wide) w.Int(0); else w.UShort(0);
                        w.UShort(0x0009);
                        rs.Types[i].WriteInfo(w);
                        w.BVarChar(rs.Names[i]);
                    }
                    foreach (var row in rs.Rows)
                    {
                        w.Byte(0xD1);
                        for (int i = 0; i < row.Length; i++) rs.Types[i].WriteValue(w, row[i]);
                    }
                    Done(w, doneToken, DoneMore | DoneCount, 0xC1, rs.Rows.Count);
                    break;
                case CountOutcome c:
                    Done(w, doneToken, (ushort)(DoneMore | (c.Counted ? DoneCount : 0)), 0xC3, c.Rows);
                    break;
                case ErrorOutcome e:
                    Error(w, e.Number, e.Class, e.Message);
                    Done(w, doneToken, DoneMore | DoneError, 0, 0);
                    break;
                case DatabaseOutcome d:
                    EnvChange(w, 1, d.NewName, d.OldName);
                    break;
                case TransactionOutcome t:
                    TransactionEnv(w, t.Type, t.Descriptor);
                    break;
            }
        }
    }

    void Attention()
    {
        var w = new TdsWriter();
        Done(w, 0xFD, DoneAttn, 0, 0);
        Send(0x04, w.ToArray());
    }

    void TransactionRequest(byte[] p)
    {
        var r = new TdsReader(p, SkipAllHeaders(p));
        ushort request = r.UShort();
        var w = new TdsWriter();
        var outcomes = request switch
        {
            5 => _session.Transaction("BEGIN"),
            7 => _session.Transaction("COMMIT"),
            8 => _session.Transaction("ROLLBACK"),
            _ => new List<Outcome>()
        };
        // COMMIT/ROLLBACK may begin the next transaction at once (fBeginXact).
        if (request is 7 or 8 && r.More)
        {
            r.BVarChar();
            if (r.More && r.Byte() != 0) outcomes.AddRange(_session.Transaction("BEGIN"));
        }
        WriteOutcomes(w, outcomes, 0xFD);
        Done(w, 0xFD, (ushort)(outcomes.Any(o => o is ErrorOutcome) ? DoneError : 0), 0, 0);
        Send(0x04, w.ToArray());
    }

    record RpcParam(string Name, TypeDesc Type, object Value, bool Output);

    void Rpc(byte[] p)
    {
        var r = new TdsReader(p, Wide ? SkipAllHeaders(p) : 0);
        var w = new TdsWriter();
        while (r.More)
        {
            string proc;
            ushort nameLen = r.UShort();
            if (nameLen == 0xFFFF)
            {
                ushort id = r.UShort();
                proc = id switch { 10 => "sp_executesql", 11 => "sp_prepare", 12 => "sp_execute", 13 => "sp_prepexec", 14 => "sp_prepexecrpc", 15 => "sp_unprepare", _ => "sp_" + id };
            }
            else proc = Tds.Unicode.GetString(r.Bytes(nameLen * 2));
            r.UShort(); // option flags
            var ps = new List<RpcParam>();
            while (r.More && r.Peek() is not (0x80 or 0xFF or 0xFE))
            {
                string name = r.BVarChar();
                byte status = r.Byte();
                var type = TypeDesc.Read(r);
                var value = type.ReadValue(r);
                ps.Add(new RpcParam(name, type, value, (status & 0x01) != 0));
            }
            RunRpc(w, proc, ps);
            if (r.More) r.Byte(); // batch separator
        }
        Send(0x04, w.ToArray());
    }

    void RunRpc(TdsWriter w, string proc, List<RpcParam> ps)
    {
        var vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        List<Outcome> outcomes;
        int returnStatus = 0;
        var outputs = new List<(int Ordinal, RpcParam Param, object Value)>();
        string Stmt(int i) => (string)ps[i].Value;
        // Parameters may come without names: they then take the names of the declaration, in order.
        void Bind(IEnumerable<RpcParam> given, string declaration)
        {
            var names = Declared(declaration);
            int k = 0;
            foreach (var q in given.ToList())
            {
                var name = string.IsNullOrEmpty(q.Name) && k < names.Count ? names[k] : q.Name;
                ps[ps.IndexOf(q)] = q with { Name = name };
                vars[name] = q.Value;
                k++;
            }
        }
        void Collect(int from)
        {
            for (int i = from; i < ps.Count; i++)
                if (ps[i].Output) outputs.Add((i, ps[i], vars.GetValueOrDefault(ps[i].Name)));
        }
        switch (proc.ToLowerInvariant())
        {
            case "sp_executesql":
                Bind(ps.Skip(2), ps.Count > 1 ? Stmt(1) : null);
                outcomes = _session.RunBatch(Stmt(0), vars);
                Collect(2);
                break;
            case "sp_prepexec":
            {
                int handle = _session.Prepare(Stmt(1), Stmt(2));
                Bind(ps.Skip(3), Stmt(1));
                outputs.Add((0, ps[0], (long)handle));
                outcomes = _session.RunBatch(Stmt(2), vars);
                Collect(3);
                break;
            }
            case "sp_prepare":
                outputs.Add((0, ps[0], (long)_session.Prepare(Stmt(1), Stmt(2))));
                outcomes = new List<Outcome>();
                break;
            case "sp_execute":
                var (declaration, sql) = _session.Prepared(Convert.ToInt32(ps[0].Value));
                Bind(ps.Skip(1), declaration);
                outcomes = _session.RunBatch(sql, vars);
                Collect(1);
                break;
            case "sp_unprepare":
                outcomes = new List<Outcome>();
                break;
            default:
            {
                var args = ps.Select(q => (q.Name, q.Value, q.Output)).ToList();
                (outcomes, returnStatus, var outValues) = _session.CallProcedure(proc, args);
                for (int i = 0; i < ps.Count; i++)
                    if (ps[i].Output) outputs.Add((i, ps[i], outValues[i]));
                break;
            }
        }
        WriteOutcomes(w, outcomes, 0xFF);
        bool failed = outcomes.Any(o => o is ErrorOutcome);
        w.Byte(0x79);
        w.Int(failed && returnStatus == 0 ? -6 : returnStatus);
        foreach (var (ordinal, param, value) in outputs)
        {
            w.Byte(0xAC);
            w.UShort((ushort)ordinal);
            w.BVarChar(param.Name);
            w.Byte(0x01);
            if (Wide) w.Int(0); else w.UShort(0);
            w.UShort(0x0009);
            var type = Answerable(param.Type);
            type.WriteInfo(w);
            type.WriteValue(w, value);
        }
        Done(w, 0xFE, (ushort)(failed ? DoneError : 0), 0xE0, 0);
    }

    /// <summary>The variable names of a parameter declaration such as "@P1 int, @P2 nvarchar(10) OUTPUT".</summary>
    static List<string> Declared(string declaration) =>
        declaration == null ? new List<string>() : Lexer.Read(declaration).Where(t => t.Kind == Tok.Var).Select(t => t.Text).ToList();

    /// <summary>The output type for a parameter type: fixed-length types are answered in their
    /// nullable form.</summary>
    static TypeDesc Answerable(TypeDesc t) => t.Type switch
    {
        0x30 => TypeDesc.Int(1), 0x34 => TypeDesc.Int(2), 0x38 => TypeDesc.Int(4), 0x7F => TypeDesc.Int(8),
        0x32 => TypeDesc.Bit(), 0x3B => TypeDesc.Float(4), 0x3E => TypeDesc.Float(8),
        0x3D or 0x3A or 0x28 or 0x29 or 0x2A or 0x2B => TypeDesc.DateTime(),
        0x3C or 0x7A or 0x6E => TypeDesc.Decimal(19, 4),
        0x23 or 0x63 or 0x1F or 0xF1 => TypeDesc.NVarChar(true),
        0x22 => TypeDesc.VarBinary(true),
        _ => t
    };
}

public static class TdsReaderExtensions
{
    public static byte Peek(this TdsReader r) { int p = r.Pos; var b = r.Byte(); r.Pos = p; return b; }
}
