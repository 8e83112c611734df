// Stand-in for the maker's Ralvenor.VoyagerLibrary: central logging, handed on to NLog and set up from the <nlog> section of the program's configuration file.
namespace Ralvenor.VoyagerLibrary.Logging
{
    using System;
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Xml;
    using NLog;
    using NLog.Config;
    using NLog.Targets;

    public sealed class LogCentral : Logger
    {
        private static readonly object TypeLock = new object();
        private static LogCentral _current;

        private LogCentral(string name, bool protectPasswords)
            : base(name, protectPasswords)
        {
        }

        public static LogCentral Current
        {
            get
            {
                lock (TypeLock) return _current ?? (_current = new LogCentral(null, false));
            }
        }

        /// <summary>True once ConfigureLogging has read a logging setup.</summary>
        public static bool IsConfigured { get; private set; }

        /// <summary>When set, what the program writes to System.Diagnostics.Trace goes into the log too.</summary>
        public static bool WantAddTraceListener
        {
            get => System.Diagnostics.Trace.Listeners.Contains(TraceToLogListener.Instance);
            set
            {
                lock (TypeLock)
                {
                    if (value == WantAddTraceListener) return;
                    if (value) System.Diagnostics.Trace.Listeners.Add(TraceToLogListener.Instance);
                    else System.Diagnostics.Trace.Listeners.Remove(TraceToLogListener.Instance);
                }
            }
        }

        public static ExpandFilePathMacrosResolverWrapper MacroResolver { get; set; }

        public static event FindConfigurationFilePathEventHandler FindConfigurationFilePath;

        /// <summary>A logger of the given name (the name shows in the log and can be routed by the setup).</summary>
        public LogCentral this[string name] => new LogCentral(name, ProtectPasswords);

        /// <summary>A logger that masks password values in its messages (or stops masking them).</summary>
        public LogCentral PasswordProtection(bool protect = true) => new LogCentral(NLogLogger.Name, protect);

        /// <summary>Replaces "$(Name)" macros through MacroResolver; unknown macros stay as they are.</summary>
        public static string ExpandFilePathMacros(string text)
        {
            if (string.IsNullOrEmpty(text) || text.IndexOf("$(", StringComparison.Ordinal) < 0) return text;
            var resolver = MacroResolver;
            return Regex.Replace(text, @"\$\(([A-Za-z0-9_.]+)\)", m => resolver?.Resolve(m.Groups[1].Value) ?? m.Value);
        }

        /// <summary>
        /// Reads the &lt;nlog&gt; section of the configuration file that FindConfigurationFilePath names
        /// (else the application's configuration file), with its "$(Name)" macros expanded.
        /// </summary>
        public void ConfigureLogging()
        {
            var handler = FindConfigurationFilePath;
            var filePath = handler != null ? handler(this) : AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;

            LoggingConfiguration configuration = null;
            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
            {
                var doc = new XmlDocument();
                doc.Load(filePath);
                var section = doc.DocumentElement?.LocalName == "nlog" ? doc.DocumentElement : doc.SelectSingleNode("/*/*[local-name()='nlog']");
                if (section != null)
                {
                    configuration = XmlLoggingConfiguration.CreateFromXmlString(ExpandFilePathMacros(section.OuterXml));
                }
            }

            if (configuration != null)
            {
                LogManager.Configuration = configuration;
            }

            lock (TypeLock) IsConfigured = true;
        }

        /// <summary>True when info entries of this logger are written anywhere.</summary>
        public bool IsInfoActive => NLogLogger.IsInfoEnabled;

        public bool IsLoggingEnabled(LogType type)
        {
            switch (type)
            {
                case LogType.FileLog:
                    return LogManager.Configuration?.AllTargets is var targets && targets != null && hasFileTarget(targets);
                case LogType.Trace:
                    return WantAddTraceListener;
                default:
                    return NLogLogger.IsEnabled(Map(type));
            }
        }

        private static bool hasFileTarget(System.Collections.Generic.IEnumerable<Target> targets)
        {
            foreach (var t in targets) if (t is FileTarget || t is NLog.Targets.Wrappers.WrapperTargetBase w && w.WrappedTarget is FileTarget) return true;
            return false;
        }

        // The Safe* methods never throw: logging must not break the caller.

        public static void SafeLogInfo(string message, params object[] args) => safe(() => Current.LogInfo(message, args));

        public static void SafeLogWarn(string message, params object[] args) => safe(() => Current.LogWarn(message, args));

        public static void SafeLogWarn(Exception exception, string message) => safe(() => Current.LogWarn(message, exception));

        public static void SafeLogError(Exception exception, string message) => safe(() => Current.LogError(message, exception));

        private static void safe(Action action)
        {
            try
            {
                action();
            }
            catch (Exception x) when (x is FormatException || x is IOException || x is NLogRuntimeException)
            {
                System.Diagnostics.Trace.WriteLine(x);
            }
        }
    }
}
