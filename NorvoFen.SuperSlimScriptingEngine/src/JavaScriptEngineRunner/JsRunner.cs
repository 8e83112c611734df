// Part of NorvoFen.JavaScriptEngineRunner, the product's missing script runner assembly, written here in 011 (see README).
using System;
using NorvoFen.JavaScriptEngineRunner.Logging;
using NorvoFen.SuperSlimScriptingEngine;
using NorvoFen.SuperSlimScriptingEngine.Logging;

namespace NorvoFen.JavaScriptEngineRunner
{
    /// <summary>
    /// Runs scripts through a SlimScriptEngine of its own, and turns its script errors into
    /// JsRunnerException.
    /// </summary>
    public sealed class JsRunner : IJsRunner, IDisposable
    {
        private readonly SlimScriptEngine _engine;

        public JsRunner(IJsRunnerLogger logger, JsRunnerConfiguration configuration)
        {
            Logger = logger;
            _engine = new SlimScriptEngine(new SlimScriptEngineLogger(logger), null);
        }

        public static JsRunnerStatistics Statistics { get; } = new JsRunnerStatistics();

        public IJsRunnerLogger Logger { get; }

        public void AddHostObject(string name, object obj)
        {
            _engine.AddHostObject(name, obj);
        }

        /// <summary>
        /// The engine counts lines from zero; the runner's callers number them from one.
        /// </summary>
        public void Execute(string script)
        {
            ++Statistics.TotalScriptRuns;
            try
            {
                _engine.Execute(script);
            }
            catch (SlimScriptEngineException x)
            {
                throw new JsRunnerException(x.Message, x)
                {
                    Description = x.Description,
                    SourceLine = x.SourceLine,
                    LineNumber = x.LineNumber + 1,
                    ColumnNumber = x.ColumnNumber,
                    WasCanceled = x.WasCanceled
                };
            }
        }

        public void ThrowHostException(Exception exception)
        {
            _engine.ThrowHostException(exception);
        }

        public void Dispose()
        {
            _engine.Dispose();
        }

        /// <summary>
        /// Hands the engine's log lines on to the runner's logger.
        /// </summary>
        private sealed class SlimScriptEngineLogger : ISlimScriptEngineLogger
        {
            private readonly IJsRunnerLogger _logger;

            public SlimScriptEngineLogger(IJsRunnerLogger logger)
            {
                _logger = logger;
            }

            public bool IsLoggingActive => _logger.IsLoggingActive;

            public SlimeScriptEngineStatistics Statistics { get; } = new SlimeScriptEngineStatistics();

            public void Log(string text)
            {
                _logger.Log(text);
            }

            public void Log(Exception x, string text = "")
            {
                _logger.Log(x, text);
            }
        }
    }
}
