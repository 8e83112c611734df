// Stand-in for the maker's Ralvenor.VoyagerLibrary: writes log entries (handed on to NLog); LogCentral.Current is the program's logger.
namespace Ralvenor.VoyagerLibrary.Logging
{
    using System;
    using System.Text;
    using System.Text.RegularExpressions;
    using NLog;

    public class Logger
    {
        private static readonly Regex PasswordPattern = new Regex(
            @"\b(password|passwort|pwd|kennwort)(\s*[=:]\s*)(""[^""]*""|'[^']*'|[^\s;,&""']+)",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        protected Logger(string name, bool protectPasswords)
        {
            NLogLogger = LogManager.GetLogger(string.IsNullOrEmpty(name) ? "Central" : name);
            ProtectPasswords = protectPasswords;
        }

        protected NLog.Logger NLogLogger { get; }

        protected bool ProtectPasswords { get; }

        /// <summary>The exception with its type, message and stack trace, and those of its inner exceptions.</summary>
        public static string MakeTraceMessage(Exception exception)
        {
            var result = new StringBuilder();
            for (var x = exception; x != null; x = x.InnerException)
            {
                if (result.Length > 0) result.AppendLine().AppendLine("--- Inner exception ---");
                result.AppendLine($"{x.GetType().FullName}: {x.Message}");
                if (x is IExtendedException extended && !string.IsNullOrEmpty(extended.AlternativeMessage)) result.AppendLine(extended.AlternativeMessage);
                if (x.StackTrace != null) result.AppendLine(x.StackTrace);
            }
            return result.ToString();
        }

        protected static LogLevel Map(LogType type)
        {
            switch (type)
            {
                case LogType.Pef: return LogLevel.Trace;
                case LogType.Verbose: return LogLevel.Debug;
                case LogType.Warning: return LogLevel.Warn;
                case LogType.Error: return LogLevel.Error;
                case LogType.Fatal: return LogLevel.Fatal;
                default: return LogLevel.Info;
            }
        }

        private void write(LogLevel level, Exception exception, string message, object[] args)
        {
            if (!NLogLogger.IsEnabled(level)) return;
            var text = args != null && args.Length > 0 ? string.Format(message ?? string.Empty, args) : message;
            if (ProtectPasswords && text != null) text = PasswordPattern.Replace(text, "$1$2*****");
            NLogLogger.Log(LogEventInfo.Create(level, NLogLogger.Name, exception, null, text));
        }

        public void LogTyped(LogType type, string message) => write(Map(type), null, message, null);

        public void LogDebug(string message, params object[] args) => write(LogLevel.Debug, null, message, args);

        public void LogInfo(string message, params object[] args) => write(LogLevel.Info, null, message, args);

        public void LogInfo(string message, Exception exception) => write(LogLevel.Info, exception, message, null);

        public void LogWarn(string message, params object[] args) => write(LogLevel.Warn, null, message, args);

        public void LogWarn(string message, Exception exception) => write(LogLevel.Warn, exception, message, null);

        public void LogWarn(Exception exception) => write(LogLevel.Warn, exception, exception?.Message, null);

        public void LogError(string message, params object[] args) => write(LogLevel.Error, null, message, args);

        public void LogError(string message, Exception exception) => write(LogLevel.Error, exception, message, null);

        public void LogError(Exception exception) => write(LogLevel.Error, exception, exception?.Message, null);

        public void Info(string message, params object[] args) => write(LogLevel.Info, null, message, args);

        public void Info(Exception exception, string message, params object[] args) => write(LogLevel.Info, exception, message, args);

        public void Warn(string message, params object[] args) => write(LogLevel.Warn, null, message, args);

        public void Warn(Exception exception, string message, params object[] args) => write(LogLevel.Warn, exception, message, args);

        public void Error(string message, params object[] args) => write(LogLevel.Error, null, message, args);

        public void Error(Exception exception, string message, params object[] args) => write(LogLevel.Error, exception, message, args);

    }
}
