/*
 * Ranks log levels by number, from Off at 0 to Verbose at 5, so levels can be compared
 * numerically.
 */
namespace AlvoDex.LogoApp.Enums
{
    public enum LogLevel
    {
        Off = 0,
        Fatal = 1,
        Error = 2,
        Warning = 3,
        Info = 4,
        Verbose = 5
    }
}
