/*
 * Application info that AppHelper.GetAppSettingConfig reads from the host: name, group and the
 * main form handle stored as an int.
 */
using AlvoDex.LogoApp.Common;
using System.Runtime.InteropServices;

namespace AlvoDex.LogoApp.Models
{
    [ClassInterface(ClassInterfaceType.None)]
    public class AppSetting : BaseSerializer<AppSetting>
    {
        public string name { get; set; }
        public string group { get; set; }
        public int MainFormHandle { get; set; }
    }

}
