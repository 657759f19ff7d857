/*
 * Talks to an SSO service over net.tcp to fetch settings, license data and user details, and to
 * open, check and close logins. The service address comes from a registry value that is read again
 * on every service call. Each service-call method builds its own TCP binding and channel factory,
 * sends one request (two for login), closes the channel and maps the reply into the app's own
 * model types. Failures reaching the service surface as NtMblException with code 101. App settings
 * and license data are cached in static fields on first use and never refreshed, so the version,
 * package, client id and subscription answers all come from the first fetch.
 */
namespace TalroVia.Helpers
{
    using Microsoft.Win32;
    using Dorlevel.Framework.SsoService.SsoContracts.DTO;
    using Dorlevel.Framework.SsoService.SsoContracts.Enums;
    using Dorlevel.Framework.SsoService.SsoContracts.Interfaces;
    using Dorlevel.Framework.SsoService.SsoContracts.Request;
    using Dorlevel.Framework.SsoService.SsoContracts.Response;
    using TalroVia.Models;
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    public static class SSOHelper
    {
        /// <summary>
        /// Filled on the first call to GetSSOAppSettingVersion and reused for the rest of the
        /// process.
        /// </summary>
        private static SSOAppSettings _appSettings = null;
        /// <summary>
        /// Filled lazily by the three license-based helpers below, which all read this same cached
        /// instance.
        /// </summary>
        private static SSOLicenseInfo _LicenceInfo = null;
        /// <summary>
        /// Probes the subkeys from 10.0 down to 7.0 and returns the Sso value of the first subkey
        /// that exists, without looking at older ones. Returns an empty string when none of them
        /// exist.
        /// </summary>
        private static string ReadRegisterySsoTcpUri()
        {
            var rk = RegistryHelper.OpenSubKey(@"Software\WOW6432Node\Dorlevel\10.0");

            if (UtilityExtentions.isAssigned(rk))
                return rk.GetValue("Sso", null).ToString();

            rk = RegistryHelper.OpenSubKey(@"Software\WOW6432Node\Dorlevel\9.0");

            if (UtilityExtentions.isAssigned(rk))
                return rk.GetValue("Sso", null).ToString();

            rk = RegistryHelper.OpenSubKey(@"Software\WOW6432Node\Dorlevel\8.0");

            if (UtilityExtentions.isAssigned(rk))
                return rk.GetValue("Sso", null).ToString();

            rk = RegistryHelper.OpenSubKey(@"Software\WOW6432Node\Dorlevel\7.0");

            if (UtilityExtentions.isAssigned(rk))
                return rk.GetValue("Sso", null).ToString();

            return "";
        }

        /// <summary>
        /// Prefixes the registry value with the net.tcp scheme, so the stored value must not carry
        /// a scheme itself. An empty value throws code 500, but every caller invokes this inside
        /// its outer try, so callers see it wrapped as code 101 with this exception as the inner
        /// one.
        /// </summary>
        private static string GetEndPointAddress()
        {
            string result = ReadRegisterySsoTcpUri();
            if (UtilityExtentions.isNotAssigned(result))
                throw new NtMblException(500, "Sso servis adresi bulunamadı.");
            else
                return "net.tcp://" + result;
        }

        public static string GetSSOAppSettingVersion()
        {
            // Only the first call pays for a service round trip. Later calls return the cached
            // version even if the service settings have changed since.
            if (UtilityExtentions.isNotAssigned(_appSettings))
                _appSettings = GetAppSetings();
            return _appSettings.Version;
            
        }

        /// <summary>
        /// Maps the cached license's category and product id to a package name. Ids 0, 1 and 2 each
        /// have a name per category group, and the first two categories share one table. Any other
        /// pair leaves the empty string; for example, a first-group category with ProductId 3
        /// returns "".
        /// </summary>
        public static string GetSSOLicenceInfoPackage()
        {
            if (UtilityExtentions.isNotAssigned(_LicenceInfo))
                _LicenceInfo = GetAppLicenceInfo();
            string iWebPackage = "";
            switch (_LicenceInfo.ProductCategory)
            {
                // Both of these categories fall through to the same id table.
                case ProductCategory.Dorlevel:
                case ProductCategory.Logo:
                    switch (_LicenceInfo.ProductId)
                    {
                        case 0: iWebPackage = "Enterprise"; break;
                        case 1: iWebPackage = "Standard"; break;
                        case 2: iWebPackage = "Entegre"; break;
                    }
                    break;
                case ProductCategory.Wings:
                    switch (_LicenceInfo.ProductId)
                    {
                        case 0: iWebPackage = "Wings Enterprise"; break;
                        case 1: iWebPackage = "Wings"; break;
                        case 2: iWebPackage = "Wings Entegre"; break;
                    }
                    break;
            }
            return iWebPackage;
        }

        /// <summary>
        /// Uses the same category and id split as the package lookup, but yields a fixed client id
        /// string for each pair. Unmatched pairs return an empty string, so callers must handle "".
        /// </summary>
        public static string GetSSOLicenceInfoProductIdToClientId()
        {
            if (UtilityExtentions.isNotAssigned(_LicenceInfo))
                _LicenceInfo = GetAppLicenceInfo();
            string clientId = "";
            switch (_LicenceInfo.ProductCategory)
            {
                case ProductCategory.Dorlevel:
                case ProductCategory.Logo:
                    switch (_LicenceInfo.ProductId)
                    {
                        case 0: clientId = "6bd4ca0f-77f7-45df-ae30-963179ef38a1"; break;
                        case 1: clientId = "c4bd3798-717c-4390-abfe-e171d84c7bd9"; break;
                        case 2: clientId = "6b0f0b36-a60e-40c6-97ac-08d2f006ef05"; break;
                    }
                    break;
                case ProductCategory.Wings:
                    switch (_LicenceInfo.ProductId)
                    {
                        case 0: clientId = "a7e4a1c5-0387-4f18-80e9-3cafa432eaf4"; break;
                        case 1: clientId = "ec5ebc20-8956-4108-82ac-0be06ad8757c"; break;
                        case 2: clientId = "f7d612f9-49b4-456a-8dc5-9c6f046f054e"; break;
                    }
                    break;
            }
            return clientId;
        }

        /// <summary>
        /// Decides from the cached license's expiry dates, compared against the local clock. An
        /// expiry exactly equal to now still counts as active.
        /// </summary>
        public static bool CustomerHasSubscription()
        {
            if (UtilityExtentions.isNotAssigned(_LicenceInfo))
                _LicenceInfo = GetAppLicenceInfo();
            // Only the date part is compared with the two fixed dates. When the subscription
            // expiry matches either of them, the contract expiry decides instead; otherwise the
            // subscription expiry decides.
            if (_LicenceInfo.SubscriptionExpireDate.Date.Equals(DateTime.Parse("2584-01-01").Date) ||
                _LicenceInfo.SubscriptionExpireDate.Date.Equals(DateTime.Parse("2099-01-01").Date))
            {
                // CompareTo returns less than zero when the date is already past. For example, a
                // contract expiry of yesterday returns false.
                if (_LicenceInfo.ContractExpireDate.CompareTo(DateTime.Now) < 0)
                    return false;
                else
                    return true;
            }
            else
            {
                if (_LicenceInfo.SubscriptionExpireDate.CompareTo(DateTime.Now) < 0)
                    return false;
                else
                    return true;
            }
        }

        /// <summary>
        /// Sends a settings request without an AppId, unlike GetAppSetings. It then parses the
        /// Settings JSON string in the reply into SSOSettings.
        /// </summary>
        public static SSOSettings GetSetings()
        {
            GetAppSettingsResponse response = null;
            try
            {
                // The binding has no transport or message security and an unlimited receive
                // timeout. Its size limits are raised to Int32.MaxValue so that large replies fit.
                var binding = new NetTcpBinding(SecurityMode.None)
                {
                    ReceiveTimeout = TimeSpan.MaxValue,
                    MaxBufferPoolSize = Int32.MaxValue,
                    MaxBufferSize = Int32.MaxValue,
                    MaxReceivedMessageSize = Int32.MaxValue,
                };
                string endpoint = GetEndPointAddress();
                var endpointAddress = new EndpointAddress(endpoint);
                // The factory is disposed when the using block ends. On the success path, Close
                // runs first so that the channel shuts down gracefully.
                using (var channelFactory = new ChannelFactory<ISsoServiceImpl>(binding))
                {
                    ISsoServiceImpl instance = null;
                    // If the call or either Close throws, the catch aborts the channel and
                    // swallows the exception. That leaves response null, which the second try
                    // turns into a code 101 error without the original cause.
                    try
                    {
                        instance = channelFactory.CreateChannel(endpointAddress);
                        response = instance.GetAppSettings(new GetAppSettingsRequest());
                        (instance as ICommunicationObject).Close();
                        channelFactory.Close();
                    }
                    catch (Exception ex)
                    {
                        (instance as ICommunicationObject)?.Abort();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new NtMblException(101, "SSO servis bilgileri için SSO servisine erişimde beklenmeyen bir hata oluştu", ex);
            }
            try
            {
                if (UtilityExtentions.isAssigned(response))
                {
                    // The settings arrive as a JSON string inside the DTO. Deserializing it uses
                    // case-insensitive names and the date converter, and returns null when the
                    // payload is a JSON null.
                    return NtMblJSonSerializer<SSOSettings>.DeSerialize(response.AppSettingsDTO.Settings);
                }
                else
                    throw new NtMblException(101, "SSO servis bilgileri için SSO servisine erişimde beklenmeyen bir hata oluştu");
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Follows the same flow as GetSetings, but scopes the request to ConstantHelper.AppId and
        /// parses the result into SSOAppSettings. GetSSOAppSettingVersion caches the object this
        /// returns.
        /// </summary>
        public static SSOAppSettings GetAppSetings()
        {
            GetAppSettingsResponse response = null;
            try
            {
                var binding = new NetTcpBinding(SecurityMode.None)
                {
                    ReceiveTimeout = TimeSpan.MaxValue,
                    MaxBufferPoolSize = Int32.MaxValue,
                    MaxBufferSize = Int32.MaxValue,
                    MaxReceivedMessageSize = Int32.MaxValue,
                };
                string endpoint = GetEndPointAddress();
                var endpointAddress = new EndpointAddress(endpoint);
                using (var channelFactory = new ChannelFactory<ISsoServiceImpl>(binding))
                {
                    ISsoServiceImpl instance = null;
                    try
                    {
                        instance = channelFactory.CreateChannel(endpointAddress);
                        response = instance.GetAppSettings(new GetAppSettingsRequest { AppId = ConstantHelper.AppId });
                        (instance as ICommunicationObject).Close();
                        channelFactory.Close();
                    }
                    catch (Exception ex)
                    {
                        (instance as ICommunicationObject)?.Abort();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new NtMblException(101, "Ürün bilgileri için SSO servisine erişimde beklenmeyen bir hata oluştu", ex);
            }
            try
            {
                if (UtilityExtentions.isAssigned(response))
                {
                    return NtMblJSonSerializer<SSOAppSettings>.DeSerialize(response.AppSettingsDTO.Settings);
                }
                else
                    throw new NtMblException(101, "Ürün bilgileri için SSO servisine erişimde beklenmeyen bir hata oluştu");
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Sends the given credentials with the login type fixed to Normal, then converts the
        /// returned user DTO into SSOUserInfo. A failed call is aborted and swallowed, so it ends
        /// in the generic code 101 error below.
        /// </summary>
        public static SSOUserInfo VerifySSOUser(string pUserName, string pPassword)
        {
            VerifyUserResponse response = null;
            try
            {
                var binding = new NetTcpBinding(SecurityMode.None)
                {
                    ReceiveTimeout = TimeSpan.MaxValue,
                    MaxBufferPoolSize = Int32.MaxValue,
                    MaxBufferSize = Int32.MaxValue,
                    MaxReceivedMessageSize = Int32.MaxValue,
                };
                string endpoint = GetEndPointAddress();
                var endpointAddress = new EndpointAddress(endpoint);
                using (var channelFactory = new ChannelFactory<ISsoServiceImpl>(binding))
                {
                    ISsoServiceImpl instance = null;
                    try
                    {
                        instance = channelFactory.CreateChannel(endpointAddress);
                        response = instance.VerifyUser(new VerifyUserRequest { Username = pUserName, Password = pPassword, LoginType = Dorlevel.Framework.SsoService.SsoContracts.Enums.LoginType.Normal });
                        (instance as ICommunicationObject).Close();
                        channelFactory.Close();
                    }
                    catch (Exception ex)
                    {
                        (instance as ICommunicationObject)?.Abort();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new NtMblException(101, "Kullanıcı bilgileri doğrulması için SSO servisine erişimde beklenmeyen bir hata oluştu", ex);
            }
            try
            {
                if (UtilityExtentions.isAssigned(response))
                {
                    // Copies the DTO into the app model by round-tripping it through JSON: written
                    // in camelCase and read back case-insensitively. Only properties whose names
                    // match come across; any other SSOUserInfo properties keep their defaults.
                    return NtMblJSonSerializer<SSOUserInfo>.DeSerialize(NtMblJSonSerializer<SsoUserDTO>.Serialize(response.SsoUserDTO));
                }
                else
                    throw new NtMblException(101, "Kullanıcı bilgileri doğrulması için SSO servisine erişimde beklenmeyen bir hata oluştu");
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Requests licenses with the string "0" and builds SSOLicenseInfo from the first summary
        /// only. The package, client id and subscription helpers cache this result in _LicenceInfo.
        /// </summary>
        public static SSOLicenseInfo GetAppLicenceInfo()
        {
            GetLicensesResponse response = null;
            try
            {
                var binding = new NetTcpBinding(SecurityMode.None)
                {
                    ReceiveTimeout = TimeSpan.MaxValue,
                    MaxBufferPoolSize = 2147483647,
                    MaxBufferSize = Int32.MaxValue,
                    MaxReceivedMessageSize = 2147483647,
                };
                string endpoint = GetEndPointAddress();
                var endpointAddress = new EndpointAddress(endpoint);
                using (var channelFactory = new ChannelFactory<ISsoServiceImpl>(binding))
                {
                    ISsoServiceImpl instance = null;
                    try
                    {
                        instance = channelFactory.CreateChannel(endpointAddress);
                        response = instance.GetLicences(0.ToString());
                        (instance as ICommunicationObject).Close();
                        channelFactory.Close();
                    }
                    catch (Exception ex)
                    {
                        (instance as ICommunicationObject)?.Abort();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new NtMblException(101, "Lisans/Paket bilgileri için SSO servisine erişimde beklenmeyen bir hata oluştu", ex);
            }
            try
            {
                // An empty summary list is treated like a failed call and throws code 101. Any
                // summaries after the first one are ignored.
                if (UtilityExtentions.isAssigned(response) && response.LicenseSummaries.Count() > 0)
                {
                    LicenseSummaryDTO license = response.LicenseSummaries[0];
                    // The category and both expiry dates are read from the nested summary and its
                    // result object, so the reply must contain both.
                    return new SSOLicenseInfo
                    {
                        CustomerNo = license.CustomerNo,
                        PackageId = license.PackageId,
                        PackageName = license.PackageName,
                        ProductId = license.ProductId,
                        ProductName = license.ProductName,
                        ProductCategory = license.LogoLicenseSummary.ProductCategory,
                        SubscriptionExpireDate = license.LogoLicenseSummary.LogoLicenseResult.SubscriptionExpireDate,
                        ContractExpireDate= license.LogoLicenseSummary.LogoLicenseResult.ContractExpireDate,
                    };
                }
                else
                    throw new NtMblException(101, "Lisans/Paket bilgileri için SSO servisine erişimde beklenmeyen bir hata oluştu");
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Returns the first IPv4 address (AddressFamily InterNetwork) resolved for this host's
        /// name. It returns a marker string instead when there is no network or no IPv4 address.
        /// The value is used only to fill the login request.
        /// </summary>
        private static string GetLocalIpAddress()
        {
            if (!NetworkInterface.GetIsNetworkAvailable()) return "NO_NETWORK";
            var hostEntry = Dns.GetHostEntry(Dns.GetHostName());
            var firstIpAddress = hostEntry.AddressList.FirstOrDefault(ip => ip.AddressFamily.ToString() == "InterNetwork");

            return firstIpAddress == null ? "NO_IP" : firstIpAddress.ToString();
        }
        /// <summary>
        /// Logs in with two calls on one channel. First AuthenticateUser runs with the caller's
        /// unique id; on success, LoginWithExistingLogin runs with the unique id the service
        /// returned, and that second reply becomes the result.
        /// </summary>
        public static SSOLoginResultInfo SSOLogin(string uniqueId, string username, string password, bool passwordEncrypted,
            string company, string branchCode, int ssoUserID, int groupCode)
        {
            int pid = 0;
            AddLoginResponse response = null;
            try
            {
                NetTcpBinding binding = new NetTcpBinding(SecurityMode.None)
                {
                    ReceiveTimeout = TimeSpan.MaxValue,
                    MaxBufferPoolSize = Int32.MaxValue,
                    MaxBufferSize = Int32.MaxValue,
                    MaxReceivedMessageSize = Int32.MaxValue,
                };
                string endpoint = GetEndPointAddress();
                var endpointAddress = new EndpointAddress(endpoint);
                using (var channelFactory = new ChannelFactory<ISsoServiceImpl>(binding))
                {
                    ISsoServiceImpl instance = null;
                    try
                    {
                        instance = channelFactory.CreateChannel(endpointAddress);
                        Process currentProcess = Process.GetCurrentProcess();
                        // The current process id is sent as Pid and also kept as the fallback Pid
                        // for the result.
                        pid = currentProcess.Id;

                        AddLoginRequest request = new AddLoginRequest
                        {
                            AddLoginDTO = new LoginDTO
                            {
                                AppName = "Ephesus",
                                UId = uniqueId,
                                Username = username,
                                Password = password,
                                AppId = 0,
                                PasswordEncrypted = passwordEncrypted,
                                IpAddress = GetLocalIpAddress(),
                                ComputerName = currentProcess.MachineName,
                                AppVersion = "1.0.0",
                                Company = company,
                                BranchCode = branchCode,
                                GroupCode = groupCode,
                                Pid = pid
                            }
                        };

                        response = instance.AuthenticateUser(request);
                        // Only a Success code continues. Any other code throws with the service's
                        // ResultMessage, which the catch below rethrows after aborting the channel
                        // and the outer catch rewraps as code 101 with the same message.
                        if (response.ResultCode == ResultCodes.Success)
                        {
                            request = new AddLoginRequest
                            {
                                AddLoginDTO = new LoginDTO
                                {
                                    AppName = "Ephesus",
                                    UId = response.Login.UId, // unique id
                                    Username = username,
                                    Password = password,
                                    AppId = 0,
                                    PasswordEncrypted = passwordEncrypted,
                                    IpAddress = GetLocalIpAddress(),
                                    ComputerName = currentProcess.MachineName,
                                    AppVersion = "1.0.0",
                                    Company = company,
                                    BranchCode = branchCode,
                                    GroupCode = groupCode,
                                    Pid = pid
                                }
                            };

                            // The result code of this second call is not checked here; it reaches
                            // the caller as LoginResult.
                            response = instance.LoginWithExistingLogin(request);
                        }
                        else
                        {
                            throw new NtMblException(101, response.ResultMessage);
                        }
                        (instance as ICommunicationObject).Close();
                        channelFactory.Close();
                    }
                    catch (Exception ex)
                    {
                        (instance as ICommunicationObject)?.Abort();
                        // Unlike the other methods, this one rethrows failures, so a failed login
                        // reports the service's own message rather than the generic one.
                        throw ex;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new NtMblException(101, ex.Message);
            }
            try
            {
                if (UtilityExtentions.isAssigned(response))
                {
                    // With no Login in the reply, the result falls back to a new GUID, user id 0,
                    // the given username and user type 0. Pid prefers the service's nonzero Pid
                    // and otherwise uses this process's id; for example, Login.Pid 0 with process
                    // id 4120 gives 4120.
                    return new SSOLoginResultInfo
                    {
                        UId = response.Login != null ? response.Login.UId : Guid.NewGuid().ToString(), //unique id
                        UserId = (response.Login != null) ? response.Login.UserId : 0,
                        Username = response.Login != null ? response.Login.Username : username,
                        LoginMessage = response.ResultMessage,
                        LoginResult = (int)response.ResultCode,
                        UserType = response.Login != null ? response.Login.UserType : 0,
                        Pid = response.Login != null ? response.Login.Pid != 0 ? response.Login.Pid : pid : pid,
                    };
                }
                else
                    throw new NtMblException(101, "Login için SSO servisine erişimde beklenmeyen bir hata oluştu");
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Removes the login identified by unique id, app id, pid and SSO user id, and returns true
        /// only for a Success result code. A failed call is aborted and swallowed, leaving response
        /// null, so it throws code 101 instead of returning false.
        /// </summary>
        public static bool SSOLogout(string uniqueId, int pid, int ssoUserId)
        {
            RemoveLoginResponse response = null;
            try
            {
                var binding = new NetTcpBinding(SecurityMode.None)
                {
                    ReceiveTimeout = TimeSpan.MaxValue,
                    MaxBufferPoolSize = Int32.MaxValue,
                    MaxBufferSize = Int32.MaxValue,
                    MaxReceivedMessageSize = Int32.MaxValue,
                };
                string endpoint = GetEndPointAddress();
                var endpointAddress = new EndpointAddress(endpoint);
                using (var channelFactory = new ChannelFactory<ISsoServiceImpl>(binding))
                {
                    ISsoServiceImpl instance = null;
                    try
                    {
                        instance = channelFactory.CreateChannel(endpointAddress);

                        Process currentProcess = Process.GetCurrentProcess();
                        RemoveLoginRequest request = new RemoveLoginRequest
                        {
                            UId = uniqueId,
                            AppId = ConstantHelper.AppId,
                            Pid = pid,
                            SSOUserId = ssoUserId
                        };

                        response = instance.RemoveLogin(request);

                        (instance as ICommunicationObject).Close();
                        channelFactory.Close();
                    }
                    catch (Exception ex)
                    {
                        (instance as ICommunicationObject)?.Abort();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new NtMblException(101, ex.Message);
            }
            try
            {
                if (UtilityExtentions.isAssigned(response))
                {
                    return response.ResultCode == ResultCodes.Success;
                }
                else
                    throw new NtMblException(101, "Logout için SSO servisine erişimde beklenmeyen bir hata oluştu");
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Only the app id and the token go to the service, and the user check happens locally
        /// against the reply. The session counts as valid only for a Success code whose login
        /// belongs to the expected user; for example, a returned UserId of 7 with ssoUserId 8 gives
        /// false.
        /// </summary>
        public static bool CheckLogin(string token, int ssoUserId)
        {
            CheckLoginResponse response = null;
            try
            {
                var binding = new NetTcpBinding(SecurityMode.None)
                {
                    ReceiveTimeout = TimeSpan.MaxValue,
                    MaxBufferPoolSize = Int32.MaxValue,
                    MaxBufferSize = Int32.MaxValue,
                    MaxReceivedMessageSize = Int32.MaxValue,
                };
                string endpoint = GetEndPointAddress();
                var endpointAddress = new EndpointAddress(endpoint);
                using (var channelFactory = new ChannelFactory<ISsoServiceImpl>(binding))
                {
                    ISsoServiceImpl instance = null;
                    try
                    {
                        instance = channelFactory.CreateChannel(endpointAddress);
                        Process currentProcess = Process.GetCurrentProcess();
                        response = instance.CheckLogin(new CheckLoginRequest { AppId = ConstantHelper.AppId, UId = token });
                        (instance as ICommunicationObject).Close();
                        channelFactory.Close();
                    }
                    catch (Exception ex)
                    {
                        (instance as ICommunicationObject)?.Abort();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new NtMblException(101, ex.Message);
            }
            try
            {
                if (UtilityExtentions.isAssigned(response))
                {
                    return (response.ResultCode == Dorlevel.Framework.SsoService.SsoContracts.Enums.ResultCodes.Success
                        && response.Login.UserId == ssoUserId);
                }
                else
                    throw new NtMblException(101, "Oturum kontrolü için SSO servisine erişimde beklenmeyen bir hata oluştu");
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
