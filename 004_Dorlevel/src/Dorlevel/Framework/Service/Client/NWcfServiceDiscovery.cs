/*
 * Finds service addresses at runtime with WS-Discovery over UDP multicast, returning the URI of
 * each announced endpoint that implements the given contract type.
 */
#region usings

using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceModel.Discovery;

#endregion

namespace Dorlevel.Framework.Service.Client
{
    [ComVisible(false)]
    public sealed class NWcfServiceDiscovery
    {
        public static string[] FindEndPoints(System.Type serviceInterfaceType)
        {
            var discoveryClient = new DiscoveryClient(new UdpDiscoveryEndpoint());
            try
            {
                var endpoints = discoveryClient.Find(new FindCriteria(serviceInterfaceType)).Endpoints;
                return endpoints.Select(s => s.Address.Uri.ToString()).ToArray();
            }
            finally
            {
                // Closed in finally, so the UDP client is released even when Find throws.
                discoveryClient.Close();
            }
        }
    }
}
