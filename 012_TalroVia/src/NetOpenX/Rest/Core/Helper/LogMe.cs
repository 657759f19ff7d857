/*
 * Static logging front end over a Serilog logger. Add sends a message to the Serilog level
 * matching its LogType, but only when the matching flag in ServiceParamManager.Self.Param is on.
 * The exception overload folds a prefix, the message and the source into one error line. The
 * Logger property must be set before any Add whose level is enabled, because _Logger starts null.
 */
using System;
using Serilog.Core;
using TalroVia.Helpers;

namespace NetOpenX.Rest.Core.Helper;

public static class LogMe
{
    private static Serilog.Core.Logger _Logger;

    public static void Add(string message, LogType _type = LogType.Info)
    {
        // A LogType value with no case here is dropped without logging.
        switch (_type)
        {
            case LogType.Error:
                // The flags are read on every call, so changing a parameter takes effect with the
                // next message.
                if (ServiceParamManager.Self.Param.LogErrors)
                {
                    _Logger.Error(message);
                }
                break;
            case LogType.Info:
                if (ServiceParamManager.Self.Param.LogInfo)
                {
                    _Logger.Information(message);
                }
                break;
            case LogType.Verbose:
                if (ServiceParamManager.Self.Param.LogVerbose)
                {
                    _Logger.Verbose(message);
                }
                break;
            case LogType.Debug:
                if (ServiceParamManager.Self.Param.LogDebug)
                {
                    _Logger.Debug(message);
                }
                break;
            case LogType.Warning:
                if (ServiceParamManager.Self.Param.LogWarning)
                {
                    _Logger.Warning(message);
                }
                break;
            case LogType.Fatal:
                if (ServiceParamManager.Self.Param.LogFatal)
                {
                    _Logger.Fatal(message);
                }
                break;
        }
    }

    public static Logger Logger
    {
        get { return LogMe._Logger; }
        set { LogMe._Logger = value; }
    }

    public static void Add(Exception ex, string additionalMessage = "")
    {
        // Example: Add(ex, "Save") with message "x" and source "y" logs "Save > x | y". With the
        // default empty prefix, the line starts with " > ".
        LogMe.Add(additionalMessage + " > " + ex.Message + " | " + ex.Source, LogType.Error);
    }
}
