/*
 * Runs the process as a Windows service and tells install tools how to register it. Main hands one
 * service instance to the service control manager, which then drives its start and stop.
 * ProjectInstaller registers the service to start automatically under the local system account.
 */
using System.Collections.Generic;
using System.ServiceProcess;
using RDotNet;
using Microsoft.Owin.Hosting;
using Microsoft.Owin;
using System.Configuration.Install;
using System.ComponentModel;
using System.Security.Permissions;

namespace MelvoVio
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
            { 
                new MelvoVio() 
            };
            // Run blocks until the services stop, so code after it runs only at shutdown.
            ServiceBase.Run(ServicesToRun);
           
        }
    }

    /// <summary>
    /// RunInstaller(true) lets install tools such as InstallUtil find this class by reflection.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private System.ComponentModel.IContainer components = null;
        private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstaller1;
        private System.ServiceProcess.ServiceInstaller serviceInstaller1;

        public ProjectInstaller()
        {
            InitializeComponent();
        }

        private void serviceInstaller1_AfterInstall(object sender, InstallEventArgs e)
        {

        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary> 
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
            this.serviceInstaller1 = new System.ServiceProcess.ServiceInstaller();
            // 
            // serviceProcessInstaller1
            // 
            this.serviceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.serviceProcessInstaller1.Password = null;
            this.serviceProcessInstaller1.Username = null;
            // 
            // serviceInstaller1
            // 
            this.serviceInstaller1.Description = "Dorlevel AI Service";
            this.serviceInstaller1.DisplayName = "Dorlevel AI Service";
            this.serviceInstaller1.ServiceName = "MelvoVio";
            this.serviceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            this.serviceInstaller1.AfterInstall += new InstallEventHandler(this.serviceInstaller1_AfterInstall);
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceProcessInstaller1,
            this.serviceInstaller1});

        }

        #endregion
    }
}
