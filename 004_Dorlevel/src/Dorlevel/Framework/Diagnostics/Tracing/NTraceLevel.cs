namespace Dorlevel.Framework.Diagnostics.Tracing
{
    /// <summary>
    /// Trace levels from the least to the most detailed: a message is written when its level is at
    /// or below the configured one.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum NTraceLevel
    {
        Fatal,
        Error,
        Warning,
        Info,
        Verbose
    }
}
