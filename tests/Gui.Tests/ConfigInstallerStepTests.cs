using System.Security.Cryptography;
using System.Windows.Forms;
using EFaturaContracts;
using SharpSetup.Base;
using SharpSetup.UI.Forms.Modern;
using Xunit;

namespace Gui.Tests
{
    public class ConfigInstallerStepTests : WizardFixture
    {
        private static string Property(string name) => MsiConnection.Instance.GetProperty(name);

        // The fields a person fills in after the step has been pre-filled from the ERP's keys.
        private static void FillIn(Wizard wizard, string password)
        {
            Find<TextBox>(wizard, "txtLoginPass").Text = password;
            Find<TextBox>(wizard, "txtBranch").Text = "1";
        }

        [Fact]
        public void Entered_FillsTheConnectionFromTheErpKeysAndListsTheWebSites()
        {
            RunWizard(wizard =>
            {
                Assert.Equal("MSSQL", Find<ComboBox>(wizard, "cmbDbType").Text);
                Assert.Equal("127.0.0.1", Find<TextBox>(wizard, "txtServerName").Text);
                Assert.Equal("sa", Find<TextBox>(wizard, "txtLoginName").Text);
                Assert.Equal("DORLEVEL", Find<TextBox>(wizard, "txtDatabase").Text);
                Assert.Equal("", Find<TextBox>(wizard, "txtLoginPass").Text);
                var site = (IISConfig.WebSite)Find<ComboBox>(wizard, "cmbWebSites").SelectedItem;
                Assert.Equal("Default Web Site", site.Name);
                Assert.Equal(@"C:\inetpub\wwwroot", site.FolderPath);
            }, () => new ConfigInstallerStep());
        }

        [Fact]
        public void Next_RefusesAWrongPassword()
        {
            RunWizard(wizard =>
            {
                FillIn(wizard, "wrong");
                wizard.Next();
                Assert.IsType<ConfigInstallerStep>(wizard.CurrentStep);
            }, () => new ConfigInstallerStep());
            Assert.Equal(new[] { Text("CouldNotConnectToDb") }, Messages);
            Assert.Equal("", Property("CONNECTIONSTRING"));
        }

        [Fact]
        public void Next_WithTheRightLogin_SetsTheInstallerPropertiesWithThePasswordsEncrypted()
        {
            RunWizard(wizard =>
            {
                FillIn(wizard, "Dorlevel.2024");
                Find<CheckBox>(wizard, "chkEmail").Checked = true;
                Find<TextBox>(wizard, "txtHost").Text = "smtp.example.com";
                Find<TextBox>(wizard, "txtPort").Text = "587";
                Find<TextBox>(wizard, "txtUserName").Text = "efatura";
                Find<TextBox>(wizard, "txtPassword").Text = "Smtp.1234";
                Find<TextBox>(wizard, "txtFrom").Text = "efatura@example.com";
                Find<TextBox>(wizard, "txtTo").Text = "muhasebe@example.com;bt@example.com";
                wizard.Next();
                Assert.True(wizard.IsDisposed);
            }, () => new ConfigInstallerStep());

            Assert.DoesNotContain(Text("CouldNotConnectToDb"), Messages);
            Assert.Equal("127.0.0.1", Property("DBSERVERNAME"));
            Assert.Equal("DORLEVEL", Property("DBCOMPANY"));
            Assert.Equal("1", Property("DBCOMPANYBRANCH"));
            Assert.Equal("System.Data.SqlClient", Property("PROVIDERNAME"));
            Assert.Equal("1", Property("EFWEBTEST"));
            Assert.Equal("Default Web Site", Property("EFWEBSITE"));
            Assert.Equal(@"C:\inetpub\wwwroot", Property("EFWEBSITELOCATION"));
            var connection = new System.Data.Common.DbConnectionStringBuilder { ConnectionString = Property("CONNECTIONSTRING") };
            Assert.Equal("DORLEVEL", connection["initial catalog"]);
            Assert.NotEqual("Dorlevel.2024", connection["password"]);
            Assert.Equal("Dorlevel.2024", NCipherUtility.Decrypt<AesManaged>((string)connection["password"]));
            Assert.Equal("smtp.example.com", Property("EFSTMPHOST"));
            Assert.Equal("Smtp.1234", NCipherUtility.Decrypt<AesManaged>(Property("EFSMTPPASSWORD")));
            Assert.Equal("muhasebe@example.com;bt@example.com", Property("EFSMTPTO"));
        }

        [Fact]
        public void Next_NamesTheFirstMissingFieldAndStays()
        {
            RunWizard(wizard =>
            {
                Find<TextBox>(wizard, "txtServerName").Text = "";
                wizard.Next();
                Find<TextBox>(wizard, "txtServerName").Text = "127.0.0.1";
                FillIn(wizard, "Dorlevel.2024");
                Find<TextBox>(wizard, "txtBranch").Text = "";
                wizard.Next();
                Find<TextBox>(wizard, "txtBranch").Text = "1";
                Find<ComboBox>(wizard, "cmbWebSites").DataSource = null;
                wizard.Next();
                Assert.IsType<ConfigInstallerStep>(wizard.CurrentStep);
            }, () => new ConfigInstallerStep());
            Assert.Equal(new[] { Text("DBServerNameNotEntered"), Text("DBCompanyBranch"), Text("PleaseChooseWebSite") }, Messages);
            Assert.Equal("", Property("DBSERVERNAME"));
        }

        [Fact]
        public void Next_ChecksEachRecipientAddressWhenMailIsOn()
        {
            RunWizard(wizard =>
            {
                FillIn(wizard, "Dorlevel.2024");
                Find<CheckBox>(wizard, "chkEmail").Checked = true;
                Find<TextBox>(wizard, "txtHost").Text = "smtp.example.com";
                Find<TextBox>(wizard, "txtFrom").Text = "efatura@example.com";
                Find<TextBox>(wizard, "txtTo").Text = "muhasebe@example.com;muhasebe";
                wizard.Next();
                Assert.IsType<ConfigInstallerStep>(wizard.CurrentStep);
            }, () => new ConfigInstallerStep());
            Assert.Equal(new[] { string.Format(Text("SmtpEmailFormatError"), "muhasebe") }, Messages);
        }

        [Fact]
        public void BothSteps_AreSkippedWithoutTheirFeatureOrSeal()
        {
            MsiConnection.Instance.Features["EFaturaWebService"].State = FeatureState.Absent;
            Globals.SetVariable("SealUsage", false);
            var closed = false;
            RunWizard(wizard =>
            {
                closed = wizard.IsDisposed;
            }, () => new ConfigInstallerStep(), () => new CertificateInstallerStep());
            Assert.True(closed);
            Assert.Empty(Messages);
            Assert.Equal("", Property("CONNECTIONSTRING"));
        }
    }
}
