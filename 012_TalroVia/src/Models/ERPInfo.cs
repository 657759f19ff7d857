/*
 * Describes the running ERP by name, package and version for JSON output; the constructor fills
 * all three, the name from a fixed string and the other two from SSOHelper.
 */
using TalroVia.Helpers;
using System.Text.Json.Serialization;

namespace TalroVia.Models
{
    public class ERPInfo
    {
        #region Properties
        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("package")]
        public string Package { get; set; }

        [JsonPropertyName("version")]
        public string Version { get; set; }
        #endregion

        public ERPInfo()
        {
            Name = "Dorlevel";
            Package = SSOHelper.GetSSOLicenceInfoPackage();
            Version = SSOHelper.GetSSOAppSettingVersion();
        }
    }
}
