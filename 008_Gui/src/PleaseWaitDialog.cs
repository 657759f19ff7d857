using System.Drawing;
using System.Windows.Forms;

namespace Gui
{
    /// <summary>
    /// Modal window with a message, shown while a step's background job runs; the job closes it by
    /// setting its DialogResult.
    /// </summary>
    public class PleaseWaitDialog : Form
    {
        public PleaseWaitDialog(string message)
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(360, 80);
            Controls.Add(new Label { Text = message, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
        }
    }
}
