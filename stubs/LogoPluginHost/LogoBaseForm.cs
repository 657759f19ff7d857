// Stand-in for NAF.Plugin.UI, the host ERP client's base form for plug-in windows: a plain Windows
// Forms form with the maximized area the host reports.
using System.Windows.Forms;

namespace NAF.Plugin.UI
{
    public class LogoBaseForm : Form
    {
        public static int FormMaxHeight { get; set; }
        public static int FormMaxWidth { get; set; }
        public static int FormTopPosition { get; set; }
        public static int FormLeftPosition { get; set; }
    }
}
