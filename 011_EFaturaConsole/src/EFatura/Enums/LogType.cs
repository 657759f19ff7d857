/*
 * Declares the two severity levels NetLogger accepts for log entries.
 */
using System.Runtime.InteropServices;

namespace EFatura.Enums
{
    [ComVisible(false)]
    public enum LogType
    {
        Info,
        Error
    }

}
