/*
 * Before uninstall, stops and deletes a Windows service through cmd, then kills matching
 * ServiceSettings processes, and only then runs the base uninstall step. Each command and each
 * kill swallows its own exceptions, so a failing step does not stop the uninstall.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Configuration.Install;

namespace SetupCustomAction
{
    [RunInstaller(true)]
    public class CustomInstaller : Installer
    {
        /// <summary>
        /// Cleanup runs before the base call so the service is gone before the rest of uninstall
        /// proceeds.
        /// </summary>
        protected override void OnBeforeUninstall(IDictionary savedState)
        {
            StopAndDeleteService();
            base.OnBeforeUninstall(savedState);
        }

        private void StopAndDeleteService()
        {
            string serviceName = "TalroVia";

            // Servisi durdur
            ExecuteCommand($"net stop {serviceName}");
            // Servisi sil
            ExecuteCommand($"sc delete {serviceName}");

            // ServiceSettings uygulamasını kapat
            foreach (var process in Process.GetProcessesByName("ServiceSettings"))
            {
                try
                {
                    // MainModule can throw for processes this one cannot inspect; the catch skips
                    // those, and the path check leaves same-named processes from other folders
                    // running.
                    if (process.MainModule.FileName.Contains("TalroVia\\ServiceSettings"))
                    {
                        process.Kill();
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private void ExecuteCommand(string command)
        {
            try
            {
                // /c makes cmd exit once the command finishes.
                var processStartInfo = new ProcessStartInfo("cmd.exe", $"/c {command}")
                {
                    WindowStyle = ProcessWindowStyle.Hidden,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                    Verb = "runas"
                };

                using (var process = Process.Start(processStartInfo))
                {
                    // Reading the redirected streams drains their pipes before waiting for exit.
                    process.StandardOutput.ReadToEnd();
                    process.StandardError.ReadToEnd();
                    process.WaitForExit();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
