// Stand-in for the maker's Ralvenor.VoyagerLibrary: kinds of log entries and of logging outputs.
namespace Ralvenor.VoyagerLibrary.Logging
{
    public enum LogType
    {
        Verbose,
        Info,
        Warning,
        Error,
        Fatal,

        // Outputs: "FileLog" asks whether a log file is written, "Trace" whether trace output is on,
        // "Pef" whether performance entries (the lowest level) are written.
        FileLog,
        Trace,
        Pef
    }
}
