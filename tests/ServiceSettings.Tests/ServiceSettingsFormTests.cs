using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json.Nodes;
using System.Threading;
using System.Windows.Forms;
using Service_Settings;
using Service_Settings.Password;
using Xunit;

namespace ServiceSettings.Tests
{
    /// <summary>
    /// The form reads and writes ..\TalroVia\appsettings.json beside the folder it runs from, here
    /// the test's bin folder. The form's dialogs are answered by a timer on the UI thread.
    /// </summary>
    public class ServiceSettingsFormTests : IDisposable
    {
        private static readonly string ServiceFolder = ServiceSettingsController.NetMobileRestServiceFolder();
        private static readonly string ConfigPath = Path.Combine(ServiceFolder, "appsettings.json");
        private readonly List<string> _messages = new List<string>();
        private string _pfxPassword;

        public ServiceSettingsFormTests()
        {
            Directory.CreateDirectory(ServiceFolder);
            File.WriteAllText(ConfigPath, @"{
  ""AppSettings"": { ""Secret"": ""keep-me"", ""AccessTokenTimeOutAsMinutes"": 30, ""RefreshTokenTimeOutAsMinutes"": 60,
                     ""LogErrors"": true, ""LogInfo"": false, ""LogTrace"": false },
  ""Kestrel"": { ""EndPoints"": { ""Https"": { ""Url"": ""http://127.0.0.1:5000"" } } },
  ""Serilog"": { ""MinimumLevel"": ""Information"" }
}");
        }

        public void Dispose()
        {
            Directory.Delete(ServiceFolder, true);
        }

        // Runs body on a UI thread of its own, answering each dialog it opens: a message box is
        // recorded and closed, the password dialog gets _pfxPassword.
        private void RunUi(Action body)
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                var timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (s, e) => AnswerDialogs();
                timer.Start();
                try { body(); }
                catch (Exception ex) { error = ex; }
                finally { timer.Dispose(); }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(TimeSpan.FromSeconds(60)), "the form did not finish");
            if (error != null) throw new Exception("UI thread failed", error);
        }

        private void AnswerDialogs()
        {
            foreach (var form in Application.OpenForms.Cast<Form>().ToList())
            {
                if (form is PasswordInput)
                {
                    form.Controls.Find("passwordTextbox", true)[0].Text = _pfxPassword;
                    ((Button)form.Controls.Find("okButton", true)[0]).PerformClick();
                }
                else if (form.GetType().Name == "MessageBoxForm")
                {
                    var text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(form);
                    _messages.Add(text as string ?? form.Text);
                    form.DialogResult = DialogResult.OK;
                    form.Close();
                }
            }
        }

        private static T Find<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();

        [Fact]
        public void Open_LoadsTheServiceSettingsIntoTheForm()
        {
            RunUi(() =>
            {
                using (var form = new ServiceSettingsForm())
                {
                    Assert.Equal(30m, Find<NumericUpDown>(form, "accessTokenTimeoutNumeric").Value);
                    Assert.Equal(60m, Find<NumericUpDown>(form, "refreshTokenTimeoutNumeric").Value);
                    Assert.True(Find<CheckBox>(form, "errorCheckbox").Checked);
                    Assert.False(Find<CheckBox>(form, "infoCheckbox").Checked);
                    Assert.Equal("http://127.0.0.1:5000", Find<TextBox>(form, "httpsUrlTextbox").Text);
                    Assert.Equal(Path.Combine(ServiceFolder, "TalroVia.exe"), form.GetServicePathTextBox);
                }
            });
            // There is no service manager here: the status check reports it instead of failing.
            Assert.Contains("NetOpenX Rest Servisine ulaşılamadı.", _messages);
        }

        [Fact]
        public void Save_MergesTheEditedValuesIntoTheFileAndWarnsOnceWhenTheAddressChanges()
        {
            RunUi(() =>
            {
                using (var form = new ServiceSettingsForm())
                {
                    form.Show();
                    Find<NumericUpDown>(form, "accessTokenTimeoutNumeric").Value = 15;
                    Find<NumericUpDown>(form, "refreshTokenTimeoutNumeric").Value = 120;
                    Find<CheckBox>(form, "infoCheckbox").Checked = true;
                    Find<CheckBox>(form, "errorCheckbox").Checked = false;
                    Find<TextBox>(form, "httpsUrlTextbox").Text = "http://127.0.0.1:5100";
                    var save = Find<Button>(form, "saveButton");
                    save.PerformClick();
                    save.PerformClick();
                }
            });

            var root = JsonNode.Parse(File.ReadAllText(ConfigPath));
            Assert.Equal(15, (int)root["AppSettings"]["AccessTokenTimeOutAsMinutes"]);
            Assert.Equal(120, (int)root["AppSettings"]["RefreshTokenTimeOutAsMinutes"]);
            Assert.True((bool)root["AppSettings"]["LogInfo"]);
            Assert.False((bool)root["AppSettings"]["LogErrors"]);
            Assert.Equal("keep-me", (string)root["AppSettings"]["Secret"]);
            Assert.Equal("Information", (string)root["Serilog"]["MinimumLevel"]);
            Assert.Equal("http://127.0.0.1:5100", (string)root["Kestrel"]["EndPoints"]["Https"]["Url"]);
            Assert.Equal(1, _messages.Count(m => m.StartsWith("Servis adresi değiştirilğinde")));
            Assert.Equal(2, _messages.Count(m => m == "Ayarlar kaydedildi."));
        }

        [Fact]
        public void LogFolder_ThatDoesNotExistIsReported()
        {
            RunUi(() =>
            {
                using (var form = new ServiceSettingsForm())
                {
                    form.Show();
                    form.ContextMenuStrip.Items[0].PerformClick();
                }
            });
            Assert.Contains(Path.Combine(ServiceFolder, "Logs") + " klasörü bulunamadı, geçerli bir dosya yolu seçildiğinden emin olun.", _messages);
        }

        private static string OpenSsl(string args, string dir)
        {
            var p = Process.Start(new ProcessStartInfo("openssl", args) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardError = true });
            var err = p.StandardError.ReadToEnd();
            p.WaitForExit();
            Assert.True(p.ExitCode == 0, err);
            return Path.Combine(dir, args.Split(' ').SkipWhile(a => a != "-out").ElementAt(1));
        }

        // The import is the button's work once its file dialog has a name; the test hands the name
        // on as the dialog would.
        private string ImportCertificate(string fileName)
        {
            string hash = null;
            RunUi(() =>
            {
                using (var form = new ServiceSettingsForm())
                    hash = (string)typeof(ServiceSettingsForm).GetMethod("GetCertHashFromFile", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(form, new object[] { fileName });
            });
            return hash;
        }

        private static X509Certificate2[] StoredCopies(string thumbprint)
        {
            using (var store = new X509Store(StoreName.My, StoreLocation.LocalMachine))
            {
                store.Open(OpenFlags.ReadOnly);
                return store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false).Cast<X509Certificate2>().ToArray();
            }
        }

        [Fact]
        public void SslCertificate_PfxIsOpenedWithThePasswordAndStoredWhileACerWithoutKeyIsRefused()
        {
            var dir = Path.Combine(ServiceFolder, "certs");
            Directory.CreateDirectory(dir);
            OpenSsl("req -x509 -newkey rsa:2048 -nodes -subj /CN=talrovia.test -days 2 -keyout key.pem -out cert.pem", dir);
            var cer = OpenSsl("x509 -in cert.pem -outform DER -out cert.cer", dir);
            var pfx = OpenSsl("pkcs12 -export -inkey key.pem -in cert.pem -passout pass:s3cret -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1 -out cert.pfx", dir);
            var thumbprint = new X509Certificate2(cer).Thumbprint;
            try
            {
                Assert.Equal("", ImportCertificate(cer));
                Assert.Contains(_messages, m => m.Contains("Private Key bulunamadığından") && m.Contains(thumbprint));

                _pfxPassword = "s3cret";
                Assert.Equal(thumbprint, ImportCertificate(pfx));
                Assert.NotEmpty(StoredCopies(thumbprint));
            }
            finally
            {
                using (var store = new X509Store(StoreName.My, StoreLocation.LocalMachine))
                {
                    store.Open(OpenFlags.ReadWrite);
                    foreach (var c in StoredCopies(thumbprint))
                        store.Remove(c);
                }
            }
        }
    }
}
