/*
 * Log entry statuses numbered 0 to 4, each tagged with an English Description string for display.
 */
using System.ComponentModel;

namespace AlvoDex.Shared.Enums
{
    public enum LogStatus
    {
        [Description("Information")]
        Info=0,
        [Description("Success")]
        Success=1,
        [Description("Warning")]
        Warning = 2,
        [Description("Error")]
        Error =3,
        [Description("Debug")]
        Debug =4
    }
}
