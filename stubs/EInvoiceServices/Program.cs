// Stand-in for the e-invoice integrators' web services that 004's clients call (see README): e-Logo's
// PostBoxService (e-Fatura, e-Arşiv, e-Müstahsil, GİB's user list) and its signed e-Arşiv download, Isis,
// Vakıfbank, Veriban, Cybersoft and Welveto. Mono WCF services on BasicHttpBinding over HTTPS, each at its
// integrator's path under the address in einvoice-data.json; the users and their aliases come from that
// file; what they send is kept in memory (Store.cs) for as long as it runs. Its TLS certificate is the
// one Mono's HttpListener takes for the port (start.sh makes it).
// Usage: mono EInvoiceServices.exe [einvoice-data.json]
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Threading;
using Newtonsoft.Json;

namespace EInvoiceServices
{
    public class Settings
    {
        public string Address { get; set; }
        public User[] Users { get; set; }
    }

    // Mono's dispatcher hands on a service's FaultException wrapped by the reflection call that raised it, and
    // would answer an internal error: this answers the fault itself, with its code and reason.
    public class Faults : System.ServiceModel.Description.IServiceBehavior, System.ServiceModel.Dispatcher.IErrorHandler
    {
        public void AddBindingParameters(System.ServiceModel.Description.ServiceDescription description, ServiceHostBase host,
            System.Collections.ObjectModel.Collection<System.ServiceModel.Description.ServiceEndpoint> endpoints, System.ServiceModel.Channels.BindingParameterCollection parameters) { }

        public void ApplyDispatchBehavior(System.ServiceModel.Description.ServiceDescription description, ServiceHostBase host)
        {
            foreach (System.ServiceModel.Dispatcher.ChannelDispatcher dispatcher in host.ChannelDispatchers)
                dispatcher.ErrorHandlers.Add(this);
        }

        public void Validate(System.ServiceModel.Description.ServiceDescription description, ServiceHostBase host) { }

        public bool HandleError(Exception error) => true;

        public void ProvideFault(Exception error, System.ServiceModel.Channels.MessageVersion version, ref System.ServiceModel.Channels.Message fault)
        {
            var faultException = (error as System.Reflection.TargetInvocationException)?.InnerException as FaultException ?? error as FaultException;
            if (faultException != null)
                fault = System.ServiceModel.Channels.Message.CreateMessage(version, faultException.CreateMessageFault(), null);
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            var settings = JsonConvert.DeserializeObject<Settings>(File.ReadAllText(args.Length > 0 ? args[0] : "einvoice-data.json"));
            var binding = new BasicHttpBinding(BasicHttpSecurityMode.Transport) { MaxReceivedMessageSize = int.MaxValue };
            binding.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
            Func<object, Type, string, ServiceHost> host = (service, contract, path) =>
            {
                var serviceHost = new ServiceHost(service);
                serviceHost.AddServiceEndpoint(contract, binding, settings.Address + path);
                serviceHost.Description.Behaviors.Add(new Faults());
                serviceHost.Open();
                return serviceHost;
            };
            var elogo = new Store(settings.Users);
            // Each integrator keeps its own users' documents.
            var hosts = new[]
            {
                host(new ElogoPostBox(elogo), typeof(EFatura.EFaturaLogoService.PostBoxService), "/PostBoxService.svc"),
                host(new IsisPostBox(new Store(settings.Users)), typeof(EFatura.EFaturaIsisService.PostBoxService), "/ErpService.svc"),
                host(new VakifbankPostBox(new Store(settings.Users)), typeof(EFatura.EFaturaVakifBankService.PostBoxService), "/EIWSOIBProxy/PostBoxService"),
                host(new VeribanTransfer(new Store(settings.Users)), typeof(EFatura.EFaturaVeribanService.DorlevelService), "/DorlevelService.svc"),
                host(new Cybersoft(new Store(settings.Users)), typeof(ICybersoftConnector), "/connector/ws/dorlevelLogoConnectorService"),
                host(new WelvetoService(new Store(settings.Users)), typeof(IDorlevelClientInterfaceService), "/DorlevelClientInterfaceService.svc"),
            };

            // e-Logo's signed e-Arşiv documents: GET earchive.svc/getbysession/<session>/<uuid>.zip/
            var download = new HttpListener();
            // On the endpoint that Mono's WCF listens on for the port (all addresses).
            download.Prefixes.Add($"https://+:{new Uri(settings.Address).Port}/earchive.svc/");
            download.Start();
            Console.WriteLine($"e-invoice integrators' stand-in on {settings.Address}: {string.Join(", ", hosts.Select(h => h.Description.Endpoints[0].Address.Uri.AbsolutePath))}, /earchive.svc/");
            while (true)
            {
                var context = download.GetContext();
                try
                {
                    var parts = context.Request.Url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                    var doc = elogo.Find(parts[parts.Length - 2], Path.GetFileNameWithoutExtension(parts[parts.Length - 1]), "earchive");
                    context.Response.StatusCode = doc == null ? 404 : 200;
                    context.Response.ContentType = "application/zip";
                    if (doc != null)
                        context.Response.OutputStream.Write(doc.Data, 0, doc.Data.Length);
                }
                catch (FaultException)
                {
                    context.Response.StatusCode = 403;
                }
                context.Response.Close();
            }
        }
    }
}
