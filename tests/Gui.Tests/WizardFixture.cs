using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using Gui;
using Microsoft.Win32;
using SharpSetup.Base;
using SharpSetup.UI.Forms.Modern;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Gui.Tests
{
    /// <summary>
    /// What the host start (stubs/SharpSetup/run-gui.sh) lays out, once for all tests: the ERP's installation
    /// keys pointing at the SQL Server stand-in, the IIS stand-in under %windir% and the SoftHSM2 token. Each
    /// test gets a fresh installer session and runs the wizard on a UI thread of its own, where a timer
    /// records and closes every message box.
    /// </summary>
    public abstract class WizardFixture
    {
        protected static readonly string Library, Pin;
        protected static readonly int Slot;
        private static readonly ResourceManager Strings = new ResourceManager("Gui.Properties.Resources", typeof(ConfigInstallerStep).Assembly);
        protected readonly List<string> Messages = new List<string>();

        static WizardFixture()
        {
            var root = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(root.FullName, "Dorlevel.sln")))
                root = root.Parent;
            var work = Path.Combine(root.FullName, "out", "gui-tests");

            // No card saved by another suite's runs (the certificate step offers saved cards).
            Registry.LocalMachine.DeleteSubKeyTree(@"Software\Dorlevel\EFatura", false);
            var erp = Registry.LocalMachine.CreateSubKey(@"Software\Dorlevel\9.0");
            erp.SetValue("KokDizin", work);
            if (erp.GetValue("Sso") == null) erp.SetValue("Sso", "127.0.0.1:8733/SsoService");
            var ticari = erp.CreateSubKey("Ticari");
            ticari.SetValue("VeriTabaniTipi", "MSSQL");
            ticari.SetValue("VeriTabaniSunucusu", "127.0.0.1");
            ticari.SetValue("VeriTabaniAdi", "DORLEVEL");
            ticari.SetValue("VeriTabaniKullanicisi", "sa");
            ticari.SetValue("VeriTabaniSifresi", "Dorlevel.2024");
            ticari.SetValue("ProgramDizini", work);

            var iis = Path.Combine(work, "Windows", "System32", "inetsrv", "config");
            Directory.CreateDirectory(iis);
            File.Copy(Path.Combine(root.FullName, "stubs", "SharpSetup", "applicationHost.config"), Path.Combine(iis, "applicationHost.config"), true);
            Environment.SetEnvironmentVariable("windir", Path.Combine(work, "Windows"));

            var start = new ProcessStartInfo("bash", Path.Combine(root.FullName, "stubs", "SoftHsm", "make-token.sh")) { UseShellExecute = false, RedirectStandardOutput = true };
            using (var process = Process.Start(start))
            {
                var values = process.StandardOutput.ReadToEnd().Split('\n').Where(l => l.Contains("="))
                    .ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1));
                process.WaitForExit();
                Environment.SetEnvironmentVariable("SOFTHSM2_CONF", values["SOFTHSM2_CONF"]);
                Library = values["LIBRARY"];
                Pin = values["PIN"];
                Slot = int.Parse(values["SLOT"]);
            }
        }

        protected WizardFixture()
        {
            var msi = MsiConnection.Instance;
            msi.Properties.Clear();
            msi.Features["EFatura"] = new Feature { State = FeatureState.Local };
            msi.Features["EFaturaWebService"] = new Feature { State = FeatureState.Local };
            msi.SetProperty("PKCS11LIBRARY", Library);
            Globals.Variables.Clear();
        }

        protected static string Text(string name) => Strings.GetString(name);

        /// <summary>A control of the step shown, by name.</summary>
        protected static T Find<T>(Wizard wizard, string name) where T : Control => (T)wizard.CurrentStep.Controls.Find(name, true).Single();

        /// <summary>Shows the wizard with the steps (entering the first) and runs body on its UI thread.</summary>
        protected void RunWizard(Action<Wizard> body, params Func<ModernActionStep>[] steps)
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                var timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (s, e) => AnswerMessageBoxes();
                timer.Start();
                try
                {
                    var wizard = new Wizard("test", steps.Select(step => step()).ToArray());
                    wizard.Show();
                    body(wizard);
                    wizard.Dispose();
                }
                catch (Exception ex) { error = ex; }
                finally { timer.Dispose(); }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(TimeSpan.FromSeconds(90)), "the wizard did not finish");
            if (error != null) throw new Exception("UI thread failed", error);
        }

        private void AnswerMessageBoxes()
        {
            foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
            {
                Messages.Add(form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(form) as string ?? form.Text);
                form.DialogResult = DialogResult.OK;
                form.Close();
            }
        }
    }
}
