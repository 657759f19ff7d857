/*
 * Holds SSO application settings: versions and a connection string.
 */
namespace TalroVia.Models
{ 
    public class SSOAppSettings
    {
        public string Version { get; set; }
        public string ConnectionString { get; set; }
        public string OrgVersion { get; set; }

    }
}
