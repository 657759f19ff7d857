/*
 * Provides a Windows Forms window for a background service: it shows the service folder and
 * status, starts and stops the service, and edits token lifetimes, log levels and the HTTPS
 * address. User actions are passed to ServiceSettingsController, which is given this form. The
 * form exposes public setters and LoadAppSettingsToUI for filling its controls. Saving builds a
 * new ApplicationConfig from the current control values and hands it to the controller. The
 * certificate button reads a .pfx, .cer or .pem file, installs it in the LocalMachine Personal
 * store when required, and keeps its thumbprint.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using Service_Settings.Password;

namespace Service_Settings
{
    public class ServiceSettingsForm : Form
    {

        private ServiceSettingsController _controller;
        /// <summary>
        /// Holds the thumbprint of the last certificate chosen with the certificate button, or ""
        /// when loading failed or was cancelled.
        /// </summary>
        private string fCertHash;
        /// <summary>
        /// The HTTPS URL as last loaded or saved; saving compares the text box against it to decide
        /// whether to show the address-change warning.
        /// </summary>
        private string _initialUrl;

        /// <summary>
        /// Owns components such as the context menu; it is released in Dispose.
        /// </summary>
        private IContainer components;
        private CheckBox errorCheckbox;
        private CheckBox infoCheckbox;
        private CheckBox traceCheckbox;
        private Button saveButton;
        private Button closeButton;
        private Button serviceStatusButton;
        private Button stopButton;
        private Button startButton;
        private Label serviceStatusLabel;
        private Label servicePathLabel;
        private GroupBox serviceGroupBox;
        private GroupBox logGroupBox;
        private TextBox serviceStatusTextbox;
        private TextBox servicePathTextbox;
        private Label serviceHostHttps;
        private TextBox httpsUrlTextbox;
        private Button btnSslCert;
        private GroupBox grpbxGecerlilikSuresi;
        private NumericUpDown refreshTokenTimeoutNumeric;
        private NumericUpDown accessTokenTimeoutNumeric;
        private Label label1;
        private Label refreshTokenLabel;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem logKlasoruToolStripMenuItem;

        public ServiceSettingsForm()
        {
            // Runs first so that every control field exists before the controller, which is given
            // this form, is created and called.
            InitializeComponent();
            _controller = new ServiceSettingsController(this);
            _controller.InitializeConfigFilePath();
            _controller.CheckServiceStatus();
        }

        public void SetServiceStatusTextBox(string status)
        {
            serviceStatusTextbox.Text = status;
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            // Ends the whole application, not just this window.
            Application.Exit();
        }

        private void startButton_Click(object sender, EventArgs e)
        {
            _controller.StartService("TalroVia");
        }

        private void stopButton_Click(object sender, EventArgs e)
        {
            _controller.StopService("TalroVia");
        }

        private void serviceStatusButton_Click(object sender, EventArgs e)
        {
            _controller.CheckServiceStatus();
        }
        private void saveButton_Click(object sender, EventArgs e)
        {
            // When settings never loaded an HTTPS endpoint, _initialUrl is still null, so the
            // first save always shows the warning.
            if (this._initialUrl != this.httpsUrlTextbox.Text)
            {
                MessageBox.Show("Servis adresi değiştirilğinde Merkezi Kimlik Yönetimi ekranı Ayarlar bölünde ERP Mobil Servise Adresi bilgisinin de değiştirilmesi gerekmektedir.");
            }
            saveControl();
            // After saving, the saved text becomes the new baseline, so a later save warns only if
            // the address changes again.
            this._initialUrl = this.httpsUrlTextbox.Text;
        }

        private void saveControl(bool warn = true)
        {
            // Builds a fresh config from the controls only; it carries no settings that this form
            // does not show. The decimal-to-int casts fit because both numerics are limited to
            // 0–86400.
            Models.ApplicationConfig config = new Models.ApplicationConfig
            {
                AppSettings = new Models.AppSettings
                {
                    AccessTokenTimeOutAsMinutes = (int)accessTokenTimeoutNumeric.Value,
                    RefreshTokenTimeOutAsMinutes = (int)refreshTokenTimeoutNumeric.Value,
                    LogErrors = errorCheckbox.Checked,
                    LogInfo = infoCheckbox.Checked,
                    LogTrace = traceCheckbox.Checked
                },
                Kestrel = new Models.Kestrel
                {
                    EndPoints = new Models.EndPoints
                    {
                        Https = new Models.Https
                        {
                            Url = httpsUrlTextbox.Text,
                        }
                    }
                }
            };
            _controller.ChangeAppSettings(config, warn);
        }

        public void LoadAppSettingsToUI()
        {
            // A null config, or one missing either section, leaves the matching controls at their
            // current values.
            var config = _controller.GetAppSettings;
            // AppSettings kontrolü
            if (config?.AppSettings != null)
            {
                // NumericUpDown throws ArgumentOutOfRangeException for values outside its range,
                // so a stored timeout below 0 or above 86400 fails here.
                accessTokenTimeoutNumeric.Value = config.AppSettings.AccessTokenTimeOutAsMinutes;
                refreshTokenTimeoutNumeric.Value = config.AppSettings.RefreshTokenTimeOutAsMinutes;
                errorCheckbox.Checked = config.AppSettings.LogErrors;
                infoCheckbox.Checked = config.AppSettings.LogInfo;
                traceCheckbox.Checked = config.AppSettings.LogTrace;
            }

            // Kestrel kontrolü
            if (config?.Kestrel?.EndPoints?.Https != null)
            {
                // A null Url falls back to a fixed placeholder, and that placeholder becomes the
                // baseline for the save warning.
                httpsUrlTextbox.Text = config.Kestrel.EndPoints.Https.Url ?? "https://default.url";
                _initialUrl = this.httpsUrlTextbox.Text;
            }
        }

        public void SetServicePathTextBox(string configPath)
        {
            servicePathTextbox.Text = configPath;
        }

        public void SetHttpsUrlTextbox(string url)
        {
            httpsUrlTextbox.Text = url;
        }

        public string GetServicePathTextBox => servicePathTextbox.Text;

        public void SetServiceStatusTextbox(string status)
        {
            serviceStatusTextbox.Text = status;
        }

        private void btnSslCert_Click(object sender, EventArgs e)
        {
            var openFileDialog = new OpenFileDialog()
            {
                Filter = "Personal Information Exchange(*.pfx)|*.pfx|Security Certificate(*.cer)|*.cer|Privacy Enhanced Mail(*.pem)|*.pem"
            };
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                fCertHash = GetCertHashFromFile(openFileDialog.FileName);
            }
        }
        /// <summary>
        /// Returns the certificate thumbprint, or "" if the dialog was cancelled, the extension is
        /// not one of the three handled, or any step threw. Failures are reported in a message box
        /// rather than passed to the caller.
        /// </summary>
        private string GetCertHashFromFile(string fileName)
        {
            try
            {
                X509Certificate2 x509 = null;
                string certExt = Path.GetExtension(fileName).ToLowerInvariant();
                if (certExt == ".pem")
                {
                    string text = File.ReadAllText(fileName);
                    // Keeps the text from the BEGIN marker up to the END marker, strips the BEGIN
                    // marker and base64-decodes the rest, so only the first certificate in the
                    // file is read. If either marker is missing, IndexOf returns -1, Substring
                    // throws, and the catch below handles it.
                    x509 = new X509Certificate2(
                        Convert.FromBase64String(text.Substring(
                            text.IndexOf("-----BEGIN CERTIFICATE-----"),
                            text.IndexOf("-----END CERTIFICATE-----") - text.IndexOf("-----BEGIN CERTIFICATE-----")).Replace("-----BEGIN CERTIFICATE-----", "")));
                }
                else if (certExt == ".cer")
                {
                    x509 = new X509Certificate2(fileName);
                }
                else if (certExt == ".pfx")
                {
                    PasswordInput passwordPage = new PasswordInput();
                    if (passwordPage.ShowDialog() == DialogResult.OK)
                    {
                        // MachineKeySet with PersistKeySet stores the private key in the machine
                        // key store and keeps it there after this object is gone. Cancelling the
                        // password dialog leaves x509 null.
                        x509 = new X509Certificate2(fileName, passwordPage.Password, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet);
                    }
                }
                if (x509 != null)
                {
                    // A certificate already in the store with its private key is only reported.
                    // Otherwise, the loaded file must itself carry a private key, so a .cer or
                    // .pem file without one ends in the error message below.
                    if (!this.CheckSslCertificateIsInStore(x509.Thumbprint))
                    {
                        if (x509.HasPrivateKey)
                            this.AddSslCertificateToStore(x509);
                        else
                        {
                            throw new Exception("Okunan SSL Sertifika dosyasınında Private Key bulunamadığından sertifika yüklenemedi. Hash:" + x509.Thumbprint);
                        }
                    }

                    return x509.Thumbprint;
                }
                return "";
            }
            catch (Exception e)
            {
                MessageBox.Show("Sertifika yüklenemedi. Hata: " + e.Message);
                return "";
            }
        }


        /// <summary>
        /// Returns true only when the first match by thumbprint in LocalMachine\My also has a
        /// private key. A copy without a private key counts as not installed.
        /// </summary>
        private bool CheckSslCertificateIsInStore(string pCertHash)
        {
            X509Store store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadOnly);
            X509Certificate2Collection searchResult = store.Certificates.Find(X509FindType.FindByThumbprint, pCertHash, false);
            store.Close();
            //return  True = Sertifika store'un LocalMachine/Personal/Certificates alanında kurulmuş
            return searchResult.Count > 0 && searchResult[0].HasPrivateKey;
        }

        /// <summary>
        /// Adds the certificate when no match exists, or when the first match lacks a private key.
        /// Returns whether Add was called.
        /// </summary>
        private bool AddSslCertificateToStore(X509Certificate2 cert)
        {
            bool result = false;
            X509Store store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadWrite);

            X509Certificate2Collection searchResult = store.Certificates.Find(X509FindType.FindByThumbprint, cert.Thumbprint, false);
            //Sertifika yoksa veya private key yoksa store'a kur
            if (searchResult.Count == 0)
            {
                store.Add(cert);
                result = true;
            }
            else if (searchResult[0].HasPrivateKey == false)
            {
                //Server sertfikalarında gerekli
                store.Add(cert);
                result = true;
            }

            store.Close();
            return result;
        }

        private void logKlasoruToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _controller.OpenLogFolder();
        }

        /// <summary>
        /// Disposes the component container before the base form releases its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out all controls and wires their Click handlers. Layout is suspended
        /// while properties are set and resumed at the end. Both timeout numerics allow 0 to 86400
        /// minutes, and the form's context menu opens the log folder.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ServiceSettingsForm));
            errorCheckbox = new CheckBox();
            infoCheckbox = new CheckBox();
            traceCheckbox = new CheckBox();
            saveButton = new Button();
            closeButton = new Button();
            serviceStatusButton = new Button();
            stopButton = new Button();
            startButton = new Button();
            serviceStatusLabel = new Label();
            servicePathLabel = new Label();
            serviceGroupBox = new GroupBox();
            btnSslCert = new Button();
            httpsUrlTextbox = new TextBox();
            serviceHostHttps = new Label();
            serviceStatusTextbox = new TextBox();
            servicePathTextbox = new TextBox();
            logGroupBox = new GroupBox();
            grpbxGecerlilikSuresi = new GroupBox();
            refreshTokenTimeoutNumeric = new NumericUpDown();
            accessTokenTimeoutNumeric = new NumericUpDown();
            label1 = new Label();
            refreshTokenLabel = new Label();
            contextMenuStrip1 = new ContextMenuStrip(components);
            logKlasoruToolStripMenuItem = new ToolStripMenuItem();
            serviceGroupBox.SuspendLayout();
            logGroupBox.SuspendLayout();
            grpbxGecerlilikSuresi.SuspendLayout();
            ((ISupportInitialize)refreshTokenTimeoutNumeric).BeginInit();
            ((ISupportInitialize)accessTokenTimeoutNumeric).BeginInit();
            contextMenuStrip1.SuspendLayout();
            SuspendLayout();
            // 
            // errorCheckbox
            // 
            errorCheckbox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            errorCheckbox.AutoSize = true;
            errorCheckbox.Checked = true;
            errorCheckbox.CheckState = CheckState.Checked;
            errorCheckbox.Location = new Point(4, 26);
            errorCheckbox.Margin = new Padding(2);
            errorCheckbox.Name = "errorCheckbox";
            errorCheckbox.Size = new Size(56, 19);
            errorCheckbox.TabIndex = 8;
            errorCheckbox.Text = "Errors";
            errorCheckbox.UseVisualStyleBackColor = true;
            // 
            // infoCheckbox
            // 
            infoCheckbox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            infoCheckbox.AutoSize = true;
            infoCheckbox.Location = new Point(69, 26);
            infoCheckbox.Margin = new Padding(2);
            infoCheckbox.Name = "infoCheckbox";
            infoCheckbox.Size = new Size(47, 19);
            infoCheckbox.TabIndex = 9;
            infoCheckbox.Text = "Info";
            infoCheckbox.UseVisualStyleBackColor = true;
            // 
            // traceCheckbox
            // 
            traceCheckbox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            traceCheckbox.AutoSize = true;
            traceCheckbox.Location = new Point(134, 26);
            traceCheckbox.Margin = new Padding(2);
            traceCheckbox.Name = "traceCheckbox";
            traceCheckbox.Size = new Size(53, 19);
            traceCheckbox.TabIndex = 10;
            traceCheckbox.Text = "Trace";
            traceCheckbox.UseVisualStyleBackColor = true;
            // 
            // saveButton
            // 
            saveButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            saveButton.Location = new Point(391, 215);
            saveButton.Margin = new Padding(2);
            saveButton.Name = "saveButton";
            saveButton.Size = new Size(90, 25);
            saveButton.TabIndex = 12;
            saveButton.Text = "Kaydet";
            saveButton.UseVisualStyleBackColor = true;
            saveButton.Click += new EventHandler(saveButton_Click);
            // 
            // closeButton
            // 
            closeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            closeButton.Location = new Point(485, 215);
            closeButton.Margin = new Padding(2);
            closeButton.Name = "closeButton";
            closeButton.Size = new Size(88, 25);
            closeButton.TabIndex = 13;
            closeButton.Text = "Kapat";
            closeButton.UseVisualStyleBackColor = true;
            closeButton.Click += new EventHandler(closeButton_Click);
            // 
            // serviceStatusButton
            // 
            serviceStatusButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            serviceStatusButton.Location = new Point(374, 101);
            serviceStatusButton.Margin = new Padding(2);
            serviceStatusButton.Name = "serviceStatusButton";
            serviceStatusButton.Size = new Size(187, 25);
            serviceStatusButton.TabIndex = 2;
            serviceStatusButton.Text = "Servis Durumunu Göster";
            serviceStatusButton.UseVisualStyleBackColor = true;
            serviceStatusButton.Click += new EventHandler(serviceStatusButton_Click);
            // 
            // stopButton
            // 
            stopButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            stopButton.Location = new Point(270, 101);
            stopButton.Margin = new Padding(2);
            stopButton.Name = "stopButton";
            stopButton.Size = new Size(100, 25);
            stopButton.TabIndex = 1;
            stopButton.Text = "Durdur";
            stopButton.UseVisualStyleBackColor = true;
            stopButton.Click += new EventHandler(stopButton_Click);
            // 
            // startButton
            // 
            startButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            startButton.Location = new Point(166, 101);
            startButton.Margin = new Padding(2);
            startButton.Name = "startButton";
            startButton.Size = new Size(100, 25);
            startButton.TabIndex = 0;
            startButton.Text = "Başlat";
            startButton.UseVisualStyleBackColor = true;
            startButton.Click += new EventHandler(startButton_Click);
            // 
            // serviceStatusLabel
            // 
            serviceStatusLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            serviceStatusLabel.AutoSize = true;
            serviceStatusLabel.Location = new Point(4, 52);
            serviceStatusLabel.Margin = new Padding(2, 0, 2, 0);
            serviceStatusLabel.Name = "serviceStatusLabel";
            serviceStatusLabel.Size = new Size(84, 15);
            serviceStatusLabel.TabIndex = 6;
            serviceStatusLabel.Text = "Servis Durumu";
            // 
            // servicePathLabel
            // 
            servicePathLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            servicePathLabel.AutoSize = true;
            servicePathLabel.Location = new Point(4, 26);
            servicePathLabel.Margin = new Padding(2, 0, 2, 0);
            servicePathLabel.Name = "servicePathLabel";
            servicePathLabel.Size = new Size(79, 15);
            servicePathLabel.TabIndex = 5;
            servicePathLabel.Text = "Servis Klasörü";
            // 
            // serviceGroupBox
            // 
            serviceGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            serviceGroupBox.Controls.Add(btnSslCert);
            serviceGroupBox.Controls.Add(httpsUrlTextbox);
            serviceGroupBox.Controls.Add(serviceHostHttps);
            serviceGroupBox.Controls.Add(serviceStatusTextbox);
            serviceGroupBox.Controls.Add(servicePathTextbox);
            serviceGroupBox.Controls.Add(serviceStatusButton);
            serviceGroupBox.Controls.Add(stopButton);
            serviceGroupBox.Controls.Add(startButton);
            serviceGroupBox.Controls.Add(serviceStatusLabel);
            serviceGroupBox.Controls.Add(servicePathLabel);
            serviceGroupBox.Location = new Point(11, 7);
            serviceGroupBox.Margin = new Padding(2);
            serviceGroupBox.Name = "serviceGroupBox";
            serviceGroupBox.Padding = new Padding(2);
            serviceGroupBox.Size = new Size(569, 139);
            serviceGroupBox.TabIndex = 16;
            serviceGroupBox.TabStop = false;
            serviceGroupBox.Text = "Servis Yönetimi";
            // 
            // btnSslCert
            // 
            btnSslCert.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnSslCert.BackgroundImage = (Image)resources.GetObject("btnSslCert.BackgroundImage");
            btnSslCert.BackgroundImageLayout = ImageLayout.Center;
            btnSslCert.Location = new Point(529, 75);
            btnSslCert.Margin = new Padding(2);
            btnSslCert.Name = "btnSslCert";
            btnSslCert.Size = new Size(33, 23);
            btnSslCert.TabIndex = 11;
            btnSslCert.UseVisualStyleBackColor = true;
            btnSslCert.Click += new EventHandler(btnSslCert_Click);
            // 
            // httpsUrlTextbox
            // 
            httpsUrlTextbox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            httpsUrlTextbox.Location = new Point(166, 75);
            httpsUrlTextbox.Margin = new Padding(2);
            httpsUrlTextbox.Name = "httpsUrlTextbox";
            httpsUrlTextbox.Size = new Size(359, 23);
            httpsUrlTextbox.TabIndex = 10;
            httpsUrlTextbox.Text = "DefaultUrl";
            // 
            // serviceHostHttps
            // 
            serviceHostHttps.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            serviceHostHttps.AutoSize = true;
            serviceHostHttps.Location = new Point(4, 78);
            serviceHostHttps.Margin = new Padding(2, 0, 2, 0);
            serviceHostHttps.Name = "serviceHostHttps";
            serviceHostHttps.Size = new Size(158, 15);
            serviceHostHttps.TabIndex = 9;
            serviceHostHttps.Text = "Servis Çalışma Adresi (Https)";
            // 
            // serviceStatusTextbox
            // 
            serviceStatusTextbox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            serviceStatusTextbox.Location = new Point(100, 49);
            serviceStatusTextbox.Margin = new Padding(2);
            serviceStatusTextbox.Name = "serviceStatusTextbox";
            serviceStatusTextbox.ReadOnly = true;
            serviceStatusTextbox.Size = new Size(462, 23);
            serviceStatusTextbox.TabIndex = 8;
            serviceStatusTextbox.Text = "DefaultStatus";
            // 
            // servicePathTextbox
            // 
            servicePathTextbox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            servicePathTextbox.Location = new Point(100, 23);
            servicePathTextbox.Margin = new Padding(2);
            servicePathTextbox.Name = "servicePathTextbox";
            servicePathTextbox.ReadOnly = true;
            servicePathTextbox.Size = new Size(462, 23);
            servicePathTextbox.TabIndex = 7;
            servicePathTextbox.Text = "DefaultPath";
            // 
            // logGroupBox
            // 
            logGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            logGroupBox.Controls.Add(traceCheckbox);
            logGroupBox.Controls.Add(infoCheckbox);
            logGroupBox.Controls.Add(errorCheckbox);
            logGroupBox.Location = new Point(385, 152);
            logGroupBox.Margin = new Padding(2);
            logGroupBox.Name = "logGroupBox";
            logGroupBox.Padding = new Padding(2);
            logGroupBox.Size = new Size(194, 59);
            logGroupBox.TabIndex = 17;
            logGroupBox.TabStop = false;
            logGroupBox.Text = "Log Seçenekleri";
            // 
            // grpbxGecerlilikSuresi
            // 
            grpbxGecerlilikSuresi.Controls.Add(refreshTokenTimeoutNumeric);
            grpbxGecerlilikSuresi.Controls.Add(accessTokenTimeoutNumeric);
            grpbxGecerlilikSuresi.Controls.Add(label1);
            grpbxGecerlilikSuresi.Controls.Add(refreshTokenLabel);
            grpbxGecerlilikSuresi.Location = new Point(11, 152);
            grpbxGecerlilikSuresi.Margin = new Padding(2);
            grpbxGecerlilikSuresi.Name = "grpbxGecerlilikSuresi";
            grpbxGecerlilikSuresi.Padding = new Padding(2);
            grpbxGecerlilikSuresi.Size = new Size(356, 59);
            grpbxGecerlilikSuresi.TabIndex = 18;
            grpbxGecerlilikSuresi.TabStop = false;
            grpbxGecerlilikSuresi.Text = "Geçerlilik Süresi (dk)";
            // 
            // refreshTokenTimeoutNumeric
            // 
            refreshTokenTimeoutNumeric.Location = new Point(290, 24);
            refreshTokenTimeoutNumeric.Margin = new Padding(2);
            refreshTokenTimeoutNumeric.Maximum = new decimal(new int[] { 86400, 0, 0, 0 });
            refreshTokenTimeoutNumeric.Name = "refreshTokenTimeoutNumeric";
            refreshTokenTimeoutNumeric.Size = new Size(55, 23);
            refreshTokenTimeoutNumeric.TabIndex = 27;
            // 
            // accessTokenTimeoutNumeric
            // 
            accessTokenTimeoutNumeric.Location = new Point(100, 24);
            accessTokenTimeoutNumeric.Margin = new Padding(2);
            accessTokenTimeoutNumeric.Maximum = new decimal(new int[] { 86400, 0, 0, 0 });
            accessTokenTimeoutNumeric.Name = "accessTokenTimeoutNumeric";
            accessTokenTimeoutNumeric.Size = new Size(55, 23);
            accessTokenTimeoutNumeric.TabIndex = 25;
            // 
            // label1
            // 
            label1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label1.AutoSize = true;
            label1.Location = new Point(4, 26);
            label1.Margin = new Padding(2, 0, 2, 0);
            label1.Name = "label1";
            label1.Size = new Size(77, 15);
            label1.TabIndex = 22;
            label1.Text = "Access Token";
            // 
            // refreshTokenLabel
            // 
            refreshTokenLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            refreshTokenLabel.AutoSize = true;
            refreshTokenLabel.Location = new Point(186, 27);
            refreshTokenLabel.Margin = new Padding(2, 0, 2, 0);
            refreshTokenLabel.Name = "refreshTokenLabel";
            refreshTokenLabel.Size = new Size(80, 15);
            refreshTokenLabel.TabIndex = 24;
            refreshTokenLabel.Text = "Refresh Token";
            // 
            // contextMenuStrip1
            // 
            contextMenuStrip1.Items.AddRange(new ToolStripItem[] { logKlasoruToolStripMenuItem });
            contextMenuStrip1.Name = "contextMenuStrip1";
            contextMenuStrip1.Size = new Size(140, 26);
            // 
            // logKlasoruToolStripMenuItem
            // 
            logKlasoruToolStripMenuItem.Name = "logKlasoruToolStripMenuItem";
            logKlasoruToolStripMenuItem.Size = new Size(139, 22);
            logKlasoruToolStripMenuItem.Text = "Log Kayıtları";
            logKlasoruToolStripMenuItem.Click += new EventHandler(logKlasoruToolStripMenuItem_Click);
            // 
            // ServiceSettingsForm
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(589, 249);
            ContextMenuStrip = contextMenuStrip1;
            Controls.Add(closeButton);
            Controls.Add(saveButton);
            Controls.Add(grpbxGecerlilikSuresi);
            Controls.Add(logGroupBox);
            Controls.Add(serviceGroupBox);
            Margin = new Padding(2);
            Name = "ServiceSettingsForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Service Settings";
            serviceGroupBox.ResumeLayout(false);
            serviceGroupBox.PerformLayout();
            logGroupBox.ResumeLayout(false);
            logGroupBox.PerformLayout();
            grpbxGecerlilikSuresi.ResumeLayout(false);
            grpbxGecerlilikSuresi.PerformLayout();
            ((ISupportInitialize)refreshTokenTimeoutNumeric).EndInit();
            ((ISupportInitialize)accessTokenTimeoutNumeric).EndInit();
            contextMenuStrip1.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
