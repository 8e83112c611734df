// Stand-in for the maker's Ralvenor.EnterpriseLibrary (LogCentral): the library's central log, written to System.Diagnostics.Trace.
using System;
using System.Diagnostics;
using System.Globalization;

namespace Ralvenor.EnterpriseLibrary.Logging
{
    /// <summary>
    /// Writes each message as one trace line with time stamp and level (plus the exception, if
    /// any); the trace listeners that the program's configuration file sets up receive them.
    /// </summary>
    public class LogCentral
    {
        private static readonly LogCentral TheCurrent = new LogCentral();

        public static LogCentral Current
        {
            get { return TheCurrent; }
        }

        public void LogInfo(string message)
        {
            write("INFO", message, null);
        }

        public void LogInfo(string message, Exception exception)
        {
            write("INFO", message, exception);
        }

        public void LogWarn(string message)
        {
            write("WARN", message, null);
        }

        public void LogWarn(string message, Exception exception)
        {
            write("WARN", message, exception);
        }

        public void LogError(string message)
        {
            write("ERROR", message, null);
        }

        public void LogError(string message, Exception exception)
        {
            write("ERROR", message, exception);
        }

        private static void write(string level, string message, Exception exception)
        {
            var line = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}", DateTime.Now, level, message);
            if (exception != null)
            {
                line += Environment.NewLine + exception;
            }
            Trace.WriteLine(line, "Ralvenor.EnterpriseLibrary");
        }
    }
}
