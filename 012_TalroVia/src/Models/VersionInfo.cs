/*
 * Describes the running service: REST version "1.0", ERP info, the supported languages and the
 * local timezone as a whole-hour GMT offset. One shared instance is built on first access to Self
 * and reused afterwards, so these values reflect the machine's state at that moment.
 */
using TalroVia.Helpers;
using System.Text.Json.Serialization;

namespace TalroVia.Models
{
    public class VersionInfo
    {
        [JsonPropertyName("restVersion")]
        public string RestVersion { get; set; }

        [JsonPropertyName("erp")]
        public ERPInfo Erp { get; set; }

        [JsonPropertyName("languages")]
        public string[] Languages { get; set; }

        [JsonPropertyName("timezone")]
        public string Timezone { get; set; }

        public VersionInfo()
        {
            this.RestVersion = "1.0";
            this.Erp = new ERPInfo();

            #region Determine offset from GMT
            // Only whole hours are kept: +03:00 gives "GMT+3", -04:00 gives "GMT-4", zero gives
            // "GMT", and +05:30 gives "GMT+5", with the minutes dropped.
            int gmt = DateTimeOffset.Now.Offset.Hours;
            this.Timezone = "GMT" + (gmt == 0 ? "" : (gmt > 0 ? "+" : "-") + Math.Abs(gmt).ToString());
            #endregion

            this.Languages = LanguagesHelper.SupportedLanguages;
        }

        #region Singleton Section

        private static object lockMe = new object();

        private static VersionInfo _version;
        public static VersionInfo Self
        {
            get
            {
                // The outer check skips the lock once the instance exists.
                if (_version.isNotAssigned())
                {
                    lock (lockMe)
                    {
                        // Checked again inside the lock, so a thread that waited while another
                        // thread built the instance doesn't build a second one.
                        if (_version.isNotAssigned())
                        {
                            _version = new VersionInfo();
                        }
                    }
                }

                return _version;
            }
        }

        #endregion
    }
}
