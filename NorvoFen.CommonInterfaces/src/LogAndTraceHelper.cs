using System;
using System.Diagnostics;

namespace NorvoFen.CommonInterfaces
{
    /// <summary>
    /// Logs through System.Diagnostics.Trace, so every message reaches the trace listeners that
    /// the host registers (the host's log sets up one). Callable as plain static methods or on the
    /// string or exception itself.
    /// </summary>
    public static class LogAndTraceHelper
    {
        public static void LogInfo(this string text)
        {
            Trace.TraceInformation(text);
        }

        public static void LogInfo(this Exception exception, string text = null)
        {
            Trace.TraceInformation(format(exception, text));
        }

        public static void LogWarn(this string text)
        {
            Trace.TraceWarning(text);
        }

        public static void LogWarn(this Exception exception, string text = null)
        {
            Trace.TraceWarning(format(exception, text));
        }

        public static void LogError(this string text)
        {
            Trace.TraceError(text);
        }

        public static void LogError(this Exception exception, string text = null)
        {
            Trace.TraceError(format(exception, text));
        }

        /// <summary>
        /// The text, then the exception with its type, message and stack trace.
        /// </summary>
        private static string format(Exception exception, string text)
        {
            return string.IsNullOrEmpty(text)
                       ? Convert.ToString(exception)
                       : text + Environment.NewLine + exception;
        }
    }
}
