namespace Service_Settings.Password
{
    /// <summary>
    /// Asks for the password of a .pfx file. Password holds what was typed once the dialog closes
    /// with OK.
    /// </summary>
    public class PasswordInput : Form
    {
        private TextBox passwordTextbox;
        private Button okButton;
        private Button cancelButton;

        public PasswordInput()
        {
            InitializeComponent();
        }

        public string Password => passwordTextbox.Text;

        private void InitializeComponent()
        {
            passwordTextbox = new TextBox();
            okButton = new Button();
            cancelButton = new Button();
            SuspendLayout();
            passwordTextbox.Location = new Point(12, 12);
            passwordTextbox.Name = "passwordTextbox";
            passwordTextbox.Size = new Size(260, 23);
            passwordTextbox.UseSystemPasswordChar = true;
            okButton.DialogResult = DialogResult.OK;
            okButton.Location = new Point(116, 44);
            okButton.Name = "okButton";
            okButton.Size = new Size(75, 25);
            okButton.Text = "Tamam";
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(197, 44);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new Size(75, 25);
            cancelButton.Text = "İptal";
            AcceptButton = okButton;
            CancelButton = cancelButton;
            ClientSize = new Size(284, 81);
            Controls.Add(passwordTextbox);
            Controls.Add(okButton);
            Controls.Add(cancelButton);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "PasswordInput";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Sertifika Şifresi";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
