namespace NorvoFen.CommonInterfaces
{
    /// <summary>
    /// Importance levels, from least to most important.
    /// </summary>
    public enum LogLevel
    {
        Lowest,
        BelowNormal,
        Normal
    }

    public interface ILogTarget
    {
        void Log(string text);
        void LogError(string text);
        void LogWarning(string text);

        void Log(LogLevel level, string text);
        void LogError(LogLevel level, string text);
        void LogWarning(LogLevel level, string text);

        void WriteLogToFile();

        bool AutoBreak { set; }

        /// <summary>
        /// Level defaults to Normal when the caller does not pass one.
        /// </summary>
        string GetPrevLogMessage(LogLevel level = LogLevel.Normal);
    }
}
