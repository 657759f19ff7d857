using System;
using System.Collections;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace SetupCustomAction.Tests
{
    public class CustomInstallerTests
    {
        // The Windows installer calls OnBeforeUninstall before it removes files; Mono's
        // Installer.Uninstall does not, so the test calls it as that host would.
        private class UninstallHost : CustomInstaller
        {
            public void BeforeUninstall(IDictionary savedState) => OnBeforeUninstall(savedState);
        }

        // Starts a copy of sleep named ServiceSettings from the given folder, under a shell that
        // stays its parent and ends with it: the shell keeps a backslash in the folder name a plain
        // character, and Mono names its own children by what it started.
        private static Process StartServiceSettingsIn(string folder)
        {
            var script = "mkdir -p \"$1\" && cp /bin/sleep \"$1/ServiceSettings\" && \"$1/ServiceSettings\" 60; true";
            var shell = Process.Start(new ProcessStartInfo("/bin/sh", $"-c '{script}' sh '{folder}'") { UseShellExecute = false });
            Thread.Sleep(500);
            return shell;
        }

        [Fact]
        public void Uninstall_ClosesTheProductsServiceSettingsAndLeavesOtherCopiesRunning()
        {
            var root = Path.Combine(Path.GetTempPath(), "setupca_" + Guid.NewGuid().ToString("N"));
            // The product folder, as the Windows path TalroVia\ServiceSettings reads on this file system.
            var product = StartServiceSettingsIn(Path.Combine(root, "TalroVia\\ServiceSettings"));
            var other = StartServiceSettingsIn(Path.Combine(root, "Other"));
            try
            {
                var installer = new UninstallHost { Context = new InstallContext() };

                // cmd.exe and sc do not exist here: the service steps fail quietly and the step goes on.
                installer.BeforeUninstall(new Hashtable());

                Assert.True(product.WaitForExit(5000));
                Assert.False(other.HasExited);
            }
            finally
            {
                foreach (var p in Process.GetProcessesByName("ServiceSettings"))
                    if (p.MainModule.FileName.StartsWith(root)) p.Kill();
                Process.Start("rm", $"-rf '{root}'").WaitForExit();
            }
        }
    }
}
