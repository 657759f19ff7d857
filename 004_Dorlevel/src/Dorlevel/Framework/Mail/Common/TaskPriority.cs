namespace Dorlevel.Framework.Mail.Common
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum TaskPriority
    {
        Low,
        Normal,
        High
    }
}
