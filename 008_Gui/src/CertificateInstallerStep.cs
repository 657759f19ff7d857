/*
 * Lets the user choose a PKCS#11 library, a slot on its device, and a signer certificate with its
 * private and public keys, then writes their handles, the library path and the encrypted password
 * into the "eImzaReg" setup variable. On entry the step either skips itself or reads saved
 * registry entries and probes each listed library, two fixed paths and the PKCS11LIBRARY property
 * to fill the provider combo. Selecting a provider lists its slots, and selecting a slot lists
 * that slot's certificates and keys; both levels are cached per library path in _deviceInfoList.
 * Device calls go through CreateBackgroundWorker, which blocks behind a wait dialog until its
 * callback has run on the UI thread.
 */
namespace Gui {
    using SharpSetup.Base;
    using EFaturaContracts;
    using EFaturaContracts.Result;
    using Dorlevel.EFatura.DataObjects.Entity;
    using SharpSetup.UI.Forms.Modern;
    using System;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Windows.Forms;

    public partial class CertificateInstallerStep : SharpSetup.UI.Forms.Modern.ModernActionStep {

        /// <summary>
        /// Saved library entries read in LoadDeviceInfo; null until then, and a missing
        /// EFaturaRegistryInfos list is replaced with an empty one there so later code can
        /// enumerate it.
        /// </summary>
        NRegistryInfo _registryInfo;

        public CertificateInstallerStep() {
            InitializeComponent();
        }

        /// <summary>
        /// Device info per library path, filled by the probes in LoadProviderDlls, by
        /// cmbProviderDlls_SelectedIndexChanged and by btnRefreshSlot_Click; GetSlotInfo also
        /// replaces single cached slots with freshly read ones.
        /// </summary>
        private Dictionary<string, DeviceInfo> _deviceInfoList = new Dictionary<string, DeviceInfo>();

        #region Methods

        /// <summary>
        /// Builds the provider list in order: registry entries, then the two fixed paths, then the
        /// PKCS11LIBRARY property, skipping paths already present (compared ignoring case), and
        /// binds it to the combo last.
        /// </summary>
        private void LoadProviderDlls() {
            List<ProviderDll> dllList = new List<ProviderDll>();

            if (_registryInfo != null && _registryInfo.EFaturaRegistryInfos != null) {
                foreach (var eFaturaRegistryInfo in _registryInfo.EFaturaRegistryInfos) {
                    // Only successfully probed entries reach dllList, so a second registry entry
                    // with the same path is probed again if the first probe failed.
                    if (!File.Exists(eFaturaRegistryInfo.LibraryPath) || dllList.Any(t => t.Path.Equals(eFaturaRegistryInfo.LibraryPath, StringComparison.InvariantCultureIgnoreCase))) { continue; }

                    // CreateBackgroundWorker returns only after the callback has run, so dllList
                    // already contains this entry when the next iteration and the fixed-path
                    // checks below test for duplicates.
                    CreateBackgroundWorker(
                        () => NDevice.GetDeviceInfo(eFaturaRegistryInfo.LibraryPath, eFaturaRegistryInfo.Password),
                        (GetDeviceInfoResult response) => {
                            if (response.ResultCode == ResultCodes.Success) {
                                // The registry password travels with the provider so selecting it
                                // later fills txtPassword.
                                var provider = new ProviderDll { Path = eFaturaRegistryInfo.LibraryPath, ProviderName = response.DeviceInfo.Library.Description, Password = eFaturaRegistryInfo.Password };
                                dllList.Add(provider);

                                if (!_deviceInfoList.ContainsKey(provider.Path)) {
                                    _deviceInfoList.Add(provider.Path, response.DeviceInfo);
                                }
                                else {
                                    _deviceInfoList[provider.Path] = response.DeviceInfo;
                                }
                            }
                        }, Properties.Resources.WaitMsgGettingDeviceInfo
                    );
                }
            }

            // The fixed paths are probed with whatever txtPassword holds at this moment, and their
            // entries carry no password of their own.
            var akisDllPath = Path.Combine(Environment.SystemDirectory, "akisp11.dll");
            var lunaDllPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "LunaSA", "cryptoki.dll");

            if (!dllList.Any(t => t.Path.Equals(akisDllPath, StringComparison.InvariantCultureIgnoreCase)) && File.Exists(akisDllPath)) {
                CreateBackgroundWorker(
                        () => NDevice.GetDeviceInfo(akisDllPath, txtPassword.Text),
                        (GetDeviceInfoResult response) => {
                            if (response.ResultCode == ResultCodes.Success) {
                                var provider = new ProviderDll { Path = akisDllPath, ProviderName = response.DeviceInfo.Library.Description };
                                dllList.Add(provider);

                                if (!_deviceInfoList.ContainsKey(provider.Path)) {
                                    _deviceInfoList.Add(provider.Path, response.DeviceInfo);
                                }
                                else {
                                    _deviceInfoList[provider.Path] = response.DeviceInfo;
                                }
                            }
                        }, Properties.Resources.WaitMsgGettingDeviceInfo
                    );
            }

            if (!dllList.Any(t => t.Path.Equals(lunaDllPath, StringComparison.InvariantCultureIgnoreCase)) && File.Exists(lunaDllPath)) {
                CreateBackgroundWorker(
                        () => NDevice.GetDeviceInfo(lunaDllPath, txtPassword.Text),
                        (GetDeviceInfoResult response) => {

                            if (response.ResultCode == ResultCodes.Success) {
                                if (response.ResultCode == ResultCodes.Success) {
                                    var provider = new ProviderDll { Path = lunaDllPath, ProviderName = response.DeviceInfo.Library.Description };
                                    dllList.Add(provider);

                                    if (!_deviceInfoList.ContainsKey(provider.Path)) {
                                        _deviceInfoList.Add(provider.Path, response.DeviceInfo);
                                    }
                                    else {
                                        _deviceInfoList[provider.Path] = response.DeviceInfo;
                                    }
                                }
                            }
                        }, Properties.Resources.WaitMsgGettingDeviceInfo
                    );
            }

            // The installer property PKCS11LIBRARY names one more PKCS#11 library to offer.
            var settingDllPath = MsiConnection.Instance.GetProperty("PKCS11LIBRARY");
            // This library is checked only with GetLibraryInfo and not probed, so no device info
            // is cached for it; selecting it makes cmbProviderDlls_SelectedIndexChanged fetch one.
            var settingLibrary = string.IsNullOrEmpty(settingDllPath) ? null : NDevice.GetLibraryInfo(settingDllPath);
            if (settingLibrary != null && !dllList.Any(t => t.Path.Equals(settingDllPath, StringComparison.InvariantCultureIgnoreCase)))
                dllList.Add(new ProviderDll { Path = settingDllPath, ProviderName = settingLibrary.Description });

            cmbProviderDlls.DisplayMember = "DisplayValue";
            // The bound list stays the combo's data source; btnSelectFile_Click reads it back and
            // inserts into it.
            cmbProviderDlls.DataSource = dllList;
        }

        /// <summary>
        /// Validates every selection and, if all are present, imports the signer's root
        /// certificates and stores the chosen values for later steps.
        /// </summary>
        private void CertificateInstallerStep_MoveNext(object sender, SharpSetup.Base.ChangeStepEventArgs e) {
            var useSeal = SharpSetup.Base.Globals.GetVariable<bool>("SealUsage");

            // Same skip condition as the Entered handler, so a skipped step does not block the
            // move with validation errors.
            if (MsiConnection.Instance.Features["EFatura"].State == FeatureState.NotSelected || !useSeal) {
                return;
            }

            // The as casts turn an empty selection into null, which the checks below report.
            ProviderDll provider = cmbProviderDlls.SelectedItem as ProviderDll;
            NSlot slot = cmbSlot.SelectedItem == null ? null : (cmbSlot.SelectedItem) as NSlot;
            NPrivateKey privateKey = lstPrivateKeys.SelectedItem == null ? null : (lstPrivateKeys.SelectedItem) as NPrivateKey;
            NPublicKey publicKey = lstPublicKeys.SelectedItem == null ? null : (lstPublicKeys.SelectedItem) as NPublicKey;
            NCertificate certificate = lstCertificates.SelectedItem == null ? null : (lstCertificates.SelectedItem) as NCertificate;
            // All problems are gathered first so the user sees every missing item in a single
            // message.
            StringBuilder errMessage = new StringBuilder();

            if (provider == null) errMessage.Append(Properties.Resources.ProviderDllShouldBeSelected).Append(Environment.NewLine);
            if (string.IsNullOrEmpty(txtPassword.Text)) errMessage.Append(Properties.Resources.PasswordMustBeProvided).Append(Environment.NewLine);

            if (slot == null) errMessage.Append(Properties.Resources.SlotInfoMustBeSelected).Append(Environment.NewLine);
            if (certificate == null) errMessage.Append(Properties.Resources.CertificateMustBeSelected).Append(Environment.NewLine);
            if (privateKey == null) errMessage.Append(Properties.Resources.PrivateKeyMustBeSelected).Append(Environment.NewLine);
            if (publicKey == null) errMessage.Append(Properties.Resources.PublicKeyMustBeSelected).Append(Environment.NewLine);

            if (errMessage.Length > 0) {
                MessageBox.Show(errMessage.ToString(), Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Setting Continue to false keeps the wizard on this step.
                e.Continue = false;
                return;
            }

            ImportRootCertificates(certificate.SignerCertificate);

            TBLEIMZAREG eImzaReg = SharpSetup.Base.Globals.GetVariable<TBLEIMZAREG>("eImzaReg");

            // Convert.ToInt16 throws OverflowException for a handle outside -32768..32767, for
            // example 40000, which ends the handler before the variable is written back.
            eImzaReg.CERTIFICATE_HANDLE = Convert.ToInt16(certificate.HandleId);
            eImzaReg.SEAL_LIBRARY = provider.Path;
            // Only the encrypted form is stored in the record; the plain text stays in
            // txtPassword.
            eImzaReg.SEAL_PASSWORD = NCipherUtility.Encrypt<System.Security.Cryptography.AesManaged>(txtPassword.Text);
            eImzaReg.PRIVATEKEY_HANDLE = Convert.ToInt16(privateKey.HandleId);
            eImzaReg.PUBLICKEY_HANDLE = Convert.ToInt16(publicKey.HandleId);
            eImzaReg.SLOTID = slot.SlotId;

            // Writing the record back makes the updated values visible to later steps through the
            // same variable name.
            SharpSetup.Base.Globals.SetVariable<TBLEIMZAREG>("eImzaReg", eImzaReg);
        }

        /// <summary>
        /// Adds a user-chosen library file to the front of the provider list when it is a readable
        /// library not already listed.
        /// </summary>
        private void btnSelectFile_Click(object sender, EventArgs e) {
            if (openFileDialog.ShowDialog() == DialogResult.OK) {
                // Reuses the bound list so the existing entries stay, or starts a new one when
                // nothing is bound.
                var dllList = cmbProviderDlls.DataSource as List<ProviderDll> ?? new List<ProviderDll>();

                var library = NDevice.GetLibraryInfo(openFileDialog.FileName);
                // A file for which GetLibraryInfo returns null is dropped without a message.
                if (library != null && !dllList.Any(t => t.Path.Equals(openFileDialog.FileName, StringComparison.InvariantCultureIgnoreCase))) {

                    if (dllList.Count > 0)
                        dllList.Insert(0, new ProviderDll { Path = openFileDialog.FileName, ProviderName = library.Description });
                    else
                        dllList.Add(new ProviderDll { Path = openFileDialog.FileName, ProviderName = library.Description });
                    // Clearing DataSource first makes the combo rebind, since the same list
                    // instance is assigned again.
                    cmbProviderDlls.DataSource = null;
                    cmbProviderDlls.DisplayMember = "DisplayValue";
                    cmbProviderDlls.DataSource = dllList;
                }
            }
        }

        /// <summary>
        /// Fills the password from the provider if it has one, makes sure device info for its path
        /// is cached, then lists the slots.
        /// </summary>
        private void cmbProviderDlls_SelectedIndexChanged(object sender, EventArgs e) {
            var provider = cmbProviderDlls.SelectedItem as ProviderDll;
            if (provider == null) return;

            // Providers without a stored password leave the typed password in place.
            if (!string.IsNullOrEmpty(provider.Password)) txtPassword.Text = provider.Password;

            // A missing or null cache entry is fetched synchronously, without a wait dialog, using
            // the current password.
            if (!_deviceInfoList.ContainsKey(provider.Path) || _deviceInfoList[provider.Path] == null) {
                var response = NDevice.GetDeviceInfo(provider.Path, txtPassword.Text);

                if (response.ResultCode == ResultCodes.Success) {
                    _deviceInfoList[provider.Path] = response.DeviceInfo;
                }
                else {
                    // On failure the slot combo keeps whatever the previous provider showed.
                    MessageBox.Show(response.ResultMessage, Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }

            ListDeviceInfo(_deviceInfoList[provider.Path]);
        }

        /// <summary>
        /// Fetches and lists device info for a path without caching it; a password is required
        /// first.
        /// </summary>
        private void GetDeviceInfo(string libraryPath) {
            if (string.IsNullOrEmpty(txtPassword.Text)) {
                MessageBox.Show(Properties.Resources.PasswordMustBeProvided, Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            var response = NDevice.GetDeviceInfo(libraryPath, txtPassword.Text);

            // Only ResultCodes.Error stops here; other result codes go on to the slot check.
            if (response.ResultCode == ResultCodes.Error) {
                MessageBox.Show(Properties.Resources.ErrorOnGettingDeviceInfo + Environment.NewLine + response.ResultMessage, Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (response.DeviceInfo.Slots == null || response.DeviceInfo.Slots.Count == 0) {
                MessageBox.Show(Properties.Resources.CouldNotAccessToDevice, Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            ListDeviceInfo(response.DeviceInfo);
        }

        /// <summary>
        /// Binds a device's slots to the slot combo, then reports a device with no slots.
        /// </summary>
        private void ListDeviceInfo(DeviceInfo deviceInfo) {
            // Resetting to null forces a rebind; binding an empty or null slot list leaves the
            // combo empty.
            cmbSlot.DataSource = null;
            cmbSlot.DisplayMember = "DisplayValue";
            cmbSlot.DataSource = deviceInfo.Slots;

            if (deviceInfo.Slots == null || deviceInfo.Slots.Count == 0) {
                MessageBox.Show(Properties.Resources.CouldNotAccessToDevice, Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Each slot change reloads that slot's certificates and keys.
        /// </summary>
        private void cmbSlot_SelectedIndexChanged(object sender, EventArgs e) {
            GetSlotInfo();
        }

        /// <summary>
        /// Skips the step when the feature is not selected or seal usage is off; otherwise loads
        /// registry entries and providers.
        /// </summary>
        private void CertificateInstallerStep_Entered(object sender, EventArgs e) {
            var useSeal = SharpSetup.Base.Globals.GetVariable<bool>("SealUsage");
            if (MsiConnection.Instance.Features["EFatura"].State == FeatureState.NotSelected || !useSeal) {
                // ContinueMove moves the wizard past this step without showing it.
                Wizard.ContinueMove();
                return;
            }

            LoadDeviceInfo();
        }

        /// <summary>
        /// Reads the saved registry entries, builds the provider list and records whether slots
        /// were listed.
        /// </summary>
        private void LoadDeviceInfo() {
            var response = NRegistry.GetTemelsetInfo();

            if (response != null) {
                _registryInfo = response.RegistryInfo;
                if (_registryInfo != null && _registryInfo.EFaturaRegistryInfos == null) _registryInfo.EFaturaRegistryInfos = new List<NEFaturaRegistryInfo>();
            }

            LoadProviderDlls();

            // True only if binding the provider list has already led, through the selection
            // handlers, to slots being listed.
            SlotsRetrived = cmbSlot.Items.Count > 0;
        }

        /// <summary>
        /// Requires a provider and a password, then reruns GetSlotInfo for the current slot; a
        /// cached slot with signer certificates is shown again without a device call.
        /// </summary>
        private void btnRefresh_Click(object sender, EventArgs e) {
            var provider = cmbProviderDlls.SelectedItem as ProviderDll;
            if (provider == null) {
                MessageBox.Show(Properties.Resources.ProviderDllShouldBeSelected, Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (string.IsNullOrEmpty(txtPassword.Text)) {
                MessageBox.Show(Properties.Resources.PasswordMustBeProvided, Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            GetSlotInfo();
        }

        /// <summary>
        /// Set by LoadDeviceInfo after the provider list is bound.
        /// </summary>
        public bool SlotsRetrived;

        /// <summary>
        /// Shows the selected slot's certificates and keys, from the cache when it already holds
        /// signer certificates, otherwise by reading the slot from the device.
        /// </summary>
        private void GetSlotInfo() {
            var slot = cmbSlot.SelectedItem as NSlot;
            var provider = cmbProviderDlls.SelectedItem as ProviderDll;
            if (slot == null || provider == null) { return; }

            var info = _deviceInfoList[provider.Path];
            if (info != null) {
                var existingSlotIdx = info.Slots.FindIndex(t => t.SlotId == slot.SlotId);
                if (existingSlotIdx >= 0) {
                    var existingSlot = info.Slots[existingSlotIdx];

                    // A cached slot with no signer certificates counts as not loaded and falls
                    // through to a device read.
                    if (existingSlot.SignerCertificates != null && existingSlot.SignerCertificates.Count > 0) {
                        pnlDeviceInfo.Enabled = true;

                        lstCertificates.DisplayMember = "DisplayValue";
                        lstPrivateKeys.DisplayMember = "DisplayValue";
                        lstPublicKeys.DisplayMember = "DisplayValue";

                        lstCertificates.DataSource = existingSlot.SignerCertificates;
                        lstPrivateKeys.DataSource = existingSlot.SignerPrivateKeys;
                        lstPublicKeys.DataSource = existingSlot.SignerPublicKeys;
                        return;
                    }
                }
            }

            // Finds the saved entry for this slot id and library path (ignoring case);
            // DefaultIfEmpty supplies a blank entry, so res is never null and the password check
            // simply fails.
            var res = (_registryInfo == null || _registryInfo.EFaturaRegistryInfos == null ? new List<NEFaturaRegistryInfo>() : _registryInfo.EFaturaRegistryInfos).Where(t => t.SlotId == slot.SlotId && t.LibraryPath.Equals(provider.Path, StringComparison.InvariantCultureIgnoreCase)).DefaultIfEmpty(new NEFaturaRegistryInfo()).First();
            if (!string.IsNullOrEmpty(res.Password)) txtPassword.Text = res.Password;

            // Without a password no device read happens and the lists keep their previous
            // contents.
            if (string.IsNullOrEmpty(txtPassword.Text)) return;

            CreateBackgroundWorker(
                        () => NDevice.GetSlotInfo(provider.Path, txtPassword.Text, slot.SlotId),
                        (GetSlotInfoResult response) => {
                            // On error the three lists are cleared and the panel disabled so no
                            // stale selection can be used.
                            if (response.ResultCode == ResultCodes.Error) {
                                lstCertificates.DataSource = null;
                                lstPrivateKeys.DataSource = null;
                                lstPublicKeys.DataSource = null;

                                pnlDeviceInfo.Enabled = false;

                                MessageBox.Show(Properties.Resources.ErrorOnGettingDeviceInfo + Environment.NewLine + response.ResultMessage, Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            else {
                                // Replacing the cached slot lets a later selection of the same
                                // slot take the cache branch without a device call, provided the
                                // fresh slot has signer certificates.
                                info = _deviceInfoList[provider.Path];
                                if (info != null) {
                                    var slotIdx = info.Slots.FindIndex(t => t.SlotId == slot.SlotId);
                                    // If the slot id is no longer in the cached device info, the
                                    // lists are left unchanged.
                                    if (slotIdx < 0) return;

                                    info.Slots[slotIdx] = response.Slot;

                                    pnlDeviceInfo.Enabled = true;
                                    lstCertificates.DisplayMember = "DisplayValue";
                                    lstPrivateKeys.DisplayMember = "DisplayValue";
                                    lstPublicKeys.DisplayMember = "DisplayValue";

                                    lstCertificates.DataSource = response.Slot.SignerCertificates;
                                    lstPrivateKeys.DataSource = response.Slot.SignerPrivateKeys;
                                    lstPublicKeys.DataSource = response.Slot.SignerPublicKeys;
                                }
                            }
                        }, Properties.Resources.WaitMsgGettingSlotInfo
                    );
        }

        /// <summary>
        /// Runs dowork on a worker thread behind a modal wait dialog and runs callback with its
        /// result on the UI thread; returns only after the dialog closes.
        /// </summary>
        public void CreateBackgroundWorker<T>(Func<T> dowork, Action<T> callback, string dialogInfo) {
            // Centers on the step when it is visible, otherwise on the screen.
            var dialog = new PleaseWaitDialog(dialogInfo) { StartPosition = this.Visible ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen };

            var bw = new BackgroundWorker();
            bw.DoWork += (sender, args) => {
                try {
                    T result = dowork();
                    // Invoke runs the callback on the UI thread and waits for it; the UI thread is
                    // pumping messages inside dialog.ShowDialog, so the callback runs there.
                    this.Invoke(callback, result);
                }
                finally {
                    // The dialog is closed even if dowork or the callback throws; BackgroundWorker
                    // keeps such an exception in its completion arguments, and with no completion
                    // handler here it is not rethrown and the callback is skipped.
                    dialog.DialogResult = DialogResult.OK;
                }
            };
            bw.RunWorkerAsync();
            // ShowDialog blocks until DialogResult is set in the finally block, so callers can
            // rely on the callback having finished.
            dialog.ShowDialog(this);
            dialog.Dispose();
            bw.Dispose();
        }

        #endregion

        /// <summary>
        /// Re-reads the selected library's slot list with a null password and replaces its cache
        /// entry.
        /// </summary>
        private void btnRefreshSlot_Click(object sender, EventArgs e) {
            var provider = cmbProviderDlls.SelectedItem as ProviderDll;
            if (provider == null) {
                MessageBox.Show(Properties.Resources.ProviderDllShouldBeSelected, Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            CreateBackgroundWorker(
                        () => NDevice.GetDeviceInfo(provider.Path, null),
                        (GetDeviceInfoResult response) => {
                            if (response.ResultCode == ResultCodes.Success) {
                                // An empty slot list is reported and leaves both the cache and the
                                // slot combo unchanged.
                                if (response.DeviceInfo.Slots == null || response.DeviceInfo.Slots.Count == 0) {
                                    MessageBox.Show(Properties.Resources.CouldNotAccessToDevice, Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    return;
                                }
                                if (!_deviceInfoList.ContainsKey(provider.Path)) {
                                    _deviceInfoList.Add(provider.Path, response.DeviceInfo);
                                }
                                else {
                                    _deviceInfoList[provider.Path] = response.DeviceInfo;
                                }

                                ListDeviceInfo(response.DeviceInfo);
                            }
                            else {
                                MessageBox.Show(response.ResultMessage, Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }, Properties.Resources.WaitMsgGettingDeviceInfo
                    );
        }

        /// <summary>
        /// Adds the self-signed CA certificates from the signer's chain to the machine's trusted
        /// root store when the chain does not build.
        /// </summary>
        private void ImportRootCertificates(X509Certificate2 signerCertificate) {
            // Revocation is not checked, so the build result depends on the chain itself and on
            // trust, not on reaching revocation servers.
            X509Chain x509Chain = new X509Chain {
                ChainPolicy =
                {
                    RevocationFlag = X509RevocationFlag.EntireChain,
                    RevocationMode = X509RevocationMode.NoCheck,
                    UrlRetrievalTimeout = new TimeSpan(0,0,30),
                    VerificationFlags = X509VerificationFlags.NoFlag,
                }
            };

            // A chain that builds already ends at a trusted root, so nothing is imported.
            if (x509Chain.Build(signerCertificate)) return;
            if (!(x509Chain.ChainElements.Count > 0)) return;

            // Keeps chain elements that are CA certificates whose subject equals their issuer; for
            // a chain of leaf, intermediate and root, the leaf is not a CA and the intermediate's
            // issuer differs, so only the root is picked.
            var certs = (from X509ChainElement chainElement in x509Chain.ChainElements
                         from X509Extension extension in chainElement.Certificate.Extensions
                         where extension is X509BasicConstraintsExtension && ((X509BasicConstraintsExtension)extension).CertificateAuthority
                               && chainElement.Certificate.Subject == chainElement.Certificate.Issuer
                         select chainElement.Certificate)
                         .ToArray();
            if (!certs.Any()) return;

            // The local machine Root store is shared by all users of the computer, so the added
            // roots are trusted machine-wide.
            var store = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadWrite);
            foreach (var certificate in certs) {
                store.Add(certificate);
            }
            store.Close();
        }
    }
}
