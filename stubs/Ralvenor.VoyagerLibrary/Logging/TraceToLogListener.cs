// Stand-in for the maker's Ralvenor.VoyagerLibrary: a trace listener that writes System.Diagnostics.Trace output into the log.
namespace Ralvenor.VoyagerLibrary.Logging
{
    using System;
    using System.Diagnostics;

    internal sealed class TraceToLogListener : TraceListener
    {
        public static readonly TraceToLogListener Instance = new TraceToLogListener();

        [ThreadStatic]
        private static bool _writing;

        private TraceToLogListener()
            : base("LogCentral")
        {
        }

        public override void Write(string message) => WriteLine(message);

        public override void WriteLine(string message)
        {
            if (_writing || string.IsNullOrEmpty(message)) return;
            _writing = true;
            try
            {
                LogCentral.Current["Trace"].LogInfo(message);
            }
            finally
            {
                _writing = false;
            }
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
        {
            if (_writing) return;
            _writing = true;
            try
            {
                var logger = LogCentral.Current[string.IsNullOrEmpty(source) ? "Trace" : source];
                if (eventType <= TraceEventType.Error) logger.LogError(message);
                else if (eventType == TraceEventType.Warning) logger.LogWarn(message);
                else logger.LogInfo(message);
            }
            finally
            {
                _writing = false;
            }
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args) =>
            TraceEvent(eventCache, source, eventType, id, args == null || args.Length == 0 ? format : string.Format(format, args));
    }
}
