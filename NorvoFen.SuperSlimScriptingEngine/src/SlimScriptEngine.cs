/*
 * Hosts a COM script engine chosen by configuration and attaches itself as the engine's site.
 * Callers register host objects by name and then run script text. During a run the engine calls
 * back into the IActiveScriptSite methods: GetItemInfo hands out host objects, and OnScriptError
 * turns an engine error into a SlimScriptEngineException kept in the shared ScriptFrame. After
 * ParseScriptText returns, doExecute rethrows that stored error with the source line filled in.
 * ThrowHostException lets a host object's exception become that error's inner exception.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text.RegularExpressions;
using EXCEPINFO = System.Runtime.InteropServices.ComTypes.EXCEPINFO;
using System.Threading;
using NorvoFen.SuperSlimScriptingEngine.Infrastructure;
using NorvoFen.SuperSlimScriptingEngine.Logging;
using NorvoFen.SuperSlimScriptingEngine.Profiling;
using NorvoFen.SuperSlimScriptingEngineProfiler.Helper;

namespace NorvoFen.SuperSlimScriptingEngine
{
    public class SlimScriptEngine : IActiveScriptSite, IDisposable
    {
        /// <summary>
        /// Read once, when the type initializes. The modern engine is used only when the setting
        /// equals true in any letter case, so "True" selects it while a missing, empty or other
        /// value keeps the classic one.
        /// </summary>
        private static readonly bool UseClassicScriptingEngine =
            string.IsNullOrEmpty(ConfigurationManager.AppSettings["scripting.useModernJsEngine"]) ||
            ConfigurationManager.AppSettings["scripting.useModernJsEngine"].ToLowerInvariant() != "true";

        /// <summary>
        /// Host objects by name; a later AddHostObject with the same name replaces the object that
        /// GetItemInfo hands out.
        /// </summary>
        private readonly Dictionary<string, object> _elements = new Dictionary<string, object>();
        private readonly IActiveScript _engine;
        private readonly object _engineObject;
        /// <summary>
        /// Names already passed to AddNamedItem, so each name is announced to the engine only once,
        /// even if its object is later replaced.
        /// </summary>
        private readonly HashSet<string> _added = new HashSet<string>();
        private readonly ScriptFrame _scriptFrame = new ScriptFrame();
        private readonly ActiveScriptParseWrapper _parser;
        private readonly SlimScriptEngineProfiler _profiler;

        /// <summary>
        /// Steps run in a set order: InitNew, then SetScriptSite, then the Initialized state. The
        /// logger isn't null-checked, so a null logger throws at its first use here. Profiling
        /// starts only for a non-null useProfiler with UseProfiler set, and the cast to the
        /// profiler control throws if the engine lacks it.
        /// </summary>
        public SlimScriptEngine(ISlimScriptEngineLogger logger, ProfilerInfos useProfiler)
        {
            Logger = logger;
            _engineObject = UseClassicScriptingEngine ? new JScriptEngine() : new ChakraIe9ScriptEngine();
            _engine = (IActiveScript)_engineObject;
            _parser = new ActiveScriptParseWrapper(_engine);
            _parser.InitNew();
            _engine.SetScriptSite(this);
            if (Logger.IsLoggingActive) Logger.Log("Script engine constructed.");
            _engine.SetScriptState(ScriptState.Initialized);
            if (Logger.IsLoggingActive) Logger.Log("Script engine initialized.");
            if (useProfiler != null && useProfiler.UseProfiler)
            {
                var _profilerControl = (IActiveScriptProfilerControl)_engineObject;
                _profiler = new SlimScriptEngineProfiler(_profilerControl);
                _profiler.StartProfiling();
            }
        }

        public ISlimScriptEngineLogger Logger { get; }

        void IActiveScriptSite.GetLCID(out int lcid)
        {
            // The engine gets the UI culture of whichever thread it calls back on.
            lcid = Thread.CurrentThread.CurrentUICulture.LCID;
        }

        /// <summary>
        /// Called by the engine to resolve a name given to AddNamedItem. Each requested part goes
        /// into slot 0 of its array. Asking for an unregistered object throws, and type info always
        /// comes back as zero because none is provided.
        /// </summary>
        void IActiveScriptSite.GetItemInfo(string name, ScriptInfo returnMask, object[] item, IntPtr[] typeInfo)
        {
            if (name == null) throw new ArgumentNullException(nameof(name));
            if (returnMask.HasFlag(ScriptInfo.IUnknown))
            {
                if (item == null) throw new ArgumentNullException(nameof(item));
                if (!_elements.ContainsKey(name))
                {
                    throw new SlimScriptEngineException($"Host-Objekt „{name}“ wurde nicht gefunden.");
                }
                item[0] = _elements[name];
            }
            if (returnMask.HasFlag(ScriptInfo.ITypeInfo))
            {
                if (typeInfo == null) throw new ArgumentNullException(nameof(typeInfo));
                typeInfo[0] = IntPtr.Zero;
            }
        }

        void IActiveScriptSite.GetDocVersionString(out string version)
        {
            // The COMException's error code becomes the HRESULT the engine sees, here E_NOTIMPL.
            throw new COMException(null, (int)HRESULT.E_NOTIMPL);
        }

        void IActiveScriptSite.OnScriptTerminate(object result, EXCEPINFO exceptionInfo)
        {
        }

        void IActiveScriptSite.OnStateChange(ScriptState scriptState)
        {
        }

        /// <summary>
        /// Only records the error; doExecute throws it once ParseScriptText has returned. A null
        /// scriptError gives an empty EXCEPINFO and position 0.
        /// </summary>
        void IActiveScriptSite.OnScriptError(IActiveScriptError scriptError)
        {
            EXCEPINFO excepInfo;
            uint contextSource, lineNum;
            int charPos;
            var sourceLine = string.Empty;
            if (scriptError == null)
            {
                excepInfo = new EXCEPINFO();
                contextSource = 0;
                lineNum = 0;
                charPos = 0;
            }
            else
            {
                scriptError.GetExceptionInfo(out excepInfo);
                scriptError.GetSourcePosition(out contextSource, out lineNum, out charPos);
            }
            // Prefers the host error from ThrowHostException over an earlier script error as the
            // inner exception.
            var sourceException = _scriptFrame.HostError?.SourceException ?? _scriptFrame.ScriptError?.SourceException;
            // SourceLine stays empty here and is later filled by doExecute from the script text.
            // WasCanceled is false when the description is null.
            var exception = new SlimScriptEngineException(excepInfo.bstrDescription, sourceException)
            {
                ExcepInfo = excepInfo,
                Source = "ActiveScriptSite.ScriptError",
                Description = excepInfo.bstrDescription,
                LineNumber = (int)lineNum,
                ColumnNumber = charPos,
                SourceLine = sourceLine,
                SourceContext = contextSource,
                WasCanceled = excepInfo.bstrDescription?.Contains("3472389472389") == true
            };
            // Clearing the host error keeps it from being attached to a later, unrelated script
            // error.
            _scriptFrame.HostError = null;
            _scriptFrame.ScriptError = ExceptionDispatchInfo.Capture(exception);
            if (Logger.IsLoggingActive)
            {
                Logger.Log("IActiveScriptSite.OnScriptError was called with this exception:");
                Logger.Log("---------");
                Logger.Log(exception);
                Logger.Log("---------");
            }
        }

        void IActiveScriptSite.OnEnterScript()
        {
        }

        void IActiveScriptSite.OnLeaveScript()
        {
        }

        /// <summary>
        /// Only stores the object; it reaches the engine at the next Execute, through
        /// addItemsToEngine.
        /// </summary>
        public void AddHostObject(string name, object obj)
        {
            _elements[name] = obj;
        }

        public void Execute(string script)
        {
            if (Logger.IsLoggingActive)
            {
                Logger.Log("About to execute the following script:");
                Logger.Log("---------");
                Logger.Log(script);
                Logger.Log("---------");
            }
            // An exception here skips the statistics update, so TotalScriptRuns counts only runs
            // that finish while logging is on.
            doExecute(script);
            if (Logger.IsLoggingActive)
            {
                ++Logger.Statistics.TotalScriptRuns;
                Logger.Log("Finished executing the following script:");
                Logger.Log("---------");
                Logger.Log(script);
                Logger.Log("---------");
                Logger.Statistics.Dump(Logger);
                Logger.Log("---------");
            }
        }

        /// <summary>
        /// When a host object calls this during a run, the exception is recorded first.
        /// OnScriptError can then make it the inner exception of the script error the engine
        /// reports.
        /// </summary>
        public void ThrowHostException(Exception exception)
        {
            if (Logger.IsLoggingActive)
            {
                Logger.Log("About to throw the following host exception:");
                Logger.Log("---------");
                Logger.Log(exception);
                Logger.Log("---------");
            }
            _scriptFrame.HostError = ExceptionDispatchInfo.Capture(exception);
            throw exception;
        }

        private void doExecute(string script)
        {
            // Clears the previous run's error so a stale one isn't rethrown, then registers host
            // objects before parsing so their names resolve.
            _scriptFrame.ScriptError = null;
            addItemsToEngine();
            try
            {
                var result = IntPtr.Zero;
                EXCEPINFO exception;
                // Passes no item name, context or delimiter, and IntPtr.Zero as the result
                // pointer.
                _parser.ParseScriptText(script, null, null, null, IntPtr.Zero, 0,
                    ScriptText.None, result, out exception);
                _engine.SetScriptState(ScriptState.Connected);
            }
            catch (COMException x)
            {
                if (Logger.IsLoggingActive)
                {
                    Logger.Log("Caught executing the following COM exception:");
                    Logger.Log("---------");
                    Logger.Log(x);
                    Logger.Log("---------");
                }
                // A COM failure with no recorded script error is rethrown as is. Otherwise the COM
                // exception is kept in the recorded exception's Data, and the recorded error is
                // thrown below.
                if (_scriptFrame.ScriptError == null)
                {
                    throw;
                }
                _scriptFrame.ScriptError.SourceException.Data["COM Exception"] = x;
            }
            catch (Exception x)
            {
                if (Logger.IsLoggingActive)
                {
                    Logger.Log("Caught executing the following exception:");
                    Logger.Log("---------");
                    Logger.Log(x);
                    Logger.Log("---------");
                }
                throw;
            }
            if (_scriptFrame.ScriptError != null)
            {
                var info = _scriptFrame.ScriptError;
                var sourceException = (SlimScriptEngineException)info.SourceException;
                sourceException.FullSourceCode = script;
                sourceException.SourceLine = SlimScriptEngineExceptionHelper.GetSourceLine(script, sourceException.LineNumber);
                info.Throw();
            }
        }

        private void addItemsToEngine()
        {
            // Only names not yet in _added are registered. Each gets IsVisible | GlobalMembers, so
            // its members can be used as globals in script.
            foreach (
                var elementKey in _elements.Keys.Where(key => !_added.Contains(key)))
            {
                _added.Add(elementKey);
                _engine.AddNamedItem(elementKey, ScriptItem.IsVisible | ScriptItem.GlobalMembers);
            }
        }

        /// <summary>
        /// Runs only if Dispose wasn't called, since Dispose suppresses finalization.
        /// </summary>
        ~SlimScriptEngine()
        {
            doDispose();
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            doDispose();
        }

        /// <summary>
        /// Tears down in order: stop profiling while the engine is alive, close the engine, then
        /// release the parser's and the engine's wrapper references. COM errors raised here are
        /// swallowed, so disposal doesn't throw because of them.
        /// </summary>
        private void doDispose()
        {
            try
            {
                if (Logger.IsLoggingActive)
                {
                    Logger.Log("Closing the script engine.");
                    Logger.Log("---------");
                    Logger.Statistics.Dump(Logger);
                    Logger.Log("---------");
                }
                _profiler?.StopProfiling();
                _engine.Close();
                _parser.ReleaseComObject();
                Marshal.ReleaseComObject(_engine);
                Marshal.ReleaseComObject(_engineObject);
            }
            catch (COMException)
            {
            }
            catch (ArgumentException)
            {
                // The Jint stand-in engines are no COM objects, and ReleaseComObject refuses them.
            }
        }
    }
}
