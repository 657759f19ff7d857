using System.IdentityModel.Tokens.Jwt;
using System.Text;
using Asp.Versioning;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.IdentityModel.Tokens;
using NetOpenX.Rest.Core.Helper;
using Serilog;
using TalroVia.Helpers;
using TalroVia.Services;

var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
var configuration = builder.Configuration;
RegistryHelper.Configuration = configuration;

// 009 ServiceSettings edits the time-outs and log switches under AppSettings.
configuration.GetSection("AppSettings").Bind(ServiceParamManager.Self.Param);
LogMe.Logger = new LoggerConfiguration().MinimumLevel.Verbose()
    .WriteTo.File(Path.Combine(AppContext.BaseDirectory, "Logs", "log-.txt"), rollingInterval: RollingInterval.Day)
    .CreateLogger();
ConnectionHelper.Self.Init(configuration);
LanguagesHelper.PrepareAndLoadLanguages();
_ = OAuthManager.Self;
// The PDF reports' fonts where the platform lacks them.
PdfSharp.Fonts.GlobalFontSettings.FallbackFontResolver = new DebianFontResolver();

// Every service and repository is registered under its interface (ICustomersService gives
// CustomersService); repositories keep per-request session state, so one per request.
foreach (var type in typeof(BaseService).Assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && !t.IsGenericType))
    foreach (var contract in type.GetInterfaces().Where(i => i.Name == "I" + type.Name))
        builder.Services.AddScoped(contract, type);

builder.Services.AddControllers();
builder.Services.AddApiVersioning(o =>
{
    o.DefaultApiVersion = new ApiVersion(1, 0);
    o.AssumeDefaultVersionWhenUnspecified = true;
}).AddMvc();

string Bearer(HttpRequest request) => request.Headers.Authorization.ToString().Split(' ').LastOrDefault();

builder.Services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme).AddJwtBearer(o =>
{
    o.TokenValidationParameters = new TokenValidationParameters
    {
        ValidateIssuer = true,
        ValidateAudience = true,
        ValidateLifetime = true,
        ValidateIssuerSigningKey = true,
        ValidIssuer = configuration["AppSettings:ValidIssuer"],
        ValidAudience = configuration["AppSettings:ValidAudience"],
        IssuerSigningKey = new SymmetricSecurityKey(Encoding.ASCII.GetBytes(configuration["AppSettings:Secret"]))
    };
    o.Events = new JwtBearerEvents
    {
        // A signed token must also be the session's current one: 102 when a refresh replaced
        // it, 101 when no session holds it.
        OnTokenValidated = context =>
        {
            var token = Bearer(context.Request);
            if (OAuthManager.Self.IsOldToken(token))
                context.Fail("102");
            else if (OAuthManager.Self.CachedData(token) == null)
                context.Fail("101");
            return Task.CompletedTask;
        },
        // RequestResponseLoggingMiddleware turns the 401 into the body the app reads: it takes
        // the language from the "lang" header and the reason from the body or WWW-Authenticate.
        OnChallenge = async context =>
        {
            var bearer = Bearer(context.Request);
            var handler = new JwtSecurityTokenHandler();
            if (handler.CanReadToken(bearer))
                context.Response.Headers["lang"] = handler.ReadJwtToken(bearer).Claims.FirstOrDefault(c => c.Type == "lang")?.Value;
            if (context.AuthenticateFailure?.Message is "101" or "102")
            {
                context.HandleResponse();
                context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                await context.Response.WriteAsync(context.AuthenticateFailure.Message);
            }
        }
    };
});

var app = builder.Build();
app.UseMiddleware<RequestResponseLoggingMiddleware>();
app.UseAuthentication();
app.UseAuthorization();
app.MapControllers();
app.Run();

/// <summary>The entry point's class, named so that tests can start the application.</summary>
public partial class Program
{
}
