// Stands in for the dotless LESS compiler (not served): the levels its logger receives.
namespace dotless.Core.Loggers
{
    public enum LogLevel
    {
        Debug = 1,
        Info = 2,
        Warn = 3,
        Error = 4
    }
}
