// Stand-in for dotless' log levels.
namespace dotless.Core.Loggers
{
    public enum LogLevel
    {
        Debug = 1,
        Info = 2,
        Warn = 3,
        Error = 4,
    }
}
