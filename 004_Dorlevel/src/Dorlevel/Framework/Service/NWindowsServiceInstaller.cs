/*
 * Registers the service to start automatically under the LocalSystem account. The subclass
 * supplies the service name and the display name.
 */
using System.ServiceProcess;
using System.Configuration.Install;
using System.ComponentModel;

namespace Dorlevel.Framework.Service
{
    /// <summary>
    /// RunInstaller(true) lets installer tools such as installutil find this class.
    /// </summary>
    [RunInstaller(true)]
    [System.Runtime.InteropServices.ComVisible(false)]
    public abstract class NWindowsServiceInstaller : Installer
    {
        protected abstract string GetBaseServiceName();
        protected abstract string GetInstallerDescription();
        public NWindowsServiceInstaller()
        {
            ServiceProcessInstaller processInstaller = new ServiceProcessInstaller();
            ServiceInstaller serviceInstaller = new ServiceInstaller();

            //set the privileges
            processInstaller.Account = ServiceAccount.LocalSystem;
            // LocalSystem needs no credentials, so both are cleared.
            processInstaller.Username = null;
            processInstaller.Password = null;

            // The display name comes from GetInstallerDescription, not from GetBaseServiceName.
            serviceInstaller.DisplayName = GetInstallerDescription();
            serviceInstaller.StartType = ServiceStartMode.Automatic;
            serviceInstaller.ServiceName = GetBaseServiceName();
            this.Installers.Add(processInstaller);
            this.Installers.Add(serviceInstaller);
        }
    }
}
