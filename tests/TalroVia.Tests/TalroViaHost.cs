using System.IdentityModel.Tokens.Jwt;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Extensions.Configuration;
using TalroVia.Models;
using TalroVia.Services;
using Xunit;

namespace TalroVia.Tests;

/// <summary>
/// Starts TalroVia in this process through its own entry point, as `dotnet TalroVia.dll` would,
/// against the SQL Server and SSO stand-ins that ./test.sh starts, with the 64-bit helper
/// stand-in in an install folder of its own. Being in-process, tests can reach behind the
/// licence check the way the login does after it.
/// </summary>
public sealed class TalroViaHost
{
    public const string Url = "http://127.0.0.1:5091";
    public HttpClient Http { get; } = new() { BaseAddress = new Uri(Url) };
    public IConfiguration Configuration { get; }
    /// <summary>The repository's root: test.sh's stand-ins keep their records under its out/.</summary>
    public string Root { get; }

    public TalroViaHost()
    {
        var root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "Dorlevel.sln"))) root = Path.GetDirectoryName(root);
        Root = root;
        var kokDizin = Path.Combine(Path.GetTempPath(), "talrovia-tests", "Dorlevel");
        Directory.CreateDirectory(Path.Combine(kokDizin, "Servis"));
        Directory.CreateDirectory(Path.Combine(kokDizin, "Temelset", "MobilBildirim"));
        foreach (var pdf in Directory.GetFiles(Path.Combine(root, "012_TalroVia", "sql", "MobilBildirim")))
            File.Copy(pdf, Path.Combine(kokDizin, "Temelset", "MobilBildirim", Path.GetFileName(pdf)), true);
        var x64 = Path.Combine(kokDizin, "Servis", "x64");
        if (!Directory.Exists(x64))
            Directory.CreateSymbolicLink(x64, Path.Combine(root, "stubs", "RestService64", "bin", "Debug", "net10.0"));

        // The application name tells MVC where the controllers are, since this process's entry
        // assembly is the test host's.
        var args = new[] { "--applicationName=TalroVia", $"--Kestrel:EndPoints:Https:Url={Url}", $@"--Registry:Software\WOW6432Node\Dorlevel\9.0:KokDizin={kokDizin}" };
        Configuration = new ConfigurationBuilder().AddJsonFile(Path.Combine(AppContext.BaseDirectory, "appsettings.json")).AddCommandLine(args).Build();
        new Thread(() => typeof(TokenService).Assembly.EntryPoint.Invoke(null, new object[] { args })) { IsBackground = true }.Start();
        for (var until = DateTime.Now.AddSeconds(60); ; Thread.Sleep(250))
        {
            try
            {
                if (Http.GetAsync("api/v1/Version").Result.IsSuccessStatusCode) break;
            }
            catch (AggregateException) when (DateTime.Now < until)
            {
            }
            if (DateTime.Now > until) throw new TimeoutException("TalroVia did not start");
        }
    }

    /// <summary>The login blob the mobile app sends: AuthInfo as JSON, encrypted by LogoCrypt.</summary>
    public static string AuthBlob(string password = "Demo.1234") =>
        LogoCrypt.GenerateKey(JsonSerializer.Serialize(new { UserName = "demo", Password = password, IdmUserName = "demo@example.com", IdmUserId = "idm-demo-1", Lang = "ENUS" }));

    public static object Company(string id = "DORLEVELTEST", string branch = "0") =>
        new { id, name = id, branches = new[] { new { id = branch, name = branch } } };

    public JsonNode Post(string path, object body, string token = null) => Send(HttpMethod.Post, path, JsonContent.Create(body), token);

    public JsonNode Get(string path, string token = null) => Send(HttpMethod.Get, path, null, token);

    private JsonNode Send(HttpMethod method, string path, HttpContent content, string token)
    {
        var request = new HttpRequestMessage(method, path) { Content = content };
        if (token != null) request.Headers.Authorization = new("Bearer", token);
        var response = Http.SendAsync(request).Result;
        Assert.Equal(200, (int)response.StatusCode);
        return JsonNode.Parse(response.Content.ReadAsStringAsync().Result);
    }

    /// <summary>
    /// A session in DORLEVELTEST branch 0 as AuthService opens one once the licence check has
    /// passed: the user logs in without a company first (which links the IDM user), then
    /// OAuthManager logs the session in and TokenService mints its token.
    /// </summary>
    public (AuthInfo Auth, LoginResultInfo Login) OpenSession()
    {
        Assert.True((bool)Post("api/v1/Login", new { auth = AuthBlob(), lang = "ENUS" })["result"]);
        var auth = new AuthInfo
        {
            UserName = "demo", Password = "Demo.1234", IdmUserName = "demo@example.com", IdmUserId = "idm-demo-1", Lang = "ENUS",
            Company = new Company { Id = "DORLEVELTEST", Name = "DORLEVELTEST", Branches = new List<Branch> { new() { Id = "0", Name = "0" } } }
        };
        Assert.True(OAuthManager.Self.LogIn(auth).Result);
        return (auth, NewToken(auth));
    }

    /// <summary>
    /// A token from TokenService made the session's current one. Tokens carry whole seconds, so
    /// the next second is awaited to keep each token distinct from the last.
    /// </summary>
    public LoginResultInfo NewToken(AuthInfo auth)
    {
        Thread.Sleep(1000 - DateTime.Now.Millisecond + 10);
        var token = new TokenService(Configuration).GenerateToken(new GenerateTokenRequest { Username = auth.IdmUserName, Lang = auth.Lang }).Result;
        var login = new LoginResultInfo { Token = token.Token, expireDate = token.TokenExpireDate, refreshToken = token.RefreshToken, refreshExpireDate = token.RefreshExpireDate };
        OAuthManager.Self.UpdateLoginResultInfo(auth, login);
        return login;
    }

    public static string Code(JsonNode answer) => answer["messages"]?[0]?["code"]?.ToString();

    /// <summary>The text pdftotext reads from a report's base64 PDF.</summary>
    public static string PdfText(JsonNode answer)
    {
        var file = Path.GetTempFileName();
        File.WriteAllBytes(file, Convert.FromBase64String((string)answer["data"][0]["reportData"]));
        var pdftotext = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("pdftotext", $"-layout {file} -") { RedirectStandardOutput = true });
        var text = pdftotext.StandardOutput.ReadToEnd();
        pdftotext.WaitForExit();
        return text;
    }
}

[CollectionDefinition("TalroVia")]
public class TalroViaCollection : ICollectionFixture<TalroViaHost>
{
}
