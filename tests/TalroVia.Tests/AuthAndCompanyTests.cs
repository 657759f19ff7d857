using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using Microsoft.IdentityModel.Tokens;
using TalroVia.Helpers;
using TalroVia.Models;
using TalroVia.Services;
using Xunit;
using static TalroVia.Tests.TalroViaHost;

namespace TalroVia.Tests;

[Collection("TalroVia")]
public class AuthAndCompanyTests
{
    private readonly TalroViaHost _host;

    public AuthAndCompanyTests(TalroViaHost host) => _host = host;

    [Fact]
    public void Version_NamesTheErpVersionTheSsoServiceHolds()
    {
        var answer = _host.Get("api/v1/Version");
        Assert.True((bool)answer["result"]);
        Assert.Equal("9.0", (string)answer["data"][0]["erp"]["version"]);
    }

    [Fact]
    public void Login_WithoutCompany_VerifiesTheUserAndListsTheActiveBranchesOfTheirCompanies()
    {
        var answer = _host.Post("api/v1/Login", new { auth = AuthBlob(), lang = "ENUS" });

        Assert.True((bool)answer["result"]);
        var company = answer["data"][0]["companies"].AsArray().Single();
        Assert.Equal("DORLEVELTEST", (string)company["id"]);
        Assert.Equal(new[] { "0 - Merkez", "1 - İzmir Şube" }, company["branches"].AsArray().Select(b => (string)b["name"]));
    }

    [Fact]
    public void Login_FailsWithTheCodeTheCodeDefines()
    {
        var wrongPassword = _host.Post("api/v1/Login", new { auth = AuthBlob("wrong"), lang = "ENUS" });
        Assert.Equal("101", Code(wrongPassword));
        Assert.Equal("The user name or password is wrong.", (string)wrongPassword["messages"][0]["message"]);

        var notFromTheApp = _host.Post("api/v1/Login", new { auth = "bm90IGEgYmxvYg==", lang = "ENUS" });
        Assert.Equal("101", Code(notFromTheApp));
        Assert.Contains("İstek güvenilir bir uygulamadan gelmiyor", (string)notFromTheApp["messages"][0]["message"]);
    }

    [Fact]
    public void Login_WithCompany_IsStoppedByTheRefusedLicence()
    {
        var answer = _host.Post("api/v1/Login", new { auth = AuthBlob(), lang = "ENUS", company = Company() });
        Assert.Equal("105", Code(answer));
        Assert.Equal("Your subscription has ended.", (string)answer["messages"][0]["message"]);
    }

    [Fact]
    public void Session_ListsCompaniesAndCompanyInfoAndEndsWithLogout()
    {
        var (_, login) = _host.OpenSession();

        var companies = _host.Get("api/v1/Companies", login.Token);
        Assert.Equal("DORLEVELTEST", (string)companies["data"][0]["id"]);

        var info = _host.Get("api/v1/CompanyInfo", login.Token);
        Assert.True((bool)info["result"]);
        Assert.Contains("DORLEVELTEST", info.ToJsonString());
        Assert.Contains("TR000000000000000000001234", info.ToJsonString());

        Assert.True((bool)_host.Get("api/v1/Logout", login.Token)["result"]);
        var afterLogout = _host.Get("api/v1/Companies", login.Token);
        Assert.Equal("101", Code(afterLogout));
        Assert.Equal("Your session is not valid, please sign in again.", (string)afterLogout["messages"][0]["message"]);
    }

    [Fact]
    public void Session_WaitsForA64BitHelperThatIsSlowToListen()
    {
        var x64 = Path.Combine(Path.GetTempPath(), "talrovia-tests", "Dorlevel", "Servis", "x64");
        var helper = new DirectoryInfo(x64).LinkTarget;
        var slow = Directory.CreateTempSubdirectory().FullName;
        var exe = Path.Combine(slow, "DorlevelRestService64.exe");
        File.WriteAllText(exe, $"#!/bin/sh\nsleep 1\nexec {Path.Combine(helper, "DorlevelRestService64.exe")} \"$@\"\n");
        File.SetUnixFileMode(exe, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        Directory.Delete(x64);
        Directory.CreateSymbolicLink(x64, slow);
        try
        {
            Assert.True((bool)_host.Get("api/v1/CompanyInfo", _host.OpenSession().Login.Token)["result"]);
        }
        finally
        {
            Directory.Delete(x64);
            Directory.CreateSymbolicLink(x64, helper);
        }
    }

    [Fact]
    public void ChangeCompanyAndRefreshToken_GoThroughTheLicenceCheckAgain()
    {
        var (_, login) = _host.OpenSession();

        Assert.Equal("105", Code(_host.Post("api/v1/RefreshToken", new { refreshToken = login.refreshToken })));
        // Changing company logs the session out before it logs in again.
        Assert.Equal("105", Code(_host.Post("api/v1/ChangeCompany", new { company = Company("DORLEVELTEST", "1") }, login.Token)));
        Assert.Equal("103", Code(_host.Post("api/v1/RefreshToken", new { refreshToken = login.refreshToken })));
    }

    [Fact]
    public void Tokens_LastTheSettingsMinutesAndMapTo101_102_103WhenNotCurrent()
    {
        var (auth, login) = _host.OpenSession();
        Assert.Equal(ServiceParamManager.Self.Param.AccessTokenTimeOut, (int)Math.Round((login.expireDate.Value - DateTime.Now).TotalMinutes));
        Assert.Equal(5, ServiceParamManager.Self.Param.AccessTokenTimeOut);

        // A newer token for the same session makes the first one old: 102.
        var newer = _host.NewToken(auth);
        Assert.Equal("102", Code(_host.Get("api/v1/Companies", login.Token)));
        Assert.Equal("DORLEVELTEST", (string)_host.Get("api/v1/Companies", newer.Token)["data"][0]["id"]);

        // A token that has expired: 103; no token at all: 101.
        var key = new SymmetricSecurityKey(Encoding.ASCII.GetBytes(_host.Configuration["AppSettings:Secret"]));
        var expired = new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(_host.Configuration["AppSettings:ValidIssuer"], _host.Configuration["AppSettings:ValidAudience"],
            new[] { new Claim("lang", "ENUS") }, DateTime.Now.AddHours(-2), DateTime.Now.AddHours(-1), new SigningCredentials(key, SecurityAlgorithms.HmacSha256)));
        Assert.Equal("103", Code(_host.Get("api/v1/Companies", expired)));
        Assert.Equal("101", Code(_host.Get("api/v1/Companies")));
    }
}
