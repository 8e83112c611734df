// Stands in for the dotless LESS compiler (not served): where the engine reports warnings and errors.
namespace dotless.Core.Loggers
{
    public interface ILogger
    {
        void Log(LogLevel level, string message);
        void Info(string message);
        void Info(string message, params object[] args);
        void Debug(string message);
        void Debug(string message, params object[] args);
        void Warn(string message);
        void Warn(string message, params object[] args);
        void Error(string message);
        void Error(string message, params object[] args);
    }
}
