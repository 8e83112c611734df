namespace NorvoFen.CommonInterfaces
{
    /// <summary>
    /// Importance levels, from least to most important.
    /// </summary>
    public enum LogLevel
    {
        Lowest,
        BelowNormal,
        Normal,
        Warn,
        Error,

        Trace = Lowest,
        Debug = BelowNormal,
        Info = Normal,
        Default = Normal,

        // The older names: a message logged at Information in the older files is logged at Debug
        // in the newer ones, and one logged at Summary at Info.
        Information = Debug,
        Summary = Info
    }

    public interface ILogTarget : ILogTargetSimple
    {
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
