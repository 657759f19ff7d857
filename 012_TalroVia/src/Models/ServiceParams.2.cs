/*
 * Plain settings record that ServiceParamManager fills with defaults, reads from JSON and writes
 * back; there AccessTokenTimeOut defaults to 5 and RefreshTokenTimeOut to 10.
 */
namespace TalroVia.Models
{
    public class ServiceParams
    {
        public int AccessTokenTimeOut { get; set; }
        public int RefreshTokenTimeOut { get; set; }
        public bool LogVerbose { get; set; }
        public bool LogDebug { get; set; }
        public bool LogInfo { get; set; }
        public bool LogWarning { get; set; }
        public bool LogErrors { get; set; }
        public bool LogFatal { get; set; }
        public bool CheckIDMTokenEveryRequest { get; set; }
    }
}
