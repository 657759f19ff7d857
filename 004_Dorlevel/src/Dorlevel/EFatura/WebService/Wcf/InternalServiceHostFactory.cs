using EFaturaContracts.Interface;
using System;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.Web;

namespace Dorlevel.EFatura.WebService.Wcf
{
    public class InternalServiceHostFactory : WebServiceHostFactory
    {
        // Explicitly creating a host allows for code to be executed right after the host has opened.
        protected override ServiceHost CreateServiceHost(Type serviceType, Uri[] baseAddresses)
        {
            var host = new ServiceHost(serviceType, baseAddresses);

            host.AddServiceEndpoint(typeof(IInternalService), new WSHttpBinding(), "");
            host.Opened += host_Opened;

            return host;
        }
    
        static void host_Opened(object sender, EventArgs e)
        {
            // The host has opened, so ensure the service is ready to run as soon as possible.
            InternalService.Configure();
        }
    }
}
