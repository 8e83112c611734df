/*
 * Adapts the HttpServer library's log output. Each message is first written to the trace listeners
 * with the instance name and priority, then forwarded to LogCentral with a mapped log type and the
 * instance name as a prefix.
 */
namespace NorvoFen.RuntimeGui.ExtendedWebServer
{
    using Ralvenor.VoyagerLibrary.Logging;

    #region Using Directives

    using System;
    using System.Diagnostics;
    using HttpServer;

    #endregion

    internal class MyLogWriter : ILogWriter
    {
        public MyLogWriter(string instanceName)
        {
            InstanceName = instanceName;
        }

        public string InstanceName { get; }

        /// <summary>
        /// Uses the priority's enum name, e.g. '[Web server Main, Warning] text'.
        /// </summary>
        private void traceLog(string type, string message)
        {
            Trace.WriteLine("[Web server " + InstanceName + ", " + type + "] " + message);
        }

        private string formatLogMessage(string message)
        {
            return $"[Web server {InstanceName}] {message}";
        }

        public void Write(object source, LogPrio priority, string message)
        {
            traceLog(priority.ToString(), message);

            LogCentral.Current.LogTyped(mapLogType(priority), formatLogMessage(message));
        }

        /// <summary>
        /// Trace and Info both become Info, Debug becomes Verbose, and the rest keep their name. An
        /// unknown priority throws, but only after Write has already traced the message.
        /// </summary>
        private static LogType mapLogType(LogPrio priority)
        {
            switch (priority)
            {
                case LogPrio.Trace:
                    return LogType.Info;
                case LogPrio.Debug:
                    return LogType.Verbose;
                case LogPrio.Info:
                    return LogType.Info;
                case LogPrio.Warning:
                    return LogType.Warning;
                case LogPrio.Error:
                    return LogType.Error;
                case LogPrio.Fatal:
                    return LogType.Fatal;
                default:
                    throw new ArgumentOutOfRangeException(nameof(priority));
            }
        }
    }
}
