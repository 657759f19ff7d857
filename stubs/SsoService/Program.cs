// Stand-in for the vendor's single-sign-on service (see README): a WCF service on net.tcp with
// SecurityMode.None, as the clients bind to it, answering from sso-data.json: the application
// settings (the connection string of the SQL Server stand-in), user verification, logins and the
// company users. As a licence server it refuses every licence question.
// Usage: mono SsoService.exe [sso-data.json]
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.ServiceModel;
using Dorlevel.Framework.SsoService.SsoContracts.DTO;
using Dorlevel.Framework.SsoService.SsoContracts.Enums;
using Dorlevel.Framework.SsoService.SsoContracts.Interfaces;
using Dorlevel.Framework.SsoService.SsoContracts.Request;
using Dorlevel.Framework.SsoService.SsoContracts.Response;
using Dorlevel.Framework.SsoService.SsoContracts.Security;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SsoServiceStandIn
{
    public class SsoData
    {
        public string Address { get; set; }
        public JObject AppSettings { get; set; }
        public SsoUser[] Users { get; set; }
        public KullanpDTO[] LocalUsers { get; set; }
        public ProxySettingsDTO Proxy { get; set; }
    }

    public class SsoUser : SsoUserDTO
    {
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class SsoService : ISsoServiceImpl
    {
        private readonly SsoData _data;
        private readonly ConcurrentDictionary<string, LoginDTO> _logins = new ConcurrentDictionary<string, LoginDTO>();

        public SsoService(SsoData data) => _data = data;

        private static T Fail<T>(ResultCodes code, string message) where T : BaseResponse, new() =>
            new T { ResultCode = code, ResultMessage = message };

        public string GetAppConnectionString(int appId) => (string)_data.AppSettings["ConnectionString"];

        public GetAppSettingsResponse GetAppSettings(GetAppSettingsRequest request) => new GetAppSettingsResponse
        {
            ResultCode = ResultCodes.Success,
            AppSettingsDTO = new SsoAppSettingsDTO { AppId = request.AppId ?? 0, Settings = _data.AppSettings.ToString(Formatting.None) }
        };

        /// <summary>Refused: no package is licensed here, and every date has passed.</summary>
        public GetLicensesResponse GetLicences(string packages) => new GetLicensesResponse
        {
            ResultCode = ResultCodes.NotAuthorized,
            ResultMessage = "No licence is granted by this server.",
            LicenseSummaries = new[]
            {
                new LicenseSummaryDTO
                {
                    Modules = new LicenseModuleDTO[0],
                    LogoLicenseSummary = new LogoLicenseSummaryDTO
                    {
                        ProductCategory = ProductCategory.Default,
                        LogoLicenseResult = new LogoLicenseResultDTO { ExpireResult = LogoLicenseExpireResult.LicenseNotFound, Message = "No licence." }
                    }
                }
            }
        };

        /// <summary>Refused like every licence question: no module is licensed.</summary>
        public BaseResponse CheckModuleDetail(int appId, int moduleNo, string vno) =>
            Fail<BaseResponse>(ResultCodes.NotAuthorized, $"Module {moduleNo} is not licensed.");

        /// <summary>The proxy clients go out through; its password travels encrypted.</summary>
        public GetServiceSettingsResponse GetServiceConfiguration()
        {
            var proxy = _data.Proxy ?? new ProxySettingsDTO();
            return new GetServiceSettingsResponse
            {
                ResultCode = ResultCodes.Success,
                ServiceSettings = new ServiceSettingsDTO
                {
                    ProxySettings = new ProxySettingsDTO
                    {
                        UseDefaultProxy = proxy.UseDefaultProxy,
                        ProxyAddress = proxy.ProxyAddress,
                        Username = proxy.Username,
                        Password = string.IsNullOrEmpty(proxy.Password) ? proxy.Password : CipherUtility.Encrypt<System.Security.Cryptography.AesManaged>(proxy.Password)
                    }
                }
            };
        }

        private SsoUser Find(string username) =>
            _data.Users.FirstOrDefault(u => string.Equals(u.Username, username, StringComparison.OrdinalIgnoreCase));

        public VerifyUserResponse VerifyUser(VerifyUserRequest request)
        {
            var user = Find(request.Username);
            if (user == null) return Fail<VerifyUserResponse>(ResultCodes.UserNotFound, "User not found.");
            if (user.Password != request.Password) return Fail<VerifyUserResponse>(ResultCodes.PasswordInvalid, "Wrong password.");
            if (!user.IsEnabled) return Fail<VerifyUserResponse>(ResultCodes.DisabledUser, "The user is disabled.");
            var answer = JsonConvert.DeserializeObject<SsoUserDTO>(JsonConvert.SerializeObject(user));
            answer.Password = null;
            return new VerifyUserResponse { ResultCode = ResultCodes.Success, SsoUserDTO = answer };
        }

        public AddLoginResponse AuthenticateUser(AddLoginRequest request)
        {
            var dto = request.AddLoginDTO;
            var user = Find(dto.Username);
            if (user == null) return Fail<AddLoginResponse>(ResultCodes.UserNotFound, "User not found.");
            if (!dto.PasswordEncrypted && user.Password != dto.Password) return Fail<AddLoginResponse>(ResultCodes.PasswordInvalid, "Wrong password.");
            if (!user.IsEnabled) return Fail<AddLoginResponse>(ResultCodes.DisabledUser, "The user is disabled.");
            var login = new LoginDTO
            {
                UId = string.IsNullOrEmpty(dto.UId) ? Guid.NewGuid().ToString() : dto.UId,
                UserId = user.Id,
                Username = user.Username,
                Name = user.NameSurname,
                AppId = dto.AppId,
                AppName = dto.AppName,
                Company = dto.Company,
                BranchCode = dto.BranchCode,
                GroupCode = dto.GroupCode,
                Pid = dto.Pid,
                UserType = user.UserType,
                LoginDate = DateTime.Now,
                LastActivityDate = DateTime.Now,
                IsAuthenticated = true
            };
            return new AddLoginResponse { ResultCode = ResultCodes.Success, Login = login };
        }

        public AddLoginResponse AddNetOpenXLogin(AddLoginRequest request) => LoginWithExistingLogin(request);

        public AddLoginResponse LoginWithExistingLogin(AddLoginRequest request)
        {
            var answer = AuthenticateUser(request);
            if (answer.ResultCode == ResultCodes.Success) _logins[answer.Login.UId] = answer.Login;
            return answer;
        }

        public RemoveLoginResponse RemoveLogin(RemoveLoginRequest request) =>
            _logins.TryRemove(request.UId ?? "", out _)
                ? new RemoveLoginResponse { ResultCode = ResultCodes.Success }
                : Fail<RemoveLoginResponse>(ResultCodes.UserNotFound, "No such login.");

        public CheckLoginResponse CheckLogin(CheckLoginRequest request)
        {
            if (!_logins.TryGetValue(request.UId ?? "", out var login)) return Fail<CheckLoginResponse>(ResultCodes.UserNotFound, "No such login.");
            login.LastActivityDate = DateTime.Now;
            return new CheckLoginResponse { ResultCode = ResultCodes.Success, Login = login };
        }

        public GetAppLocalUserResponse GetAppLocalUser(GetAppLocalUserRequest request)
        {
            var filter = request.KullanpDTO ?? new KullanpDTO();
            return new GetAppLocalUserResponse
            {
                ResultCode = ResultCodes.Success,
                KullanpDtos = _data.LocalUsers.Where(u => (filter.SsoUserId == 0 || u.SsoUserId == filter.SsoUserId)
                    && (string.IsNullOrEmpty(filter.Company) || string.Equals(u.Company, filter.Company, StringComparison.OrdinalIgnoreCase))).ToArray()
            };
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            var file = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sso-data.json");
            var data = JsonConvert.DeserializeObject<SsoData>(File.ReadAllText(file));
            var host = new ServiceHost(new SsoService(data), new Uri(data.Address));
            var binding = new NetTcpBinding(SecurityMode.None) { MaxReceivedMessageSize = int.MaxValue, MaxBufferSize = int.MaxValue };
            host.AddServiceEndpoint(typeof(ISsoServiceImpl), binding, "");
            host.Open();
            Console.Error.WriteLine("[sso] listening on " + data.Address);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }
    }
}
