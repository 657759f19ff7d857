using System.Security.Cryptography;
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
    }
}
