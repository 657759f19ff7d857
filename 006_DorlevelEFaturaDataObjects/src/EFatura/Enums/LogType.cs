/*
 * Two log levels, Info (0) and Error (1), so a default LogType is Info.
 */
namespace EFatura.Enums
{
    public enum LogType
    {
        Info,
        
        Error,
    }
}
