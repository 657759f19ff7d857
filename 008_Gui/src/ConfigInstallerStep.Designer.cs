namespace Gui
{
    partial class ConfigInstallerStep
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigInstallerStep));
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.lblServerName = new System.Windows.Forms.Label();
            this.lblLoginName = new System.Windows.Forms.Label();
            this.lblLoginPass = new System.Windows.Forms.Label();
            this.lblDatabase = new System.Windows.Forms.Label();
            this.lblBranch = new System.Windows.Forms.Label();
            this.txtServerName = new System.Windows.Forms.TextBox();
            this.txtLoginName = new System.Windows.Forms.TextBox();
            this.txtLoginPass = new System.Windows.Forms.TextBox();
            this.txtDatabase = new System.Windows.Forms.TextBox();
            this.txtBranch = new System.Windows.Forms.TextBox();
            this.lblDBType = new System.Windows.Forms.Label();
            this.cmbDbType = new System.Windows.Forms.ComboBox();
            this.lblTest = new System.Windows.Forms.Label();
            this.ckhTest = new System.Windows.Forms.CheckBox();
            this.cmbWebSites = new System.Windows.Forms.ComboBox();
            this.lblWebsite = new System.Windows.Forms.Label();
            this.txtOldData = new System.Windows.Forms.TextBox();
            this.lblOldData = new System.Windows.Forms.Label();
            this.txtReceivePath = new System.Windows.Forms.TextBox();
            this.lblReceivedDocumentsPath = new System.Windows.Forms.Label();
            this.lblEmail = new System.Windows.Forms.Label();
            this.chkEmail = new System.Windows.Forms.CheckBox();
            this.lblHint = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblToHint = new System.Windows.Forms.Label();
            this.txtTo = new System.Windows.Forms.TextBox();
            this.lblTo = new System.Windows.Forms.Label();
            this.chkSSL = new System.Windows.Forms.CheckBox();
            this.lblSSL = new System.Windows.Forms.Label();
            this.txtFrom = new System.Windows.Forms.TextBox();
            this.lblFrom = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtUserName = new System.Windows.Forms.TextBox();
            this.lblUserName = new System.Windows.Forms.Label();
            this.txtPort = new System.Windows.Forms.TextBox();
            this.lblPort = new System.Windows.Forms.Label();
            this.txtHost = new System.Windows.Forms.TextBox();
            this.lblSmtpHost = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pbTop)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pbTop
            // 
            resources.ApplyResources(this.pbTop, "pbTop");
            // 
            // openFileDialog
            // 
            resources.ApplyResources(this.openFileDialog, "openFileDialog");
            // 
            // lblServerName
            // 
            resources.ApplyResources(this.lblServerName, "lblServerName");
            this.lblServerName.Name = "lblServerName";
            // 
            // lblLoginName
            // 
            resources.ApplyResources(this.lblLoginName, "lblLoginName");
            this.lblLoginName.Name = "lblLoginName";
            // 
            // lblLoginPass
            // 
            resources.ApplyResources(this.lblLoginPass, "lblLoginPass");
            this.lblLoginPass.Name = "lblLoginPass";
            // 
            // lblDatabase
            // 
            resources.ApplyResources(this.lblDatabase, "lblDatabase");
            this.lblDatabase.Name = "lblDatabase";
            // 
            // lblBranch
            // 
            resources.ApplyResources(this.lblBranch, "lblBranch");
            this.lblBranch.Name = "lblBranch";
            // 
            // txtServerName
            // 
            resources.ApplyResources(this.txtServerName, "txtServerName");
            this.txtServerName.Name = "txtServerName";
            // 
            // txtLoginName
            // 
            resources.ApplyResources(this.txtLoginName, "txtLoginName");
            this.txtLoginName.Name = "txtLoginName";
            // 
            // txtLoginPass
            // 
            resources.ApplyResources(this.txtLoginPass, "txtLoginPass");
            this.txtLoginPass.Name = "txtLoginPass";
            this.txtLoginPass.UseSystemPasswordChar = true;
            // 
            // txtDatabase
            // 
            resources.ApplyResources(this.txtDatabase, "txtDatabase");
            this.txtDatabase.Name = "txtDatabase";
            // 
            // txtBranch
            // 
            resources.ApplyResources(this.txtBranch, "txtBranch");
            this.txtBranch.Name = "txtBranch";
            this.txtBranch.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtBranch_KeyPress);
            // 
            // lblDBType
            // 
            this.lblDBType.ImageKey = global::Gui.Properties.Resources.DBCompany;
            resources.ApplyResources(this.lblDBType, "lblDBType");
            this.lblDBType.Name = "lblDBType";
            // 
            // cmbDbType
            // 
            this.cmbDbType.FormattingEnabled = true;
            this.cmbDbType.Items.AddRange(new object[] {
            resources.GetString("cmbDbType.Items"),
            resources.GetString("cmbDbType.Items1")});
            resources.ApplyResources(this.cmbDbType, "cmbDbType");
            this.cmbDbType.Name = "cmbDbType";
            this.cmbDbType.SelectedIndexChanged += new System.EventHandler(this.cmbDbType_SelectedIndexChanged);
            // 
            // lblTest
            // 
            resources.ApplyResources(this.lblTest, "lblTest");
            this.lblTest.Name = "lblTest";
            // 
            // ckhTest
            // 
            resources.ApplyResources(this.ckhTest, "ckhTest");
            this.ckhTest.Checked = true;
            this.ckhTest.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ckhTest.Name = "ckhTest";
            this.ckhTest.UseVisualStyleBackColor = true;
            // 
            // cmbWebSites
            // 
            this.cmbWebSites.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbWebSites.FormattingEnabled = true;
            this.cmbWebSites.Items.AddRange(new object[] {
            resources.GetString("cmbWebSites.Items"),
            resources.GetString("cmbWebSites.Items1")});
            resources.ApplyResources(this.cmbWebSites, "cmbWebSites");
            this.cmbWebSites.Name = "cmbWebSites";
            // 
            // lblWebsite
            // 
            this.lblWebsite.ImageKey = global::Gui.Properties.Resources.DBCompany;
            resources.ApplyResources(this.lblWebsite, "lblWebsite");
            this.lblWebsite.Name = "lblWebsite";
            // 
            // txtOldData
            // 
            resources.ApplyResources(this.txtOldData, "txtOldData");
            this.txtOldData.Name = "txtOldData";
            // 
            // lblOldData
            // 
            resources.ApplyResources(this.lblOldData, "lblOldData");
            this.lblOldData.Name = "lblOldData";
            // 
            // txtReceivePath
            // 
            resources.ApplyResources(this.txtReceivePath, "txtReceivePath");
            this.txtReceivePath.Name = "txtReceivePath";
            // 
            // lblReceivedDocumentsPath
            // 
            resources.ApplyResources(this.lblReceivedDocumentsPath, "lblReceivedDocumentsPath");
            this.lblReceivedDocumentsPath.Name = "lblReceivedDocumentsPath";
            // 
            // lblEmail
            // 
            resources.ApplyResources(this.lblEmail, "lblEmail");
            this.lblEmail.Name = "lblEmail";
            // 
            // chkEmail
            // 
            resources.ApplyResources(this.chkEmail, "chkEmail");
            this.chkEmail.Name = "chkEmail";
            this.chkEmail.UseVisualStyleBackColor = true;
            this.chkEmail.CheckedChanged += new System.EventHandler(this.chkEmail_CheckedChanged);
            // 
            // lblHint
            // 
            resources.ApplyResources(this.lblHint, "lblHint");
            this.lblHint.Name = "lblHint";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.lblToHint);
            this.panel1.Controls.Add(this.txtTo);
            this.panel1.Controls.Add(this.lblTo);
            this.panel1.Controls.Add(this.chkSSL);
            this.panel1.Controls.Add(this.lblSSL);
            this.panel1.Controls.Add(this.txtFrom);
            this.panel1.Controls.Add(this.lblFrom);
            this.panel1.Controls.Add(this.txtPassword);
            this.panel1.Controls.Add(this.lblPassword);
            this.panel1.Controls.Add(this.txtUserName);
            this.panel1.Controls.Add(this.lblUserName);
            this.panel1.Controls.Add(this.txtPort);
            this.panel1.Controls.Add(this.lblPort);
            this.panel1.Controls.Add(this.txtHost);
            this.panel1.Controls.Add(this.lblSmtpHost);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // lblToHint
            // 
            resources.ApplyResources(this.lblToHint, "lblToHint");
            this.lblToHint.Name = "lblToHint";
            // 
            // txtTo
            // 
            resources.ApplyResources(this.txtTo, "txtTo");
            this.txtTo.Name = "txtTo";
            // 
            // lblTo
            // 
            resources.ApplyResources(this.lblTo, "lblTo");
            this.lblTo.Name = "lblTo";
            // 
            // chkSSL
            // 
            resources.ApplyResources(this.chkSSL, "chkSSL");
            this.chkSSL.Name = "chkSSL";
            this.chkSSL.UseVisualStyleBackColor = true;
            // 
            // lblSSL
            // 
            resources.ApplyResources(this.lblSSL, "lblSSL");
            this.lblSSL.Name = "lblSSL";
            // 
            // txtFrom
            // 
            resources.ApplyResources(this.txtFrom, "txtFrom");
            this.txtFrom.Name = "txtFrom";
            // 
            // lblFrom
            // 
            resources.ApplyResources(this.lblFrom, "lblFrom");
            this.lblFrom.Name = "lblFrom";
            // 
            // txtPassword
            // 
            resources.ApplyResources(this.txtPassword, "txtPassword");
            this.txtPassword.Name = "txtPassword";
            // 
            // lblPassword
            // 
            resources.ApplyResources(this.lblPassword, "lblPassword");
            this.lblPassword.Name = "lblPassword";
            // 
            // txtUserName
            // 
            resources.ApplyResources(this.txtUserName, "txtUserName");
            this.txtUserName.Name = "txtUserName";
            // 
            // lblUserName
            // 
            resources.ApplyResources(this.lblUserName, "lblUserName");
            this.lblUserName.Name = "lblUserName";
            // 
            // txtPort
            // 
            resources.ApplyResources(this.txtPort, "txtPort");
            this.txtPort.Name = "txtPort";
            this.txtPort.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtBranch_KeyPress);
            // 
            // lblPort
            // 
            resources.ApplyResources(this.lblPort, "lblPort");
            this.lblPort.Name = "lblPort";
            // 
            // txtHost
            // 
            resources.ApplyResources(this.txtHost, "txtHost");
            this.txtHost.Name = "txtHost";
            // 
            // lblSmtpHost
            // 
            resources.ApplyResources(this.lblSmtpHost, "lblSmtpHost");
            this.lblSmtpHost.Name = "lblSmtpHost";
            // 
            // ConfigInstallerStep
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.lblHint);
            this.Controls.Add(this.lblEmail);
            this.Controls.Add(this.chkEmail);
            this.Controls.Add(this.txtReceivePath);
            this.Controls.Add(this.lblReceivedDocumentsPath);
            this.Controls.Add(this.txtOldData);
            this.Controls.Add(this.lblOldData);
            this.Controls.Add(this.cmbWebSites);
            this.Controls.Add(this.lblWebsite);
            this.Controls.Add(this.lblTest);
            this.Controls.Add(this.ckhTest);
            this.Controls.Add(this.cmbDbType);
            this.Controls.Add(this.lblDBType);
            this.Controls.Add(this.txtBranch);
            this.Controls.Add(this.txtDatabase);
            this.Controls.Add(this.txtLoginPass);
            this.Controls.Add(this.txtLoginName);
            this.Controls.Add(this.txtServerName);
            this.Controls.Add(this.lblBranch);
            this.Controls.Add(this.lblDatabase);
            this.Controls.Add(this.lblLoginPass);
            this.Controls.Add(this.lblLoginName);
            this.Controls.Add(this.lblServerName);
            this.Name = "ConfigInstallerStep";
            this.MoveNext += new System.EventHandler<SharpSetup.Base.ChangeStepEventArgs>(this.ConfigInstallerStep_MoveNext);
            this.Entered += new System.EventHandler<System.EventArgs>(this.ConfigInstallerStep_Entered);
            this.Load += new System.EventHandler(this.ConfigInstallerStep_Load);
            this.Controls.SetChildIndex(this.lblServerName, 0);
            this.Controls.SetChildIndex(this.lblLoginName, 0);
            this.Controls.SetChildIndex(this.lblLoginPass, 0);
            this.Controls.SetChildIndex(this.lblDatabase, 0);
            this.Controls.SetChildIndex(this.lblBranch, 0);
            this.Controls.SetChildIndex(this.txtServerName, 0);
            this.Controls.SetChildIndex(this.txtLoginName, 0);
            this.Controls.SetChildIndex(this.txtLoginPass, 0);
            this.Controls.SetChildIndex(this.txtDatabase, 0);
            this.Controls.SetChildIndex(this.txtBranch, 0);
            this.Controls.SetChildIndex(this.lblDBType, 0);
            this.Controls.SetChildIndex(this.cmbDbType, 0);
            this.Controls.SetChildIndex(this.ckhTest, 0);
            this.Controls.SetChildIndex(this.lblTest, 0);
            this.Controls.SetChildIndex(this.lblWebsite, 0);
            this.Controls.SetChildIndex(this.cmbWebSites, 0);
            this.Controls.SetChildIndex(this.lblOldData, 0);
            this.Controls.SetChildIndex(this.txtOldData, 0);
            this.Controls.SetChildIndex(this.lblReceivedDocumentsPath, 0);
            this.Controls.SetChildIndex(this.txtReceivePath, 0);
            this.Controls.SetChildIndex(this.chkEmail, 0);
            this.Controls.SetChildIndex(this.lblEmail, 0);
            this.Controls.SetChildIndex(this.lblHint, 0);
            this.Controls.SetChildIndex(this.panel1, 0);
            ((System.ComponentModel.ISupportInitialize)(this.pbTop)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private System.Windows.Forms.Label lblServerName;
        private System.Windows.Forms.Label lblLoginName;
        private System.Windows.Forms.Label lblLoginPass;
        private System.Windows.Forms.Label lblDatabase;
        private System.Windows.Forms.Label lblBranch;
        private System.Windows.Forms.TextBox txtServerName;
        private System.Windows.Forms.TextBox txtLoginName;
        private System.Windows.Forms.TextBox txtLoginPass;
        private System.Windows.Forms.TextBox txtDatabase;
        private System.Windows.Forms.TextBox txtBranch;
        private System.Windows.Forms.Label lblDBType;
        private System.Windows.Forms.ComboBox cmbDbType;
        private System.Windows.Forms.Label lblTest;
        private System.Windows.Forms.CheckBox ckhTest;
        private System.Windows.Forms.ComboBox cmbWebSites;
        private System.Windows.Forms.Label lblWebsite;
        private System.Windows.Forms.TextBox txtOldData;
        private System.Windows.Forms.Label lblOldData;
        private System.Windows.Forms.TextBox txtReceivePath;
        private System.Windows.Forms.Label lblReceivedDocumentsPath;
        private System.Windows.Forms.Label lblEmail;
        private System.Windows.Forms.CheckBox chkEmail;
        private System.Windows.Forms.Label lblHint;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lblToHint;
        private System.Windows.Forms.TextBox txtTo;
        private System.Windows.Forms.Label lblTo;
        private System.Windows.Forms.CheckBox chkSSL;
        private System.Windows.Forms.Label lblSSL;
        private System.Windows.Forms.TextBox txtFrom;
        private System.Windows.Forms.Label lblFrom;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.TextBox txtUserName;
        private System.Windows.Forms.Label lblUserName;
        private System.Windows.Forms.TextBox txtPort;
        private System.Windows.Forms.Label lblPort;
        private System.Windows.Forms.TextBox txtHost;
        private System.Windows.Forms.Label lblSmtpHost;
    }
}
