/*
 * Log severities numbered 0 to 5 in declared order, with Error first.
 */
namespace NetOpenX.Rest.Core.Helper
{
    public enum LogType
    {
        Error,
        Info,
        Verbose,
        Debug,
        Warning,
        Fatal
    }
}
