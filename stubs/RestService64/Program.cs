// Stand-in for the vendor's 64-bit helper DorlevelRestService64.exe (see README), which TalroVia
// starts once per session with the arguments "PORT <n>" and calls over HTTP on 127.0.0.1. It answers
// from what it is sent and what the SQL Server stand-in holds: the session context of a user in a
// company branch, the user's program rights, the language texts, and work flow approvals.
using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Text.Json;
using Microsoft.Data.SqlClient;

var port = args.Length > 1 && args[0] == "PORT" ? args[1] : "6162";
// TalroVia checks the helper's health 200 ms after starting it, so it listens at once.
var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
var connectionString = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "settings.json"))).RootElement.GetProperty("ConnectionString").GetString();
var routes = new Dictionary<string, Func<HttpListenerRequest, object>>(StringComparer.OrdinalIgnoreCase);

object Answer(object data) => new { IsSuccess = true, DataJson = JsonSerializer.Serialize(data) };
object Refuse(string why) => new { IsSuccess = false, ErrorDescription = why, ErrorCode = "1" };

List<Dictionary<string, object>> Query(string database, string sql, params (string, object)[] ps)
{
    var builderCs = new SqlConnectionStringBuilder(connectionString) { InitialCatalog = database };
    using var connection = new SqlConnection(builderCs.ConnectionString);
    connection.Open();
    using var cmd = new SqlCommand(sql, connection);
    foreach (var (name, value) in ps) cmd.Parameters.AddWithValue(name, value ?? DBNull.Value);
    using var reader = cmd.ExecuteReader();
    var rows = new List<Dictionary<string, object>>();
    while (reader.Read())
        rows.Add(Enumerable.Range(0, reader.FieldCount).ToDictionary(reader.GetName, i => reader.IsDBNull(i) ? null : reader.GetValue(i), StringComparer.OrdinalIgnoreCase));
    return rows;
}

JsonElement Body(HttpListenerRequest request) => JsonSerializer.Deserialize<JsonElement>(request.InputStream);

NameValueCollection Form(HttpListenerRequest request)
{
    using var reader = new StreamReader(request.InputStream, Encoding.UTF8);
    return System.Web.HttpUtility.ParseQueryString(reader.ReadToEnd());
}

string Text(JsonElement e, string name) =>
    e.EnumerateObject().FirstOrDefault(p => p.Name.Equals(name, StringComparison.OrdinalIgnoreCase)).Value is { ValueKind: not JsonValueKind.Undefined } v
        ? (v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText()) : null;

routes["HealthCheck"] = _ => "DorlevelRestService64 is running";

// The user's session in a company branch: the user's record in DORLEVEL..TBLKULLANP_ALL and
// the branch in DORLEVEL..TBLSUBELER_ALL.
routes["GetNetContextInfo"] = request =>
{
    var form = Form(request);
    string company = form["Company"], branch = form["BranchCode"], ssoUserId = form["SSOUserId"];
    var user = Query("DORLEVEL", @"SELECT K.KULLANICI_NO, K.KULLANICI_ADI, K.GRUPKODU, K.ISLETME_KODU, S.MERKEZMI
        FROM TBLKULLANP_ALL K LEFT OUTER JOIN TBLSUBELER_ALL S ON (S.SIRKET = K.SIRKET AND S.SUBE_KODU = K.SUBE_KODU)
        WHERE K.SIRKET = @SIRKET AND K.SUBE_KODU = @SUBE AND K.SSOUSERID = @SSO AND K.AKTIF = 'E'",
        ("@SIRKET", company), ("@SUBE", int.Parse(branch)), ("@SSO", int.Parse(ssoUserId))).FirstOrDefault();
    if (user == null)
        return Refuse($"The user {ssoUserId} has no account in {company} branch {branch}.");
    var session = new
    {
        Company = company,
        BranchCode = int.Parse(branch),
        NetUserId = Convert.ToInt32(user["KULLANICI_NO"]),
        GroupCode = Convert.ToInt32(user["GRUPKODU"])
    };
    return Answer(new
    {
        UserId = int.Parse(ssoUserId),
        BranchId = session.BranchCode,
        UserName = (string)user["KULLANICI_ADI"],
        DbName = company,
        BasisClassHandle = Environment.ProcessId,
        PID = Environment.ProcessId,
        DorlevelProgramId = 9,
        LoginDate = DateTime.Now,
        DorlevelUserId = session.NetUserId,
        Dorlevel_UserGrp = session.GroupCode,
        IsletmeKodu = Convert.ToInt32(user["ISLETME_KODU"]),
        CariKulTipi = 0,
        Log_Tutulacak = "H",
        MuhKulTip = 0,
        WorkPlaceVarMi = false,
        IleriGuvenlikSistemi = "H",
        LanguageId = 0,
        Merkezmi = (string)user["MERKEZMI"] == "E",
        EsnekYapVarMi = false,
        NetKey = Guid.NewGuid().ToString(),
        NetSessionInfoJson = JsonSerializer.Serialize(session)
    });
};

// The texts asked for ("id#module" keys) in one language, from DORLEVEL..TBLDILMESAJ.
routes["GetLanguages"] = request =>
{
    var body = Body(request);
    var language = int.Parse(Text(body, "Dorlevel_Dil"));
    var wanted = JsonSerializer.Deserialize<string[]>(Text(body, "LanguagesList") ?? "[]").ToHashSet();
    var texts = new Dictionary<string, string>();
    foreach (var row in Query("DORLEVEL", "SELECT MESAJNO, MODUL, METIN FROM TBLDILMESAJ WHERE DIL = @DIL", ("@DIL", language)))
    {
        var key = $"{row["MESAJNO"]}#{row["MODUL"]}";
        if (wanted.Count == 0 || wanted.Contains(key)) texts[key] = (string)row["METIN"];
    }
    return Answer(texts);
};

// The rights of the session's user group for each (module, program) pair asked, from the
// company's TBLKULLANYETKI.
routes["UserAuth"] = request =>
{
    var body = Body(request);
    var session = JsonDocument.Parse(Text(body, "NetSessionInfoJson")).RootElement;
    var pairs = JsonSerializer.Deserialize<int[][]>(Text(body, "ModuleProgramNoPairs"));
    var rights = Query(session.GetProperty("Company").GetString(), "SELECT MODULNO, PROGRAMNO, EKLE, OKU, DEGISTIR, SIL FROM TBLKULLANYETKI WHERE GRUPKODU = @GRUP",
        ("@GRUP", session.GetProperty("GroupCode").GetInt32()));
    bool Has(Dictionary<string, object> row, string column) => row != null && (string)row[column] == "E";
    var list = pairs.Select(p =>
    {
        var row = rights.FirstOrDefault(r => Convert.ToInt32(r["MODULNO"]) == p[0] && Convert.ToInt32(r["PROGRAMNO"]) == p[1]);
        return new { ModuleNo = p[0], ProgramNo = p[1], Create = Has(row, "EKLE"), Read = Has(row, "OKU"), Update = Has(row, "DEGISTIR"), Delete = Has(row, "SIL") };
    }).ToArray();
    return new { IsSuccess = true, ProgramRightList = list };
};

// Approves (O) or denies (R) a work flow step of the session's user, in the company's WORKFLOWTRA.
routes["ChangeWorkFlowStatus"] = request =>
{
    var body = Body(request);
    var session = JsonDocument.Parse(Text(body, "NetSessionInfoJson")).RootElement;
    var id = int.Parse(Text(body, "WorkFlowTraInckeyno"));
    // The process type comes by name (wf64ProOnay, wf64ProRed) or by number (1, 2).
    var processType = Text(body, "ProcessType");
    var state = processType switch { "1" or "wf64ProOnay" => "O", "2" or "wf64ProRed" => "R", _ => null };
    if (state != null)
        Query(session.GetProperty("Company").GetString(),
            "UPDATE WORKFLOWTRA SET DURUMU = @DURUM, SONACIKLAMA = @ACIKLAMA, CIKISZAMANI = GETDATE() WHERE INCKEYNO = @ID AND KULLANICINO = @KULLANICI AND DURUMU = 'B'; SELECT @@ROWCOUNT N",
            ("@DURUM", state), ("@ACIKLAMA", Text(body, "Description")), ("@ID", id), ("@KULLANICI", session.GetProperty("NetUserId").GetInt32()));
    return new { NetSessionInfoJson = Text(body, "NetSessionInfoJson"), WorkFlowTraInckeyno = id, ProcessType = processType, Description = Text(body, "Description") };
};

while (true)
{
    var context = listener.GetContext();
    object answer;
    try
    {
        answer = routes.TryGetValue(context.Request.Url.AbsolutePath.Trim('/'), out var route) ? route(context.Request) : null;
        context.Response.StatusCode = answer == null ? 404 : 200;
    }
    catch (Exception ex)
    {
        answer = Refuse(ex.Message);
        context.Response.StatusCode = 500;
    }
    var bytes = Encoding.UTF8.GetBytes(answer is string text ? text : JsonSerializer.Serialize(answer));
    context.Response.ContentType = answer is string ? "text/plain" : "application/json";
    context.Response.OutputStream.Write(bytes);
    context.Response.Close();
}
