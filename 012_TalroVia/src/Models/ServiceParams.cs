/*
 * Holds the service's runtime settings: the HTTP and HTTPS addresses, the certificate hash, thread
 * and queue limits, the token time-outs, a switch for each log level and the push notification
 * address. Configuration binding fills these properties. Each ConfigurationKeyName attribute reads
 * a property from a key with another name. Serialize hands the whole object to the shared
 * serializer helper.
 */
using System.Reflection.Metadata;
using Serilog;
using System.Text.Json.Serialization;
using System.Text.Json;
using System.ComponentModel.DataAnnotations;
using TalroVia.Helpers;
using Microsoft.Extensions.Configuration;

namespace TalroVia.Models
{
    public class ServiceParams
    {
        public string? ServiceHttpUrl { get; set; }
        public string? ServiceHttpsUrl { get; set; }
        public string? ServiceHttpsCertificateHash { get; set; }
        public int MaxThreadCount { get; set; }
        public int MinThreadCount { get; set; }
        public int QueueIdleTime { get; set; }
        /// <summary>
        /// appsettings.json names the two time-outs as ServiceSettings writes them.
        /// </summary>
        [ConfigurationKeyName("AccessTokenTimeOutAsMinutes")]
        public int AccessTokenTimeOut { get; set; }
        [ConfigurationKeyName("RefreshTokenTimeOutAsMinutes")]
        public int RefreshTokenTimeOut { get; set; }
        public bool LogErrors { get; set; }
        public bool LogInfo { get; set; }
        /// <summary>
        /// ServiceSettings calls the verbose switch LogTrace.
        /// </summary>
        [ConfigurationKeyName("LogTrace")]
        public bool LogVerbose { get; set; }
        public bool LogDebug { get; set; }
        public bool LogWarning { get; set; }
        public bool LogFatal { get; set; }
        public bool DisposeWhenTokenExpired { get; set; }
        /// <summary>
        /// Starts as false, so when the key is missing from configuration, the IDM token is not
        /// checked on every request.
        /// </summary>
        public bool CheckIDMTokenEveryRequest { get; set; } = false;
        public string PushNotificationServiceAddress { get; set; }

        /// <summary>
        /// Returns the string that NtMblJSonSerializer&lt;ServiceParams&gt;.Serialize makes from
        /// this instance. Every public property is included.
        /// </summary>
        public string Serialize()
        {

            return NtMblJSonSerializer<ServiceParams>.Serialize(this);

        }
    }
}
