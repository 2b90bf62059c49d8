/*
 * Levels a log message can carry: warning, error, info, debug.
 */
namespace ImageToPDFLib
{
    public enum LogType
    {
        WARN,
        ERROR,
        INFO,
        DEBUG
    }
}
