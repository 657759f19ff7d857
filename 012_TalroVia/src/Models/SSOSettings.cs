/*
 * Holds SSO connection settings: a login timeout, a connection string and two service addresses.
 */
namespace TalroVia.Models
{
    public class SSOSettings
    {
        public int LoginTimeout { get; set; }
        public string ConnectionString { get; set; }
        public string LicenseServerUrl { get; set; }
        public string SsoServiceAddr { get; set; }
    }
}
