namespace Gui {
    partial class CertificateInstallerStep {

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CertificateInstallerStep));
            this.btnSelectFile = new System.Windows.Forms.Button();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.lblProviderDll = new System.Windows.Forms.Label();
            this.cmbProviderDlls = new System.Windows.Forms.ComboBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.btnRefresh = new System.Windows.Forms.Button();
            this.cmbSlot = new System.Windows.Forms.ComboBox();
            this.lblSlot = new System.Windows.Forms.Label();
            this.pnlDeviceInfo = new System.Windows.Forms.Panel();
            this.lblPrivateKeys = new System.Windows.Forms.Label();
            this.lblPublicKeys = new System.Windows.Forms.Label();
            this.lblCertificate = new System.Windows.Forms.Label();
            this.lstPrivateKeys = new System.Windows.Forms.ListBox();
            this.lstPublicKeys = new System.Windows.Forms.ListBox();
            this.lstCertificates = new System.Windows.Forms.ListBox();
            this.btnRefreshSlot = new System.Windows.Forms.Button();
            this.pnlDeviceInfo.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnSelectFile
            // 
            resources.ApplyResources(this.btnSelectFile, "btnSelectFile");
            this.btnSelectFile.ImageKey = Properties.Resources.DBServerCompany;
            this.btnSelectFile.Name = "btnSelectFile";
            this.btnSelectFile.UseVisualStyleBackColor = true;
            this.btnSelectFile.Click += new System.EventHandler(this.btnSelectFile_Click);
            // 
            // openFileDialog
            // 
            resources.ApplyResources(this.openFileDialog, "openFileDialog");
            this.openFileDialog.Title = Properties.Resources.DBServerCompany;
            // 
            // lblProviderDll
            // 
            resources.ApplyResources(this.lblProviderDll, "lblProviderDll");
            this.lblProviderDll.ImageKey = Properties.Resources.DBServerCompany;
            this.lblProviderDll.Name = "lblProviderDll";
            // 
            // cmbProviderDlls
            // 
            resources.ApplyResources(this.cmbProviderDlls, "cmbProviderDlls");
            this.cmbProviderDlls.FormattingEnabled = true;
            this.cmbProviderDlls.Name = "cmbProviderDlls";
            this.cmbProviderDlls.SelectedIndexChanged += new System.EventHandler(this.cmbProviderDlls_SelectedIndexChanged);
            // 
            // lblPassword
            // 
            resources.ApplyResources(this.lblPassword, "lblPassword");
            this.lblPassword.ImageKey = Properties.Resources.DBServerCompany;
            this.lblPassword.Name = "lblPassword";
            // 
            // txtPassword
            // 
            resources.ApplyResources(this.txtPassword, "txtPassword");
            this.txtPassword.Name = "txtPassword";
            // 
            // btnRefresh
            // 
            resources.ApplyResources(this.btnRefresh, "btnRefresh");
            this.btnRefresh.ImageKey = Properties.Resources.DBServerCompany;
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.UseVisualStyleBackColor = true;
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // cmbSlot
            // 
            resources.ApplyResources(this.cmbSlot, "cmbSlot");
            this.cmbSlot.FormattingEnabled = true;
            this.cmbSlot.Name = "cmbSlot";
            this.cmbSlot.SelectedIndexChanged += new System.EventHandler(this.cmbSlot_SelectedIndexChanged);
            // 
            // lblSlot
            // 
            resources.ApplyResources(this.lblSlot, "lblSlot");
            this.lblSlot.ImageKey = Properties.Resources.DBServerCompany;
            this.lblSlot.Name = "lblSlot";
            // 
            // pnlDeviceInfo
            // 
            resources.ApplyResources(this.pnlDeviceInfo, "pnlDeviceInfo");
            this.pnlDeviceInfo.Controls.Add(this.lblPrivateKeys);
            this.pnlDeviceInfo.Controls.Add(this.lblPublicKeys);
            this.pnlDeviceInfo.Controls.Add(this.lblCertificate);
            this.pnlDeviceInfo.Controls.Add(this.lstPrivateKeys);
            this.pnlDeviceInfo.Controls.Add(this.lstPublicKeys);
            this.pnlDeviceInfo.Controls.Add(this.lstCertificates);
            this.pnlDeviceInfo.Name = "pnlDeviceInfo";
            // 
            // lblPrivateKeys
            // 
            resources.ApplyResources(this.lblPrivateKeys, "lblPrivateKeys");
            this.lblPrivateKeys.ImageKey = Properties.Resources.DBServerCompany;
            this.lblPrivateKeys.Name = "lblPrivateKeys";
            // 
            // lblPublicKeys
            // 
            resources.ApplyResources(this.lblPublicKeys, "lblPublicKeys");
            this.lblPublicKeys.ImageKey = Properties.Resources.DBServerCompany;
            this.lblPublicKeys.Name = "lblPublicKeys";
            // 
            // lblCertificate
            // 
            resources.ApplyResources(this.lblCertificate, "lblCertificate");
            this.lblCertificate.ImageKey = Properties.Resources.DBServerCompany;
            this.lblCertificate.Name = "lblCertificate";
            // 
            // lstPrivateKeys
            // 
            resources.ApplyResources(this.lstPrivateKeys, "lstPrivateKeys");
            this.lstPrivateKeys.FormattingEnabled = true;
            this.lstPrivateKeys.Name = "lstPrivateKeys";
            // 
            // lstPublicKeys
            // 
            resources.ApplyResources(this.lstPublicKeys, "lstPublicKeys");
            this.lstPublicKeys.FormattingEnabled = true;
            this.lstPublicKeys.Name = "lstPublicKeys";
            // 
            // lstCertificates
            // 
            resources.ApplyResources(this.lstCertificates, "lstCertificates");
            this.lstCertificates.FormattingEnabled = true;
            this.lstCertificates.Name = "lstCertificates";
            // 
            // btnRefreshSlot
            // 
            resources.ApplyResources(this.btnRefreshSlot, "btnRefreshSlot");
            this.btnRefreshSlot.Image = Properties.Resources.refresh;
            this.btnRefreshSlot.Name = "btnRefreshSlot";
            this.btnRefreshSlot.UseVisualStyleBackColor = true;
            this.btnRefreshSlot.Click += new System.EventHandler(this.btnRefreshSlot_Click);
            // 
            // CertificateInstallerStep
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.btnRefreshSlot);
            this.Controls.Add(this.pnlDeviceInfo);
            this.Controls.Add(this.cmbSlot);
            this.Controls.Add(this.lblSlot);
            this.Controls.Add(this.btnRefresh);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.cmbProviderDlls);
            this.Controls.Add(this.lblProviderDll);
            this.Controls.Add(this.btnSelectFile);
            this.Name = "CertificateInstallerStep";
            this.MoveNext += new System.EventHandler<SharpSetup.Base.ChangeStepEventArgs>(this.CertificateInstallerStep_MoveNext);
            this.Entered += new System.EventHandler<System.EventArgs>(this.CertificateInstallerStep_Entered);
            this.Controls.SetChildIndex(this.btnSelectFile, 0);
            this.Controls.SetChildIndex(this.lblProviderDll, 0);
            this.Controls.SetChildIndex(this.cmbProviderDlls, 0);
            this.Controls.SetChildIndex(this.lblPassword, 0);
            this.Controls.SetChildIndex(this.txtPassword, 0);
            this.Controls.SetChildIndex(this.btnRefresh, 0);
            this.Controls.SetChildIndex(this.lblSlot, 0);
            this.Controls.SetChildIndex(this.cmbSlot, 0);
            this.Controls.SetChildIndex(this.pnlDeviceInfo, 0);
            this.Controls.SetChildIndex(this.btnRefreshSlot, 0);
            this.pnlDeviceInfo.ResumeLayout(false);
            this.pnlDeviceInfo.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button btnSelectFile;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private System.Windows.Forms.Label lblProviderDll;
        private System.Windows.Forms.ComboBox cmbProviderDlls;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.Button btnRefresh;
        private System.Windows.Forms.ComboBox cmbSlot;
        private System.Windows.Forms.Label lblSlot;
        private System.Windows.Forms.Panel pnlDeviceInfo;
        private System.Windows.Forms.Label lblPrivateKeys;
        private System.Windows.Forms.Label lblPublicKeys;
        private System.Windows.Forms.Label lblCertificate;
        private System.Windows.Forms.ListBox lstPrivateKeys;
        private System.Windows.Forms.ListBox lstPublicKeys;
        private System.Windows.Forms.ListBox lstCertificates;
        private System.Windows.Forms.Button btnRefreshSlot;
    }
}
