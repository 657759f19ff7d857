// The shortest installer program over the SharpSetup stand-in: the e-invoice setup's wizard with the
// configuration and certificate steps of 008, in that order. Arguments NAME=value set installer
// properties, as msiexec does. Before the wizard it asks the SSO service for the proxy settings and the
// e-invoice licence model; when the wizard closes it prints the installer properties and globals.
using System;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using Dorlevel.EFatura.DataObjects.Entity;
using Gui;
using Gui.Sso;
using Newtonsoft.Json;
using SharpSetup.Base;
using SharpSetup.UI.Forms.Modern;

namespace SetupHost
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            var msi = MsiConnection.Instance;
            msi.Features["EFatura"] = new Feature { State = FeatureState.Local };
            msi.Features["EFaturaWebService"] = new Feature { State = FeatureState.Local };
            foreach (var arg in args)
                msi.SetProperty(arg.Substring(0, arg.IndexOf('=')), arg.Substring(arg.IndexOf('=') + 1));
            Globals.SetVariable("SealUsage", true);
            Globals.SetVariable("eImzaReg", new TBLEIMZAREG());

            var sso = SsoClient.Instance();
            sso.ConfigureProxy();
            var proxy = WebRequest.DefaultWebProxy as WebProxy;
            Console.WriteLine($"SSO proxy: {(proxy == null ? WebRequest.DefaultWebProxy?.GetType().Name : proxy.Address?.ToString() ?? "none")}");
            var model = sso.GetEfLicenseModel();
            Console.WriteLine($"SSO licence model: {model.EFIntegrator} {model.EFModule}");
            sso.Dispose();

            Application.Run(new Wizard("e-Fatura Kurulumu", new ConfigInstallerStep(), new CertificateInstallerStep()));

            foreach (var property in msi.Properties.OrderBy(p => p.Key))
                Console.WriteLine($"{property.Key}={property.Value}");
            foreach (var variable in Globals.Variables)
                Console.WriteLine($"{variable.Key}={JsonConvert.SerializeObject(variable.Value, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore })}");
        }
    }
}
