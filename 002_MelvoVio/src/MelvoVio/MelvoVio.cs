/*
 * Runs as a Windows service that hosts the OWIN Web API pipeline built by Startup. The
 * constructor's first Utils.Log call runs the Utils static constructor, which loads settings and
 * prepares Python and R, or ends the process. OnStart then opens the listener, and OnStop disposes
 * it.
 */
using System;
using System.ServiceModel;
using System.ServiceProcess;
using System.Web;
using Microsoft.Owin.Hosting;

namespace MelvoVio
{
    public partial class MelvoVio : ServiceBase
    {
        private IDisposable _server;

        public MelvoVio()
        {
            InitializeComponent();

            Utils.Log("Service Starting", LogType.OperationLog);
        }

        protected override void OnStart(string[] args)
        {
            // The "*" host binds every host name on ServicePort. The returned handle is the only
            // way to stop the listener later.
            _server = WebApp.Start<Startup>("http://*:" + Utils.Settings.ServicePort + "/");
            Utils.Log("Service Started: http://" + Environment.MachineName + ":" + Utils.Settings.ServicePort, LogType.OperationLog);
        }

        protected override void OnStop()
        {
            // Null when OnStart never ran, or threw before the assignment.
            if (_server != null)
            {
                _server.Dispose();
            }

            base.OnStop();

            Utils.Log("Service Stopped", LogType.OperationLog);
        }
    }

    public class PythonVadeGunuTahminInput
    {
        public bool fMerkezIsletme { get; set; }
        public bool fMerkezSube { get; set; }
        public bool fSubelerDahil { get; set; }
    }

    public class PythonFaturaVadeGunuTahminInput
    {
        public bool fMerkezIsletme { get; set; }
        public bool fMerkezSube { get; set; }
        public bool fSubelerDahil { get; set; }
        public string fCariKodu { get; set; }
        public double fBorc { get; set; }
        public string fPlasiyer { get; set; }
        public string fProje { get; set; }
        public int fDovizTipi { get; set; }
        public string fHareketTuru { get; set; }
        public int fBelgeVadeGun { get; set; }
    }
}
