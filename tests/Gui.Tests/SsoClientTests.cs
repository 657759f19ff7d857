using System;
using System.Net;
using EFaturaContracts.Enums;
using Gui.Sso;
using Xunit;

namespace Gui.Tests
{
    /// <summary>Against the SSO stand-in that ./test.sh starts: no proxy is configured there, and it
    /// refuses every licence question. The client is closed after each test: Mono's channel can't be
    /// closed by the finalizer when the test domain unloads.</summary>
    public class SsoClientTests : IDisposable
    {
        public void Dispose() => SsoClient.Instance().Dispose();

        [Fact]
        public void ConfigureProxy_TakesTheServiceProxySettings()
        {
            WebRequest.DefaultWebProxy = null;
            SsoClient.Instance().ConfigureProxy();
            var proxy = Assert.IsType<WebProxy>(WebRequest.DefaultWebProxy);
            Assert.Null(proxy.Address);
        }

        [Fact]
        public void GetEfLicenseModel_FallsBackToGibOfflineWhenNoModuleIsLicensed()
        {
            var model = SsoClient.Instance().GetEfLicenseModel();
            Assert.Equal(EFIntegrator.Gib, model.EFIntegrator);
            Assert.Equal(EFModule.GibOffline, model.EFModule);
        }
    }
}
