/*
 * Log levels numbered 0 to 4, DEBUG first and FATAL last.
 */
namespace AN.InstrumentManager.Common.Enums
{
    public enum LogType
    {
        DEBUG,

        INFO,

        WARNING,

        ERROR,

        FATAL
    }
}
