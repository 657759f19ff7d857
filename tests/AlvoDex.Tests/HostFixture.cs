using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using CollectionApi;
using LogoHost;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AlvoDex.Tests
{
    /// <summary>
    /// Lays the plug-in out as the host does (appSettings.xml beside it pointing at the collection
    /// API stand-in, LogoUserForm.xml two folders above it), starts the collection API stand-in and,
    /// when it isn't running, the SQL Server stand-in with the parts' databases.
    /// </summary>
    public class HostFixture : IDisposable
    {
        public static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;
        public readonly CollectionApiServer Api;
        public readonly string ServiceUrl;

        public HostFixture()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Api = new CollectionApiServer(port, Path.Combine(Folder, "sql-templates.json"));
            Api.Start();
            ServiceUrl = $"http://127.0.0.1:{port}/etahsilatapi/api/v1";
            File.WriteAllText(Path.Combine(Folder, "appSettings.xml"), $"<appSettings><add key=\"ServiceUrl\" value=\"{ServiceUrl}\" /></appSettings>");
            File.Copy(Path.Combine(Folder, "LogoUserForm.xml"), Path.Combine(Folder, "..", "..", "LogoUserForm.xml"), true);
            EnsureSqlServer();
        }

        private static void EnsureSqlServer()
        {
            try
            {
                using (new TcpClient("127.0.0.1", 1433)) return;
            }
            catch (SocketException) { }
            var start = Process.Start(new ProcessStartInfo("bash", Path.GetFullPath(Path.Combine(Folder, "..", "..", "..", "..", "..", "stubs", "SqlServer", "start.sh"))) { UseShellExecute = false });
            start.WaitForExit();
        }

        /// <summary>
        /// A host of the given ERP (its data file) with the plug-in loaded by its ProgId.
        /// </summary>
        public PluginHost Host(string erp)
        {
            var host = new PluginHost(Path.Combine(Folder, erp + ".json"));
            host.Load(Path.Combine(Folder, "AlvoDex.dll"), "AlvoDex.AppInit");
            return host;
        }

        public JObject Send(PluginHost host, int requestType, object body = null, int requestDetailType = 0)
        {
            var request = JsonConvert.SerializeObject(new
            {
                requestType,
                requestDetailType,
                requestBody = body == null ? null : body as string ?? JsonConvert.SerializeObject(body),
                accessToken = "token-1",
                serviceUrl = ServiceUrl
            });
            return JObject.Parse(host.ExecuteAction(request));
        }

        public void Dispose() => Api.Stop();
    }
}
