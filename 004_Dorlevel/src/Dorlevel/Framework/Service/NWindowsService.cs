/*
 * Base Windows service that hosts a WCF ServiceHost built by a subclass. OnStart runs
 * InitializeService: the DAL hook, the address lookup, host creation, tracing of host lifecycle
 * events, endpoints and then behaviours. It then calls StartService and opens the host. OnStop and
 * OnShutdown both close the host (or abort it if faulted) and always call StopService. The static
 * InitializeForSingleInstance uses a machine-wide named mutex keyed by the calling assembly's GUID
 * to allow one running instance. It runs the console handler when a "/console" argument is present
 * and the service handler otherwise.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceProcess;
using System.Threading;
using System.Reflection;
using Dorlevel.Framework.Diagnostics.Tracing;
using Dorlevel.Framework.Types;
using Dorlevel.Framework.Utils.Extensions;
using Dorlevel.Framework.Settings;
using System.IO;

namespace Dorlevel.Framework.Service
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public abstract class NWindowsService : ServiceBase
    {
        #region Service Methods
        /// <summary>
        /// Null until OnStart builds it, which is why Internal_Stop checks it first.
        /// </summary>
        ServiceHost Host = null;
        /// <summary>
        /// All three hooks receive the address from GetEndpointAddress. They are called in this
        /// order: host, endpoints, behaviours. All run before the host is opened.
        /// </summary>
        protected abstract ServiceHost InitializeServiceHost(string address);
        protected abstract void InitializeEndpoints(ServiceHost Host, string address);
        protected abstract void InitializeBehaviours(ServiceHost Host);
        /// <summary>
        /// Called from the base constructor, so an override runs before the derived constructor
        /// body and must not rely on state that body sets.
        /// </summary>
        protected abstract string GetServiceName();

        void host_Closed(object sender, EventArgs e)
        {
            NSingleton<NTrace>.Instance().Info("Host closed.", false);
        }

        void host_Closing(object sender, EventArgs e)
        {
            NSingleton<NTrace>.Instance().Info("Closing host.", false);
        }

        void host_Opened(object sender, EventArgs e)
        {
            NSingleton<NTrace>.Instance().Info("Host opened, waiting for connections.", false);
        }

        void host_Opening(object sender, EventArgs e)
        {
            NSingleton<NTrace>.Instance().Info("Opening host.", false);
        }

        /// <summary>
        /// StartService runs after the host is configured but before it opens. StopService runs
        /// after the host is closed, even if closing throws.
        /// </summary>
        protected abstract void StartService();
        protected abstract void StopService();

        /// <summary>
        /// A faulted host cannot be closed, so it is aborted instead. The finally block makes sure
        /// StopService runs. An exception from Close still propagates after StopService.
        /// </summary>
        protected void Internal_Stop()
        {
            try
            {
                if (Host.Assigned())
                {
                    if (Host.State == CommunicationState.Faulted) Host.Abort();
                    else Host.Close();
                }
            }
            finally
            {
                StopService();
            }
        }

        /// <summary>
        /// By default the address comes from the "ConnectionAddr" setting.
        /// </summary>
        protected virtual string GetEndpointAddress()
        {
            return NWcfServiceUtils.GetEndpointAddress();
        }

        protected virtual void DALConfigure()
        {
        }

        void InitializeService()
        {
            // The DAL hook runs first, before the address is read or the host exists.
            DALConfigure();
            var connectionAddr = GetEndpointAddress();
            NSingleton<NTrace>.Instance().Verbose(string.Format("Address information obtained : {0}", connectionAddr), false);
            NSingleton<NTrace>.Instance().Verbose("Initializing host", false);
            Host = InitializeServiceHost(connectionAddr);
            // The handlers are attached before the host is opened so that the Opening and Opened
            // events are traced.
            Host.Opening += new EventHandler(host_Opening);
            Host.Opened += new EventHandler(host_Opened);
            Host.Closing += new EventHandler(host_Closing);
            Host.Closed += new EventHandler(host_Closed);
            NSingleton<NTrace>.Instance().Info("Service host initialized.", false);

            NSingleton<NTrace>.Instance().Verbose(string.Format("Initializing endpoint @{0}", connectionAddr), false);
            InitializeEndpoints(Host, connectionAddr);
            NSingleton<NTrace>.Instance().Info("Endpoints initialized.", false);
            InitializeBehaviours(Host);
            NSingleton<NTrace>.Instance().Info("Behaviours set.", false);
        }
        #endregion

        #region Constructor, Destructor
        public NWindowsService()
        {
            // The trace root is set before any trace call, so service logs go under the service
            // executable's directory.
            NTraceBase<NTraceMsgPack, NTrace>.RootPath = AppDomain.CurrentDomain.BaseDirectory;
            this.ServiceName = GetServiceName();
            this.CanStop = true;
            this.CanShutdown = true;
            this.CanPauseAndContinue = false;
            this.CanHandlePowerEvent = false;
            this.CanHandleSessionChangeEvent = false;

            this.EventLog.Log = "Application";
        }
        #endregion

        /// <summary>
        /// Both the GUID and title attributes must be present on the calling assembly; otherwise
        /// the [0] index throws. GetCallingAssembly resolves to whichever assembly calls this
        /// method directly. The "Global\" prefix makes the mutex visible across sessions. The mutex
        /// is disposed after the chosen handler returns.
        /// </summary>
        public static void InitializeForSingleInstance(string[] args, GetTraceSettingsHandler tsHnd, ExecModeHandler cmHnd, ExecModeHandler smHnd)
        {
            var assembly = Assembly.GetCallingAssembly();
            var guid = ((System.Runtime.InteropServices.GuidAttribute)assembly.GetCustomAttributes(typeof(System.Runtime.InteropServices.GuidAttribute), true)[0]).Value;
            var title = ((AssemblyTitleAttribute)assembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), true)[0]).Title;
            var mutex = new Mutex(false, @"Global\" + guid);

            try
            {
                NTraceBase<NTraceMsgPack, NTrace>.RootPath = Path.GetDirectoryName(new Uri(assembly.CodeBase).LocalPath);

                // Trace settings come from the caller before the first trace message, which may be
                // the already-running notice.
                NTraceBase<NTraceMsgPack, NTrace>.TraceSettings = tsHnd();

                // A zero timeout makes the check non-blocking: a second instance logs a message
                // and returns instead of waiting.
                bool tryRes = mutex.WaitOne(0, false);
                if (tryRes == false)
                {
                    NSingleton<NTrace>.Instance().Info(string.Format("'{0}' nolu '{1}' uygulamasının bir örneği zaten çalışıyor.", guid, title), false);
                    return;
                }
                
                var allParams = args.ToList();
                // Matching ignores case, so args such as { "/CONSOLE" } select cmHnd.
                tryRes = allParams.Where(IsConsoleArgument).Count() > 0;

                if (tryRes) cmHnd();
                else smHnd();
            }
            finally
            {
                if (mutex != null) mutex.Dispose();
            }
        }

        private static bool IsConsoleArgument(string argument)
        {
            return argument.Equals("/console", StringComparison.InvariantCultureIgnoreCase);
        }

        public delegate void ExecModeHandler();
        public delegate NTraceSettings GetTraceSettingsHandler();

        /// <summary>
        /// Any startup failure is traced and rethrown, so the service control manager sees that the
        /// start failed.
        /// </summary>
        protected sealed override void OnStart(string[] args)
        {
            try
            {
                InitializeService();

                NSingleton<NTrace>.Instance().Verbose("Starting service", false);
                StartService();
                Host.Open();
            }
            catch (Exception e)
            {
                NSingleton<NTrace>.Instance().Error("Error starting service", e, false);
                throw;
            }
        }

        protected sealed override void OnStop()
        {
            Internal_Stop();
        }

        protected sealed override void OnShutdown()
        {
            Internal_Stop();
        }
    }
}
