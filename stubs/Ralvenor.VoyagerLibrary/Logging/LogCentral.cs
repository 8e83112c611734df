// Stand-in for the maker's Ralvenor.VoyagerLibrary: central logging, handed on to NLog and set up from the <nlog> section of the program's configuration file.
namespace Ralvenor.VoyagerLibrary.Logging
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Text.RegularExpressions;
    using System.Xml;
    using NLog;
    using NLog.Config;
    using NLog.Targets;

    public sealed class LogCentral
    {
        private static readonly object TypeLock = new object();
        private static LogCentral _current;
        private const string TraceTargetName = "trace";

        private static readonly Regex PasswordPattern = new Regex(
            @"\b(password|passwort|pwd|kennwort)(\s*[=:]\s*)(""[^""]*""|'[^']*'|[^\s;,&""']+)",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        private readonly Logger _logger;
        private readonly bool _protectPasswords;

        private LogCentral(string name, bool protectPasswords)
        {
            _logger = LogManager.GetLogger(string.IsNullOrEmpty(name) ? "Central" : name);
            _protectPasswords = protectPasswords;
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

        /// <summary>When set, ConfigureLogging also sends every entry to System.Diagnostics.Trace.</summary>
        public static bool WantAddTraceListener { get; set; }

        public static ExpandFilePathMacrosResolverWrapper MacroResolver { get; set; }

        public static event FindConfigurationFilePathEventHandler FindConfigurationFilePath;

        /// <summary>A logger of the given name (the name shows in the log and can be routed by the setup).</summary>
        public LogCentral this[string name] => new LogCentral(name, _protectPasswords);

        /// <summary>A logger that masks password values in its messages (or stops masking them).</summary>
        public LogCentral PasswordProtection(bool protect = true) => new LogCentral(_logger.Name, protect);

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

            if (WantAddTraceListener)
            {
                configuration = configuration ?? new LoggingConfiguration();
                configuration.AddRuleForAllLevels(new MethodCallTarget(TraceTargetName, (e, _) =>
                    System.Diagnostics.Trace.WriteLine($"{e.TimeStamp:yyyy-MM-dd HH:mm:ss.fff} {e.Level.Name.ToUpperInvariant()} {e.LoggerName} {e.FormattedMessage}{(e.Exception == null ? null : " " + e.Exception)}")));
            }

            if (configuration != null)
            {
                LogManager.Configuration = configuration;
            }

            lock (TypeLock) IsConfigured = true;
        }

        public bool IsLoggingEnabled(LogType type)
        {
            switch (type)
            {
                case LogType.FileLog:
                    return LogManager.Configuration?.AllTargets is var targets && targets != null && hasFileTarget(targets);
                case LogType.Trace:
                    return LogManager.Configuration?.AllTargets is var all && all != null && hasTraceTarget(all);
                default:
                    return _logger.IsEnabled(map(type));
            }
        }

        private static bool hasFileTarget(System.Collections.Generic.IEnumerable<Target> targets)
        {
            foreach (var t in targets) if (t is FileTarget || t is NLog.Targets.Wrappers.WrapperTargetBase w && w.WrappedTarget is FileTarget) return true;
            return false;
        }

        private static bool hasTraceTarget(System.Collections.Generic.IEnumerable<Target> targets)
        {
            foreach (var t in targets) if (t.Name == TraceTargetName) return true;
            return false;
        }

        private static LogLevel map(LogType type)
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
            if (!_logger.IsEnabled(level)) return;
            var text = args != null && args.Length > 0 ? string.Format(message ?? string.Empty, args) : message;
            if (_protectPasswords && text != null) text = PasswordPattern.Replace(text, "$1$2*****");
            _logger.Log(LogEventInfo.Create(level, _logger.Name, exception, null, text));
        }

        public void LogTyped(LogType type, string message) => write(map(type), null, message, null);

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
