using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using Dorlevel.EFatura.DataObjects.Entity;
using EFaturaContracts;
using SharpSetup.Base;
using SharpSetup.UI.Forms.Modern;
using Xunit;

namespace Gui.Tests
{
    public class CertificateInstallerStepTests : WizardFixture
    {
        public CertificateInstallerStepTests()
        {
            Globals.SetVariable("SealUsage", true);
            Globals.SetVariable("eImzaReg", new TBLEIMZAREG());
        }

        private static void GetCertificates(Wizard wizard, string pin)
        {
            Find<TextBox>(wizard, "txtPassword").Text = pin;
            Find<Button>(wizard, "btnRefresh").PerformClick();
        }

        [Fact]
        public void Entered_ListsTheTokenSlotOfTheConfiguredLibrary()
        {
            RunWizard(wizard =>
            {
                var provider = (ProviderDll)Find<ComboBox>(wizard, "cmbProviderDlls").SelectedItem;
                Assert.Equal(Library, provider.Path);
                Assert.Equal(Slot, ((NSlot)Find<ComboBox>(wizard, "cmbSlot").SelectedItem).SlotId);
                Assert.Equal(0, Find<ListBox>(wizard, "lstCertificates").Items.Count);
                Assert.NotNull(Find<Button>(wizard, "btnRefreshSlot").Image);
            }, () => new CertificateInstallerStep());
            Assert.Empty(Messages);
        }

        [Fact]
        public void GettingTheCertificates_WithAWrongPin_IsRefused()
        {
            RunWizard(wizard =>
            {
                GetCertificates(wizard, "9999");
                Assert.Equal(0, Find<ListBox>(wizard, "lstCertificates").Items.Count);
                Assert.False(Find<Panel>(wizard, "pnlDeviceInfo").Enabled);
            }, () => new CertificateInstallerStep());
            Assert.Single(Messages);
            Assert.StartsWith(Text("ErrorOnGettingDeviceInfo"), Messages[0]);
            Assert.Contains("Hatalı pin", Messages[0]);
        }

        [Fact]
        public void Next_WithTheRightPin_FillsTheSignatureSettings()
        {
            RunWizard(wizard =>
            {
                GetCertificates(wizard, Pin);
                Assert.Equal(1, Find<ListBox>(wizard, "lstCertificates").Items.Count);
                Assert.Equal(1, Find<ListBox>(wizard, "lstPrivateKeys").Items.Count);
                Assert.Equal(1, Find<ListBox>(wizard, "lstPublicKeys").Items.Count);
                wizard.Next();
                Assert.True(wizard.IsDisposed);
            }, () => new CertificateInstallerStep());
            Assert.Empty(Messages);
            var eImzaReg = Globals.GetVariable<TBLEIMZAREG>("eImzaReg");
            Assert.Equal(Library, eImzaReg.SEAL_LIBRARY);
            Assert.Equal(Slot, eImzaReg.SLOTID);
            Assert.Equal(Pin, NCipherUtility.Decrypt<AesManaged>(eImzaReg.SEAL_PASSWORD));
            Assert.True(eImzaReg.CERTIFICATE_HANDLE > 0);
            Assert.True(eImzaReg.PRIVATEKEY_HANDLE > 0);
            Assert.True(eImzaReg.PUBLICKEY_HANDLE > 0);
        }

        [Fact]
        public void Next_NamesEverythingNotChosenAndStays()
        {
            MsiConnection.Instance.Properties.Remove("PKCS11LIBRARY");
            RunWizard(wizard =>
            {
                wizard.Next();
                Assert.IsType<CertificateInstallerStep>(wizard.CurrentStep);
            }, () => new CertificateInstallerStep());
            Assert.Single(Messages);
            foreach (var name in new[] { "ProviderDllShouldBeSelected", "PasswordMustBeProvided", "SlotInfoMustBeSelected", "CertificateMustBeSelected", "PrivateKeyMustBeSelected", "PublicKeyMustBeSelected" })
                Assert.Contains(Text(name), Messages[0]);
            Assert.Null(Globals.GetVariable<TBLEIMZAREG>("eImzaReg").SEAL_LIBRARY);
        }

        [Fact]
        public void AnUntrustedSignerChain_HasItsSelfSignedRootAloneTrusted()
        {
            var data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
            var root = new X509Certificate2(Path.Combine(data, "root.pem"));
            var intermediate = new X509Certificate2(Path.Combine(data, "intermediate.pem"));
            var issuers = new X509Store(StoreName.CertificateAuthority, StoreLocation.CurrentUser);
            var trusted = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
            issuers.Open(OpenFlags.ReadWrite);
            trusted.Open(OpenFlags.ReadWrite);
            issuers.AddRange(new X509Certificate2Collection(new[] { intermediate, root }));
            try
            {
                RunWizard(wizard => typeof(CertificateInstallerStep).GetMethod("ImportRootCertificates", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(wizard.CurrentStep, new object[] { new X509Certificate2(Path.Combine(data, "sealer.pem")) }), () => new CertificateInstallerStep());
                trusted.Close();
                trusted.Open(OpenFlags.ReadWrite);
                Assert.Contains(root, trusted.Certificates.Cast<X509Certificate2>());
                Assert.DoesNotContain(intermediate, trusted.Certificates.Cast<X509Certificate2>());
            }
            finally
            {
                issuers.RemoveRange(new X509Certificate2Collection(new[] { intermediate, root }));
                trusted.RemoveRange(new X509Certificate2Collection(new[] { intermediate, root }));
                issuers.Close();
                trusted.Close();
            }
        }
    }
}
