/*
 * Adapts dotless logging: every message, whatever its level, goes to Trace with a "[LESS] -
 * [level]" prefix and to the rendering GUI log, a step skipped when Gui is null. Warnings and
 * errors are also collected into one LessException created on first use, which callers inspect
 * after TransformToCss and throw themselves; info and debug messages are only logged. Each
 * transform in the shown callers creates its own instance, so the entries cover exactly that run.
 */
using dotless.Core.Loggers;
using LogLevel = dotless.Core.Loggers.LogLevel;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using System.Diagnostics;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.TemplateFileProcessing
{
    internal sealed class MyLessLogger : dotless.Core.Loggers.ILogger
    {
        private readonly IRenderingCentral _central;

        public MyLessLogger(IRenderingCentral central)
        {
            this._central = central;
        }

        /// <summary>
        /// Stays null until the first warning or error, so null means nothing was collected.
        /// </summary>
        public LessException Exception { get; private set; }

        private LessException getException() => (this.Exception ?? (this.Exception = new LessException()));

        /// <summary>
        /// Only the Warn and Error levels add entries, and the entry holds the bare message without
        /// the level prefix used for logging.
        /// </summary>
        void dotless.Core.Loggers.ILogger.Log(LogLevel level, string message)
        {
            string sMessage = $"[{level}] {message}";
            Trace.TraceInformation("[LESS] - " + sMessage);
            ((ILogTarget) this._central.RenderEngineContext.Gui)?.Log(sMessage);
            switch (level)
            {
                case LogLevel.Warn:
                    this.getException().AddWarning(message);
                    break;
                case LogLevel.Error:
                    this.getException().AddError(message);
                    break;
            }
        }

        void dotless.Core.Loggers.ILogger.Info(string message)
        {
            string sMessage = $"[{LogLevel.Info}] {message}";
            Trace.TraceInformation("[LESS] - " + sMessage);
            ((ILogTarget) this._central.RenderEngineContext.Gui)?.Log(sMessage);
        }

        void dotless.Core.Loggers.ILogger.Info(string message, params object[] args)
        {
            // Arguments are formatted before logging, so a malformed placeholder throws a
            // FormatException here.
            string msg = string.Format(message, args);
            string sMessage = $"[{LogLevel.Info}] {msg}";
            Trace.TraceInformation("[LESS] - " + sMessage);
            ((ILogTarget) this._central.RenderEngineContext.Gui)?.Log(sMessage);
        }

        void dotless.Core.Loggers.ILogger.Debug(string message)
        {
            // Debug output is labeled with the Info level.
            string sMessage = $"[{LogLevel.Info}] {message}";
            Trace.TraceInformation("[LESS] - " + sMessage);
            ((ILogTarget) this._central.RenderEngineContext.Gui)?.Log(sMessage);
        }

        void dotless.Core.Loggers.ILogger.Debug(string message, params object[] args)
        {
            string msg = string.Format(message, args);
            string sMessage = $"[{LogLevel.Info}] {msg}";
            Trace.TraceInformation("[LESS] - " + sMessage);
            ((ILogTarget) this._central.RenderEngineContext.Gui)?.Log(sMessage);
        }

        void dotless.Core.Loggers.ILogger.Warn(string message)
        {
            string sMessage = $"[{LogLevel.Warn}] {message}";
            Trace.TraceInformation("[LESS] - " + sMessage);
            ((ILogTarget) this._central.RenderEngineContext.Gui)?.Log(sMessage);
            this.getException().AddWarning(message);
        }

        void dotless.Core.Loggers.ILogger.Warn(string message, params object[] args)
        {
            string msg = string.Format(message, args);
            string sMessage = $"[{LogLevel.Warn}] {msg}";
            Trace.TraceInformation("[LESS] - " + sMessage);
            ((ILogTarget) this._central.RenderEngineContext.Gui)?.Log(sMessage);
            // The formatted text is stored, e.g. Warn("missing {0}", "x") logs "[LESS] - [Warn]
            // missing x" and stores the warning "missing x".
            this.getException().AddWarning(msg);
        }

        void dotless.Core.Loggers.ILogger.Error(string message)
        {
            string sMessage = $"[{LogLevel.Error}] {message}";
            Trace.TraceInformation("[LESS] - " + sMessage);
            ((ILogTarget) this._central.RenderEngineContext.Gui)?.Log(sMessage);
            this.getException().AddError(message);
        }

        void dotless.Core.Loggers.ILogger.Error(string message, params object[] args)
        {
            string msg = string.Format(message, args);
            string sMessage = $"[{LogLevel.Error}] {msg}";
            Trace.TraceInformation("[LESS] - " + sMessage);
            ((ILogTarget) this._central.RenderEngineContext.Gui)?.Log(sMessage);
            this.getException().AddError(msg);
        }
    }
}
