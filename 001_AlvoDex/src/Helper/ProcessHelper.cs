/*
 * Calls a remote service over one shared HttpClient. GetToken fetches a client-credentials access
 * token and caches it in static fields. VerifyUser posts the firm, user and license details with a
 * bearer token and returns the parsed Result. The static AppSettings and Log fields must be
 * assigned before either method runs, since both read them without checks. Both methods block on
 * the async HTTP calls and log the request and the response.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using AlvoDex.Common;
using AlvoDex.Model;
using AlvoDex.Settings;
using AlvoDex.Shared.Enums;

namespace AlvoDex.Helper
{
    public class ProcessHelper
    {
        /// <summary>
        /// Must be set by the caller before GetToken or VerifyUser; both dereference it directly.
        /// </summary>
        public static AppSettings AppSettings;
        public static Log Log;

        /// <summary>
        /// Cached bearer token; it stays empty until a token response is parsed.
        /// </summary>
        public static string AccessToken = string.Empty;
        /// <summary>
        /// Cleared only after a token is parsed, so a failed request leaves it true and the next
        /// call retries. Once it is false, GetToken returns the cached token without a network
        /// call.
        /// </summary>
        public static bool IsFirstAttempt = true;

        /// <summary>
        /// A single client instance shared by all requests of this class.
        /// </summary>
        public static readonly HttpClient client = new HttpClient();

        public static string GetToken()
        {
            Log.Default(nameof(GetToken));

            // Sets TLS 1.2 process-wide through ServicePointManager before the request is sent.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            if (IsFirstAttempt)
            {
                try
                {
                    var clientId = AppSettings.LoginSettings.LogoCcClientId;
                    var clientSecret = AppSettings.LoginSettings.LogoCcClientSecret;
                    // The interpolation only yields the literal body
                    // grant_type=client_credentials.
                    var requestBody = $"grant_type={"client_credentials"}";

                    // Client id and secret travel as HTTP Basic auth, the base64 of "id:secret".
                    // The firm's VknTckn, the user name and the assembly file version go as custom
                    // headers.
                    HttpRequestMessage httpRequestMessage = new HttpRequestMessage
                    {
                        Content = new StringContent(requestBody, Encoding.UTF8, "application/x-www-form-urlencoded"),
                        RequestUri = new Uri($"{AppSettings.LoginSettings.Connection}/Token"),
                        Method = HttpMethod.Post,
                        Headers =
                        {
                            {"ErpIdentityNumber", AppSettings.FirmInfo.VknTckn },
                            {"ErpUserName", AppSettings.FirmInfo.Username },
                            {"ErpType", "Tiger?" },
                            {"AppVersion", FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion },
                            {HttpRequestHeader.Authorization.ToString(), $"Basic {Convert.ToBase64String(Encoding.ASCII.GetBytes($"{clientId}:{clientSecret}"))}" },
                            {HttpRequestHeader.Accept.ToString(), "application/json" },
                            {HttpRequestHeader.ContentType.ToString(), "application/x-www-form-urlencoded" }
                        }
                    };

                    // Logs the request fields by hand, with the Basic credentials replaced by ***.
                    Log.Write($"Request\n{{\n  \"RequestBody\": \"{requestBody}\",\n  \"RequestUri\": \"{httpRequestMessage.RequestUri}\",\n  \"Method\": \"{httpRequestMessage.Method.Method}\",\n  \"ErpIdentityNumber\": \"{AppSettings.FirmInfo.VknTckn}\",\n  \"ErpUserName\": \"{AppSettings.FirmInfo.Username}\",\n  \"ErpType\": \"Tiger?\",\n  \"AppVersion\": \"{FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion}\",\n  \"Authorization\": \"Basic ***\",\n  \"Accept\": \"application/json\",\n  \"ContentType\": \"application/x-www-form-urlencoded\"\n}}", LogStatus.Info, nameof(GetToken));

                    // Blocks on the async send; a network failure surfaces as an exception caught
                    // below, leaving AccessToken unchanged.
                    var response = client.SendAsync(httpRequestMessage).Result;

                    var content = response.Content.ReadAsStringAsync().Result;

                    var result = JsonConvert.DeserializeObject(content);

                    Log.Write($"Response: {result}", LogStatus.Info, nameof(GetToken));

                    // The body must be a JSON object holding access_token. A non-object body fails
                    // the cast and a missing key throws; both are caught below with IsFirstAttempt
                    // still true.
                    AccessToken = ((JObject)result)["access_token"].Value<string>();

                    IsFirstAttempt = false;
                }
                catch (Exception e)
                {
                    Log.Write($"Exception: {e.Message}", LogStatus.Error, nameof(GetToken));
                }
            }

            return AccessToken;
        }

        public static Result VerifyUser(string token)
        {
            Log.Default(nameof(VerifyUser));

            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            Result result = null;

            // No separator is inserted before api/auth/UserMatch, so the Connection setting is
            // expected to end with a slash for this URI.
            var requestUri = $"{AppSettings.LoginSettings.Connection}api/auth/UserMatch";
            var appName = Logic.GetAppName();

            // ConnectionType is sent as its integer value in text form, and an empty firm phone
            // number is replaced by eleven zeros.
            var requestBody = JsonConvert.SerializeObject(new
            {
                token = token,
                tigerLicenseKey = AppSettings.TigerLicenseValue,
                connectionType = $"{(int)ConnectionType.CloudLogoDesktopApp}",
                desktopAppVersion = AppSettings.FirmInfo.AppVersion,
                alvoDexVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion,
                erpType = appName,
                vkn = AppSettings.FirmInfo.VknTckn,
                firmId = AppSettings.FirmInfo.Id,
                firmSubId = AppSettings.FirmInfo.Title,
                firmName = AppSettings.FirmInfo.FirmName,
                email = AppSettings.UserInfo.Email,
                phone = string.IsNullOrEmpty(AppSettings.FirmInfo.PhoneNumber) ? $"00000000000" : AppSettings.FirmInfo.PhoneNumber,
                name = AppSettings.UserInfo.FullName,
                one = string.Empty
            }, Formatting.Indented);

            Log.Write($"Request\n{requestBody}", LogStatus.Info, nameof(VerifyUser));
                        
            HttpRequestMessage httpRequestMessage = new HttpRequestMessage
            {
                Content = new StringContent(requestBody, Encoding.UTF8, "application/json"),
                RequestUri = new Uri(requestUri),
                Method = HttpMethod.Post,
                Headers =
                {
                    {"Authorization", $"Bearer {token}" }
                }
            };
            
            try
            {
                // Any failure in sending, reading, deserializing or logging is caught and logged.
                // If it happens before the assignment, or the body deserializes to null, the
                // method returns null, so callers must handle a null Result.
                var response = client.SendAsync(httpRequestMessage).Result;

                var content = response.Content.ReadAsStringAsync().Result;
                
                result = JsonConvert.DeserializeObject<Result>(content);
                
                Log.Write($"Response\n{{\n  \"Success\": \"{result.Success}\",\n  \"Message\": \"{result.Message}\",\n  \"ErrorScope\": \"{result.ErrorScope}\"\n}}", LogStatus.Info, nameof(VerifyUser));
            }
            catch (Exception e)
            {
                Log.Write($"Exception: {e.Message}", LogStatus.Error, nameof(VerifyUser));
            }

            return result;
        }
    }
}
