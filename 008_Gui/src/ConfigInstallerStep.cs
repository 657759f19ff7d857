/*
 * A setup wizard step that collects database, IIS web site and optional SMTP mail settings and
 * hands them to the MSI session as properties. When the step is entered, it may pre-fill the
 * database fields from registry data and loads the web site list. When the user moves on, MoveNext
 * validates the fields in a fixed order, tests the database connection, and only then writes the
 * properties. Both handlers do nothing when the EFaturaWebService feature is absent. The Entered
 * handler skips the step in that case.
 */
using EFaturaContracts;
using EFaturaContracts.Result;
using EFaturaDbConsole;
using SharpSetup.Base;
using SharpSetup.UI.Forms.Modern;
using System;
using System.ComponentModel;
using System.Data.Common;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Gui
{
    public partial class ConfigInstallerStep : ModernActionStep
    {

        /// <summary>
        /// Set in ConfigInstallerStep_Entered from the registry lookup, and only when that lookup
        /// returns a non-empty connection string; otherwise it stays null.
        /// </summary>
        private NRegistryInfo _registryInfo = null;

        public ConfigInstallerStep()
        {
            InitializeComponent();
            // The SMTP fields in panel1 stay hidden until chkEmail is checked; see
            // chkEmail_CheckedChanged.
            panel1.Visible = false;
        }

        private void ConfigInstallerStep_MoveNext(object sender, SharpSetup.Base.ChangeStepEventArgs e)
        {
            // If the web service feature is absent, e.Continue is left as it is, so the wizard
            // moves on without validating or setting any property.
            if (MsiConnection.Instance.Features["EFaturaWebService"].State == FeatureState.Absent) return;
            // Each branch stops at the first missing or invalid field: it shows one message and
            // sets e.Continue to false, so nothing below runs and no MSI property is written on
            // that attempt.
            if (string.IsNullOrEmpty(txtServerName.Text))
            {
                MessageBox.Show(Properties.Resources.DBServerNameNotEntered, Properties.Resources.Error, MessageBoxButtons.OK);
                e.Continue = false;
            }
            else if (string.IsNullOrEmpty(txtDatabase.Text) && cmbDbType.SelectedIndex == 0)
            {
                MessageBox.Show(Properties.Resources.DBCompany, Properties.Resources.Error, MessageBoxButtons.OK);
                e.Continue = false;
            }
            else if (string.IsNullOrEmpty(txtDatabase.Text) && cmbDbType.SelectedIndex == 1)
            {
                MessageBox.Show(Properties.Resources.DBCompany, Properties.Resources.Error, MessageBoxButtons.OK);
                e.Continue = false;
            }
            else if (string.IsNullOrEmpty(txtLoginName.Text))
            {
                MessageBox.Show(Properties.Resources.DBServerLoginNameNotEntered, Properties.Resources.Error, MessageBoxButtons.OK);
                e.Continue = false;
            }
            else if (string.IsNullOrEmpty(txtLoginPass.Text))
            {
                MessageBox.Show(Properties.Resources.DBServerPassWord, Properties.Resources.Error, MessageBoxButtons.OK);
                e.Continue = false;
            }
            else if (string.IsNullOrEmpty(txtBranch.Text))
            {
                MessageBox.Show(Properties.Resources.DBCompanyBranch, Properties.Resources.Error, MessageBoxButtons.OK);
                e.Continue = false;
            }
            else if (cmbWebSites.SelectedIndex == -1)
            {
                MessageBox.Show(Properties.Resources.PleaseChooseWebSite, Properties.Resources.Error, MessageBoxButtons.OK);
                e.Continue = false;
            }
            else
            {
                // Mail fields are checked only when e-mail is enabled. They run in this order:
                // host, from, the from format, to, each to address, password, user name, port.
                // Each failure returns at once.
                if (chkEmail.Checked)
                {
                    if (string.IsNullOrEmpty(txtHost.Text))
                    {
                        MessageBox.Show(Properties.Resources.SmtpHostEmpty, Properties.Resources.Error, MessageBoxButtons.OK);
                        e.Continue = false;
                        return;
                    }

                    if (string.IsNullOrEmpty(txtFrom.Text))
                    {
                        MessageBox.Show(Properties.Resources.SmtpFromEmpty, Properties.Resources.Error, MessageBoxButtons.OK);
                        e.Continue = false;
                        return;
                    }
                    if (!Regex.IsMatch(txtFrom.Text, @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z",
                                          RegexOptions.IgnoreCase))
                    {
                        MessageBox.Show(string.Format(Properties.Resources.SmtpEmailFormatError, txtFrom.Text), Properties.Resources.Error, MessageBoxButtons.OK);
                        e.Continue = false;
                        return;
                    }
                    if (string.IsNullOrEmpty(txtTo.Text))
                    {
                        MessageBox.Show(Properties.Resources.SmtpToEmpty, Properties.Resources.Error, MessageBoxButtons.OK);
                        e.Continue = false;
                        return;
                    }
                    var semicolonSplit = txtTo.Text.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    foreach (var to in semicolonSplit)
                    {
                        //Regex match string dizisi tüm karakterleri bakarken, sadece ilk elemanına baktığı için, birden fazla adresli bir yazı set edilebiliyor.
                        if (!Regex.IsMatch(to.Trim(), @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z",
                                             RegexOptions.IgnoreCase))
                        {
                            MessageBox.Show(string.Format(Properties.Resources.SmtpEmailFormatError, to), Properties.Resources.Error, MessageBoxButtons.OK);
                            e.Continue = false;
                            return;
                        }
                    }
                    if (string.IsNullOrEmpty(txtPassword.Text))
                    {
                        MessageBox.Show(Properties.Resources.SmtpUserPassEmpty, Properties.Resources.Error, MessageBoxButtons.OK);
                        e.Continue = false;
                        return;
                    }
                    if (string.IsNullOrEmpty(txtUserName.Text))
                    {
                        MessageBox.Show(Properties.Resources.SmtpUserNameEmpty, Properties.Resources.Error, MessageBoxButtons.OK);
                        e.Continue = false;
                        return;
                    }
                    if (string.IsNullOrEmpty(txtPort.Text))
                    {
                        MessageBox.Show(Properties.Resources.SmtpPortEmpty, Properties.Resources.Error, MessageBoxButtons.OK);
                        e.Continue = false;
                        return;
                    }
                }
                #region MSI set

                // Database properties are written before the connection test below. A failed test
                // therefore still leaves these values set in the MSI session.
                MsiConnection.Instance.SetProperty("DBSERVERNAME", txtServerName.Text);
                MsiConnection.Instance.SetProperty("DBLOGINNAME", txtLoginName.Text);
                MsiConnection.Instance.SetProperty("DBLOGINPASSWORD", txtLoginPass.Text);
                MsiConnection.Instance.SetProperty("DBCOMPANY", txtDatabase.Text);
                MsiConnection.Instance.SetProperty("DBCOMPANYBRANCH", txtBranch.Text);
                MsiConnection.Instance.SetProperty("DBCOMPANYBRANCH", txtBranch.Text);
                #endregion

                MsiConnection.Instance.SetProperty("OLDDATA", txtOldData.Text);
                MsiConnection.Instance.SetProperty("RECEIVEDPATH", txtReceivePath.Text);

                // The connection string is built by key/value pairs, so values with special
                // characters are quoted by the builder rather than by hand.
                DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
                builder["Data Source"] = txtServerName.Text;
                builder["user id"] = txtLoginName.Text;
                builder["password"] = txtLoginPass.Text;

                // Index 0 is treated as SQL Server and adds the catalog to the connection string.
                // Any other index is treated as Oracle and adds no catalog, although txtDatabase
                // is still stored as DBCOMPANY above.
                if (cmbDbType.SelectedIndex == 0)
                {
                    builder["initial catalog"] = txtDatabase.Text;
                    MsiConnection.Instance.SetProperty("PROVIDERNAME", "System.Data.SqlClient");
                    MsiConnection.Instance.SetProperty("DBTYPE", "0");
                }
                else
                {
                    MsiConnection.Instance.SetProperty("PROVIDERNAME", "System.Data.OracleClient");
                    MsiConnection.Instance.SetProperty("DBTYPE", "1");
                }

                // The test runs with the plain password. Encryption happens only afterward, so
                // moving the encryption line above this call would make the test use the encrypted
                // text.
                if (!DbProvider.TestConnection(builder.ConnectionString))
                {
                    MessageBox.Show(Properties.Resources.CouldNotConnectToDb, Properties.Resources.Error, MessageBoxButtons.OK);
                    e.Continue = false;
                    return;
                }

                // The stored CONNECTIONSTRING carries the AES-encrypted password, not the one the
                // user typed.
                builder["password"] = NCipherUtility.Encrypt<AesManaged>(builder["password"].ToString());
                MsiConnection.Instance.SetProperty("EFWEBTEST", ckhTest.Checked ? "1" : "0");
                MsiConnection.Instance.SetProperty("CONNECTIONSTRING", builder.ConnectionString);

                // The combo is bound to the list from IISConfig.GetWebSites() with no ValueMember,
                // so SelectedValue is the WebSite item itself. The index check above ensures that
                // an item is selected.
                var website = cmbWebSites.SelectedValue as IISConfig.WebSite;
                // With no folder path, EFWEBSITELOCATION keeps the IISINSTALLDIR path that was set
                // when the step was entered.
                if (!string.IsNullOrEmpty(website.FolderPath))
                {
                    MsiConnection.Instance.SetProperty("EFWEBSITELOCATION", website.FolderPath);
                }

                MsiConnection.Instance.SetProperty("EFWEBSITE", website.Name);

                if (chkEmail.Checked)
                {
                    MsiConnection.Instance.SetProperty("EFSTMPHOST", txtHost.Text);
                    MsiConnection.Instance.SetProperty("EFSMTPPORT", txtPort.Text);
                    MsiConnection.Instance.SetProperty("EFSMTPUSER", txtUserName.Text);
                    // Like the database password, the SMTP password is stored encrypted. The other
                    // mail values are stored as typed, and SSL is stored as "1" or "0".
                    MsiConnection.Instance.SetProperty("EFSMTPPASSWORD", NCipherUtility.Encrypt<AesManaged>(txtPassword.Text));
                    MsiConnection.Instance.SetProperty("EFSMTPFROM", txtFrom.Text);
                    MsiConnection.Instance.SetProperty("EFSMTPTO", txtTo.Text);
                    MsiConnection.Instance.SetProperty("EFSMTPSSL", chkSSL.Checked ? "1" : "0");
                }
            }
        }

        /// <summary>
        /// Shared with txtPort through the designer wiring. It accepts digits and control keys such
        /// as Backspace and drops every other keystroke. Pasted text does not pass through this
        /// handler.
        /// </summary>
        private void txtBranch_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = !(Char.IsDigit(e.KeyChar) || Char.IsControl(e.KeyChar));
        }

        private void ConfigInstallerStep_Entered(object sender, EventArgs e)
        {
            // Skips the whole step when the web service feature is absent, matching the early
            // return in MoveNext.
            if (MsiConnection.Instance.Features["EFaturaWebService"].State == FeatureState.Absent)
            {
                Wizard.ContinueMove();
            }
            else
            {
                MsiConnection.Instance.SetPath("EFWEBSITELOCATION", MsiConnection.Instance.GetPath("IISINSTALLDIR"));

                // Default is index 0. Setting it raises cmbDbType_SelectedIndexChanged.
                cmbDbType.SelectedIndex = 0;
                // Pre-filling from the registry happens only when the EFatura feature is installed
                // locally. Otherwise the fields and the test checkbox keep their current or
                // designer values.
                if (MsiConnection.Instance.Features["EFatura"].State == FeatureState.Local)
                {
                    GetTemelsetInfoResult result = NRegistry.GetTemelsetInfo();
                    if (result != null && result.RegistryInfo!=null && !string.IsNullOrEmpty(result.RegistryInfo.ConnectionString))
                    {
                        _registryInfo = result.RegistryInfo;

                        if (string.IsNullOrEmpty(_registryInfo.ConnectionString)) return;

                        DbConnectionStringBuilder con = new DbConnectionStringBuilder() { ConnectionString = _registryInfo.ConnectionString };

                        // Any DatabaseType other than "MSSQL" (compared case-insensitively)
                        // selects index 1. Changing to index 1 clears txtDatabase through
                        // SelectedIndexChanged, so txtDatabase must be assigned after this line,
                        // as the lines below do.
                        cmbDbType.SelectedIndex = _registryInfo.DatabaseType.Equals("MSSQL", StringComparison.InvariantCultureIgnoreCase) ? 0 : 1;
                        txtServerName.Text = con["data source"].ToString();
                        txtLoginName.Text = con["user id"].ToString();

                        if (cmbDbType.SelectedIndex == 0)
                        {
                            var lastSetedValue = MsiConnection.Instance.GetProperty("EFCOMPANY");
                            // A non-empty EFCOMPANY property takes priority over the catalog in
                            // the registry connection string. For example, an EFCOMPANY of "ACME"
                            // fills "ACME" even when the catalog says "TEST".
                            txtDatabase.Text = !string.IsNullOrEmpty(lastSetedValue) ? lastSetedValue : con["initial catalog"].ToString();
                        }
                        else
                        {
                            // For index 1, the database box shows the registry's DatabaseUser
                            // instead of a catalog.
                            txtDatabase.Text = !string.IsNullOrEmpty(result.RegistryInfo.DatabaseUser) ? result.RegistryInfo.DatabaseUser : string.Empty;
                        }
                    }
                    else
                    {
                        cmbDbType.SelectedIndex = 0;
                    }
                    var testDb = MsiConnection.Instance.GetProperty("EFTEST");
                    // The box is checked when EFTEST is empty or "1" and unchecked for any other
                    // value.
                    ckhTest.Checked = string.IsNullOrEmpty(testDb) || testDb == "1";
                }

                cmbWebSites.DisplayMember = "Description";
                // DisplayMember is set before DataSource, so the list shows each site's
                // Description as soon as it is bound.
                cmbWebSites.DataSource = IISConfig.GetWebSites();
            }
        }

        private void cmbDbType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Switching to index 1 empties the database box. Switching back re-enables it but
            // leaves its text as it is.
            if (cmbDbType.SelectedIndex == 1)
            {
                txtDatabase.Text = string.Empty;
            }
            else
            {
                txtDatabase.Enabled = true;
            }
        }

        private void ConfigInstallerStep_Load(object sender, EventArgs e)
        {

        }


        private void chkEmail_CheckedChanged(object sender, EventArgs e)
        {
            // The SMTP panel is shown exactly while e-mail is enabled, which matches the mail
            // checks in MoveNext that run only when chkEmail is checked.
            panel1.Visible = chkEmail.Checked;
        }
    }
}
