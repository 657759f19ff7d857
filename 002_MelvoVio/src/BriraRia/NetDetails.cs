using System;
using System.Linq;
using System.ServiceModel;
using Dorlevel.Framework.SsoService.SsoContracts.Enums;
using Dorlevel.Framework.SsoService.SsoContracts.Interfaces;

namespace BriraRia
{
    /// <summary>
    /// The service's licence, asked of the SSO service (net.tcp address host:port/path) at start.
    /// IsSuccess only when the SSO grants a licence that has not expired; otherwise ErrorMessage
    /// says why. With the product's own licence the connection string comes from the SSO too.
    /// </summary>
    public class NetDetails
    {
        public bool IsSuccess { get; private set; }
        public string ErrorMessage { get; private set; }
        public string CustomerNo { get; private set; }
        public bool IsInternalLicense { get; private set; }
        public DorlevelPack PackageType { get; private set; }
        public DorlevelDBProvider DBProvider { get; private set; }
        public string ConnectionString { get; private set; }

        public NetDetails(string pSsoServiceUrl, string pConnectionString)
        {
            ConnectionString = pConnectionString;
            var factory = new ChannelFactory<ISsoServiceImpl>(new NetTcpBinding(SecurityMode.None) { MaxReceivedMessageSize = int.MaxValue });
            try
            {
                ISsoServiceImpl sso = factory.CreateChannel(new EndpointAddress("net.tcp://" + pSsoServiceUrl));
                var licences = sso.GetLicences("0");
                var licence = licences.LicenseSummaries?.FirstOrDefault();
                var result = licence?.LogoLicenseSummary?.LogoLicenseResult;
                if (licences.ResultCode != ResultCodes.Success || result == null
                    || (result.ExpireResult != LogoLicenseExpireResult.Ok && result.ExpireResult != LogoLicenseExpireResult.GoingToExpire))
                {
                    ErrorMessage = "Licence refused by the SSO service: " + (licences.ResultMessage ?? result?.Message);
                    return;
                }

                CustomerNo = licence.CustomerNo;
                PackageType = (DorlevelPack)licence.ProductId;
                IsInternalLicense = licence.LogoLicenseSummary.ProductCategory == ProductCategory.Dorlevel;
                if (IsInternalLicense)
                {
                    ConnectionString = sso.GetAppConnectionString(0);
                }

                DBProvider = (ConnectionString ?? "").IndexOf("Initial Catalog", StringComparison.OrdinalIgnoreCase) >= 0 ? DorlevelDBProvider.MsSql : DorlevelDBProvider.Oracle;
                IsSuccess = true;
            }
            catch (Exception ex)
            {
                ErrorMessage = "SSO service could not be reached: " + ex.Message;
            }
            finally
            {
                factory.Abort();
            }
        }
    }
}
