namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Core
{
    using System;

    using Ralvenor.VoyagerLibrary.Logging;

    using NorvoFen.SuperSlimScriptingEngine.Logging;

    /// <summary>
    /// Common logger for the SlimScriptEngine.
    /// </summary>
    internal class CommonSlimScriptEngineLogger : ISlimScriptEngineLogger
    {
        /// <summary>
        /// The name of the logger.
        /// </summary>
        private const string LoggerName = "SlimScriptEngine";

        /// <summary>
        /// Gets a value indicating whether this instance is logging active.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is logging active; otherwise, <c>false</c>.
        /// </value>
        bool ISlimScriptEngineLogger.IsLoggingActive { get; }

        /// <summary>
        /// Gets the statistics.
        /// </summary>
        /// <value>
        /// The statistics.
        /// </value>
        SlimeScriptEngineStatistics ISlimScriptEngineLogger.Statistics { get; }

        /// <summary>
        /// Logs the specified text.
        /// </summary>
        /// <param name="text">The text.</param>
        void ISlimScriptEngineLogger.Log(string text)
        {
            // Every message goes to the logger named "SlimScriptEngine" in the current LogCentral,
            // so all script engine output can be filtered under that one name.
            LogCentral.Current[LoggerName].Info(text);
        }

        /// <summary>
        /// Logs the specified x.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="text">The text.</param>
        void ISlimScriptEngineLogger.Log(Exception x, string text)
        {
            // The exception overload also writes at Info level, so engine exceptions appear at the
            // same level as plain messages and are not filtered out as errors.
            LogCentral.Current[LoggerName].Info(x, text);
        }
    }
}
