using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.ServiceProcess;
using System.Text;
using BriraRia;
using Dorlevel.Framework.SsoService.SsoContracts.Security;
using MelvoVio;
using Newtonsoft.Json;
using RDotNet;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MelvoVio.Tests
{
    /// <summary>
    /// The service as it runs behind its licence check. Utils' static constructor asks the SSO
    /// service for the licence and ends the process when it is refused, as the SSO stand-in always
    /// does; the tests begin behind that check: Utils is marked initialised (Mono keeps that flag in
    /// the class's vtable) and gets what its constructor sets (its lock, the settings, the SSO
    /// details with the connection string, the Python and R set-up), then the service's own OnStart
    /// hosts the Web API on a free port of 127.0.0.1.
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        public readonly HttpClient Client;
        private readonly global::MelvoVio.MelvoVio _service;

        [DllImport("__Internal")] private static extern IntPtr mono_domain_get();
        [DllImport("__Internal")] private static extern IntPtr mono_class_from_mono_type(IntPtr type);
        [DllImport("__Internal")] private static extern IntPtr mono_class_vtable(IntPtr domain, IntPtr klass);

        public ServiceFixture()
        {
            // MonoVTable.initialized (Mono 6.8, 64-bit): the byte after rank.
            Marshal.WriteByte(mono_class_vtable(mono_domain_get(), mono_class_from_mono_type(typeof(Utils).TypeHandle.Value)), 45, 1);
            typeof(Utils).GetField("lockObj", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, new object());
            Utils.Settings = AppSettings<MySettings>.Load();
            Utils.Settings.ServicePort = FreePort();
            Utils.DorlevelDetails = new NetDetails(Utils.Settings.SSOServiceURL, Utils.Settings.ConnectionString);
            Utils.SetPythonEnvironment();
            Utils.SetREnvironment();
            Utils._REngine = REngine.GetInstance();
            Utils._REngine.Initialize();

            _service = new global::MelvoVio.MelvoVio();
            typeof(ServiceBase).GetMethod("OnStart", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(_service, new object[] { new string[0] });
            Client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:" + Utils.Settings.ServicePort + "/api/AI/"), Timeout = TimeSpan.FromMinutes(5) };
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static string Base64Json(object value) => Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)));

        /// <summary>A request of a trusted caller of the suite, with its ERP session in DORLEVELTEST.</summary>
        public HttpRequestMessage Request(HttpMethod method, string action, object body = null)
        {
            var request = new HttpRequestMessage(method, action);
            request.Headers.Add(DorlevelTrustedAttribute.HeaderName, CipherUtility.Encrypt<AesManaged>(DorlevelTrustedAttribute.TrustedName));
            request.Headers.Add(NetContextAttribute.HeaderName, Base64Json(new NetContextInfo
            {
                DbName = "DORLEVELTEST", UserName = "DEMO", DorlevelUserId = 10, BranchId = 0, IsletmeKodu = 0, Merkezmi = true,
                Dorlevel_UserGrp = 1, Log_Tutulacak = "H", IleriGuvenlikSistemi = "H", NetKey = "K"
            }));
            if (body != null) request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            return request;
        }

        public T Send<T>(HttpRequestMessage request)
        {
            var response = Client.SendAsync(request).Result;
            var text = response.Content.ReadAsStringAsync().Result;
            Assert.True(response.IsSuccessStatusCode, response.StatusCode + " " + text);
            return JsonConvert.DeserializeObject<T>(text);
        }

        public void Dispose()
        {
            typeof(ServiceBase).GetMethod("OnStop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(_service, null);
            Client.Dispose();
        }
    }

    [CollectionDefinition("Service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }
}
