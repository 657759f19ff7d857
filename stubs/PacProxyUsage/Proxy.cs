// Stand-in for the PacProxyUsage library (not served by NuGet): the proxy for a URL from a proxy
// auto-config (PAC) script. It reads the script's PROXY entries ("PROXY host:port; DIRECT") and gives
// them as "host:port;host:port", or null when the script says DIRECT or can't be read.
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace PacProxyUsage
{
    public static class Proxy
    {
        public static string GetProxyForUrlUsingPac(string destinationUrl, string pacUri)
        {
            try
            {
                string script;
                using (var client = new WebClient())
                    script = client.DownloadString(pacUri);
                var proxies = Regex.Matches(script, @"PROXY\s+([A-Za-z0-9.\-]+:\d+)")
                    .Cast<Match>().Select(m => m.Groups[1].Value).Distinct().ToArray();
                return proxies.Length == 0 ? null : string.Join(";", proxies);
            }
            catch (WebException)
            {
                return null;
            }
        }
    }
}
