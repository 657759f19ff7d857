/*
 * Connects to the SSO service over WCF net.tcp and uses it to choose the e-invoice integration and
 * to set the process-wide web proxy. GetEndPointAddress reads the server name from the registry,
 * and CreateChannel builds a channel with maximal size quotas. The private GetLicenseInfo and
 * GetServiceSettings helpers go through the base class's Call, with an error callback that turns a
 * failure into a response marked ResultCodes.Error. GetEfLicenseModel and ConfigureProxy consume
 * those responses and swallow any exception, so callers never see a failure from either.
 */
using EFaturaContracts;
using EFaturaContracts.Enums;
using Microsoft.Win32;
using Dorlevel.Framework.SsoService.SsoContracts.Interfaces;
using Dorlevel.Framework.SsoService.SsoContracts.Response;
using Dorlevel.Framework.SsoService.SsoContracts.Security;
using Dorlevel.Framework.Utils.Extensions;
using System;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Xml;
using Dorlevel.Framework.Service.Client;

namespace Gui.Sso
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SsoClient : NWcfClientConnectBase<ISsoServiceImpl, SsoClient>
    {
        protected override string GetClientConnAddrKey()
        {
            return string.Empty;
        }

        protected override string Msg_EndPointNotFoundException()
        {
            return "Sso servis parametresi bulunamadı";
        }

        protected override string Msg_ServiceClosing()
        {
            return "SSO servis bağlantısı kapatılıyor...";
        }

        protected override string Msg_ServiceClosed()
        {
            return "SSO servis bağlantısı kapatıldı.";
        }

        protected override string Msg_ServiceFaulted()
        {
            return "SSO servis bağlantısında hata..";
        }

        protected override string GetEndPointAddress()
        {
            // Any per-user VirtualStore copy of the 32-bit machine key is deleted before the
            // machine hive is read.
            var nsoft32RegAsCurrentUser = Registry.CurrentUser.OpenSubKey(@"Software\Classes\VirtualStore\MACHINE\SOFTWARE\Wow6432Node\Dorlevel", true);
            if (nsoft32RegAsCurrentUser != null)
            {
                nsoft32RegAsCurrentUser.Close();
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\Classes\VirtualStore\MACHINE\SOFTWARE\Wow6432Node\Dorlevel");
            }

            // Remote server name or IP address
            object servername = null;
            // Lookup order is 9.0, then 8.0, then 7.0. If a 9.0 or 8.0 key exists but has no Sso
            // value, 7.0 is not tried and the exception below is thrown.
            var registryKey = Registry.LocalMachine.OpenSubKey(@"Software\Dorlevel\9.0") ?? Registry.LocalMachine.OpenSubKey(@"Software\Dorlevel\8.0");
            if (registryKey != null)
                servername = registryKey.GetValue("Sso", null);
            else
            {
                registryKey = Registry.LocalMachine.OpenSubKey(@"Software\Dorlevel\7.0");
                if (registryKey != null)
                    servername = registryKey.GetValue("Sso", null);
            }

            if (servername == null)
            {
                throw new Exception("Sso servis parametresi bulunamadı");
            }

            string endpAddr = "net.tcp://" + servername;

            return endpAddr;
        }

        protected override ISsoServiceImpl CreateChannel(string addr, TimeSpan? operationTimeout)
        {
            // Every size limit is set to int.MaxValue and ReceiveTimeout to TimeSpan.MaxValue, so
            // large responses and idle sessions do not hit the binding's limits.
            var b = new NetTcpBinding(WcfSecurityMode())
            {
                ReceiveTimeout = TimeSpan.MaxValue,
                MaxBufferPoolSize = 2147483647,
                MaxBufferSize = 2147483647,
                MaxReceivedMessageSize = 2147483647,
                PortSharingEnabled = true
            };

            // ReaderQuotas is assigned through reflection with a quota object whose limits are all
            // int.MaxValue.
            var myProps = b.GetType().GetProperty("ReaderQuotas");
            var q = new XmlDictionaryReaderQuotas()
            {
                MaxStringContentLength = 2147483647,
                MaxArrayLength = 2147483647,
                MaxBytesPerRead = 2147483647,
                MaxDepth = 2147483647,
                MaxNameTableCharCount = 2147483647
            };

            myProps.SetValue(b, q, null);

            var cf = new ChannelFactory<ISsoServiceImpl>(b, new EndpointAddress(addr));
            var proxy = cf.CreateChannel();

            // The operation timeout is set only when the caller assigns one. Otherwise the
            // binding's default applies.
            if (operationTimeout.Assigned())
                ((IContextChannel)proxy).OperationTimeout = operationTimeout.Value;

            return proxy;
        }

        public EFModel GetEfLicenseModel()
        {
            try
            {
                var response = GetLicenseInfo();

                // An error response from GetLicenseInfo normally carries no summaries, so it lands
                // here as GibOffline.
                if (response.LicenseSummaries == null || !response.LicenseSummaries.Any())
                    return new EFModel() { EFIntegrator = EFIntegrator.Gib, EFModule = EFModule.GibOffline };

                // Only the first summary is examined. Modules are checked in priority order
                // GibOnline, Logo, GibOffline. For example, a summary that has both the Logo and
                // GibOffline modules yields Logo.
                var summary = response.LicenseSummaries.First();

                if (summary.Modules.Any(t => t.ModuleId == EFModule.GibOnline.ToInt()))
                    return new EFModel() { EFIntegrator = EFIntegrator.Gib, EFModule = EFModule.GibOnline };

                if (summary.Modules.Any(t => t.ModuleId == EFModule.Logo.ToInt()))
                    return new EFModel() { EFIntegrator = EFIntegrator.Logo, EFModule = EFModule.Logo };

                if (summary.Modules.Any(t => t.ModuleId == EFModule.GibOffline.ToInt()))
                    return new EFModel() { EFIntegrator = EFIntegrator.Gib, EFModule = EFModule.GibOffline };

                return new EFModel() { EFIntegrator = EFIntegrator.Gib, EFModule = EFModule.GibOffline };
            }
            catch (Exception)
            {
                //lisans tablosu boş ve servis ulaşılamıyor (j560 ve sak560)
                return new EFModel() { EFIntegrator = EFIntegrator.Gib, EFModule = EFModule.GibOffline };
            }
        }

        public void ConfigureProxy()
        {
            try
            {

                // A service failure comes back as an error response rather than null, so the code
                // below still runs. A missing ServiceSettings or ProxySettings then throws and is
                // swallowed by the catch.
                var serviceSettingsResponse = GetServiceSettings();
                if (serviceSettingsResponse == null) return;

                // The system proxy takes precedence over any configured address.
                if (serviceSettingsResponse.ServiceSettings.ProxySettings.UseDefaultProxy)
                {
                    WebRequest.DefaultWebProxy = WebRequest.GetSystemWebProxy();
                    return;
                }

                if (!string.IsNullOrEmpty(serviceSettingsResponse.ServiceSettings.ProxySettings.ProxyAddress))
                {
                    // The stored password is decrypted with AES before it is used as the proxy
                    // credential.
                    WebRequest.DefaultWebProxy = new WebProxy(serviceSettingsResponse.ServiceSettings.ProxySettings.ProxyAddress)
                    {
                        Credentials = new NetworkCredential(serviceSettingsResponse.ServiceSettings.ProxySettings.Username, CipherUtility.Decrypt<AesManaged>(serviceSettingsResponse.ServiceSettings.ProxySettings.Password))
                    };
                    return;
                }

                // With neither option set, a WebProxy with no address replaces the default proxy.
                WebRequest.DefaultWebProxy = new WebProxy();

            }
            catch (Exception)
            {
                //proxy ayaağa kalkmadı.
            }
        }

        private GetLicensesResponse GetLicenseInfo()
        {
            GetLicensesResponse response = null;

            Call(proxy =>
            {
                // In the error callback, the exception message becomes ResultMessage, so this
                // method returns a response object whenever either callback runs.
                response = proxy.GetLicences("0");
            }
            , error =>
            {
                response = new GetLicensesResponse { ResultCode = Dorlevel.Framework.SsoService.SsoContracts.Enums.ResultCodes.Error, ResultMessage = error.Message };
            }, false);

            return response;
        }

        private GetServiceSettingsResponse GetServiceSettings()
        {
            GetServiceSettingsResponse response = null;

            Call(proxy =>
            {
                response = proxy.GetServiceConfiguration();
            }
            , error =>
            {
                response = new GetServiceSettingsResponse { ResultCode = Dorlevel.Framework.SsoService.SsoContracts.Enums.ResultCodes.Error, ResultMessage = error.Message };
            }, false);

            return response;
        }
    }
}
