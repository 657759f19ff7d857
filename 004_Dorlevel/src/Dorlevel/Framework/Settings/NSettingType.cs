namespace Dorlevel.Framework.Settings
{
    /// <summary>
    /// Kind of a setting, as its editor shows it.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum NSettingType
    {
        Default,
        Connection,
        Password
    }
}
