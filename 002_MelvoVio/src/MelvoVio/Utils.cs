/*
 * Holds process-wide state: the settings, the NetDetails result and a single R engine. The static
 * constructor runs on first use of Utils and loads settings before anything logs. It sets up the
 * Python and R environments only when NetDetails reports success; otherwise it logs the error and
 * ends the process. Log serializes file appends across threads, and GetUserIP picks a client
 * address from an OWIN request.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.ServiceModel;
using System.ServiceProcess;
using System.Web;
using RDotNet;

namespace MelvoVio
{
    public static class Utils
    {
        public static MySettings Settings;
        public static BriraRia.NetDetails DorlevelDetails;
        private static object lockObj = new object();

        public static REngine _REngine;

        static Utils()
        {
            // This must come before the first Log call, because Log reads the Settings flags.
            Settings = AppSettings<MySettings>.Load();

            Log("Service Settings Ready", LogType.OperationLog);

            DorlevelDetails = new BriraRia.NetDetails(Settings.SSOServiceURL, Settings.ConnectionString);

            if (DorlevelDetails.IsSuccess)
            {
                Log("SSO Details Ready > CustomerNo: " + DorlevelDetails.CustomerNo + ", IsInternalLicense: " + DorlevelDetails.IsInternalLicense.ToString()
                    + ", PackageType: " + DorlevelDetails.PackageType + ", DBProvider: " + DorlevelDetails.DBProvider, LogType.OperationLog);

                if (DorlevelDetails.IsInternalLicense)
                {
                    // Only whether a connection string arrived is logged, never its text.
                    Log("SSO ConnectionString: " + (string.IsNullOrEmpty(DorlevelDetails.ConnectionString) ? "(empty)" : "(received)"), LogType.OperationLog);
                }

                SetPythonEnvironment();

                Log("Python Environment Ready", LogType.OperationLog);

                SetREnvironment();

                // SetREnvironment has to run first, because R.NET reads those paths when it
                // creates the engine.
                _REngine = REngine.GetInstance();

                _REngine.Initialize();

                Log("R Environment Ready", LogType.OperationLog);
            }
            else
            {
                Log(DorlevelDetails.ErrorMessage, LogType.OperationLog);

                // Ends the whole process, including the hosting service, with exit code 0.
                Environment.Exit(0);
            }
        }

        public static string GetUserIP(Microsoft.Owin.IOwinRequest req)
        {
            // Lookup order is the first X-Forwarded-For entry, then the socket's remote address,
            // then a REMOTE_ADDR header. If all are blank, whatever the last lookup returned is
            // passed back, possibly null.
            string ipAddress = req.Headers["X-Forwarded-For"];

            if (!string.IsNullOrWhiteSpace(ipAddress))
            {
                // For "a, b, c" this keeps "a"; the split does not trim spaces.
                ipAddress = ipAddress.Split(',')[0];
            }

            if (string.IsNullOrWhiteSpace(ipAddress))
            {
                ipAddress = Convert.ToString(req.RemoteIpAddress);
            }

            if (string.IsNullOrWhiteSpace(ipAddress))
            {
                ipAddress = req.Headers["REMOTE_ADDR"];
            }

            return ipAddress;
        }

        public static void Log(string Msg, LogType log = LogType.OperationLog)
        {
            if (Settings.SaveLog)
            {
                // The lock stops concurrent requests from interleaving on the same file. Each
                // entry is prefixed with the local time in the current culture's default format.
                lock (lockObj)
                {
                    switch (log)
                    {
                        case LogType.OperationLog:
                            if (Settings.SaveOperationLog)
                            {
                                File.AppendAllText(AppDomain.CurrentDomain.BaseDirectory + "\\log_operation.txt", DateTime.Now + " " + Msg + Environment.NewLine);
                            }

                            break;
                        case LogType.MethodLog:
                            if (Settings.SaveMethodLog)
                            {
                                File.AppendAllText(AppDomain.CurrentDomain.BaseDirectory + "\\log_method.txt", DateTime.Now + " " + Msg + Environment.NewLine);
                            }

                            break;
                        case LogType.ExceptionLog:
                            if (Settings.SaveExceptionLog)
                            {
                                File.AppendAllText(AppDomain.CurrentDomain.BaseDirectory + "\\log_exception.txt", DateTime.Now + " " + Msg + Environment.NewLine);
                            }

                            break;
                    }
                }
            }
        }

        public static void SetPythonEnvironment()
        {
            string pythonPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Python64");

            Environment.SetEnvironmentVariable("PYTHONNET_PYDLL", Settings.PythonDll ?? Path.Combine(pythonPath, "python38.dll"), EnvironmentVariableTarget.Process);
            // For this process only, PATH becomes just the Python64 folder; the machine-wide value
            // is not changed.
            Environment.SetEnvironmentVariable("PATH", pythonPath, EnvironmentVariableTarget.Process);
            Environment.SetEnvironmentVariable("PYTHONHOME", Settings.PythonHome ?? pythonPath, EnvironmentVariableTarget.Process);
            // site-packages always comes from Python64, even when PythonHome points elsewhere.
            Environment.SetEnvironmentVariable("PYTHONPATH", Path.Combine(pythonPath, "Lib", "site-packages"), EnvironmentVariableTarget.Process);
        }

        public static void SetREnvironment()
        {
            string rHome = Settings.RHome ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "R64");

            // Hands the x64 binaries folder and the R home to R.NET, which sets the process
            // variables it needs.
            REngine.SetEnvironmentVariables(Path.Combine(rHome, "bin", "x64"), rHome);
        }
    }
}
