// Stand-in for the Windows Active Scripting engines (JScript, Chakra), which can't be had here: runs the scripts with Jint.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Acornima;
using Jint;
using Jint.Runtime.Debugger;
using EXCEPINFO = System.Runtime.InteropServices.ComTypes.EXCEPINFO;

namespace NorvoFen.SuperSlimScriptingEngine.Infrastructure
{
    /// <summary>
    /// Keeps the engine protocol of Active Scripting: scripts parsed before the engine is started run
    /// when it moves to Started or Connected, later ones at once; named items are asked of the site
    /// (GetItemInfo) before each run; a failing run is reported through OnScriptError and then fails
    /// with SCRIPT_E_REPORTED.
    /// </summary>
    internal abstract class JintActiveScriptEngine : IActiveScript, IActiveScriptParse32, IActiveScriptParse64,
        IActiveScriptProfilerControl
    {
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        private readonly List<string> _namedItems = new List<string>();
        private readonly Queue<string> _waitingScripts = new Queue<string>();
        private IActiveScriptSite _site;
        private ScriptState _state = ScriptState.Uninitialized;
        private Engine _jint;
        private IActiveScriptProfilerCallback _profiler;
        private readonly Dictionary<string, (int ScriptId, int FunctionId)> _functions =
            new Dictionary<string, (int ScriptId, int FunctionId)>();
        private readonly Stack<(int ScriptId, int FunctionId)> _enteredFunctions = new Stack<(int ScriptId, int FunctionId)>();
        private int _scriptId;

        public void InitNew()
        {
            _state = ScriptState.Initialized;
        }

        public void SetScriptSite(IActiveScriptSite site)
        {
            _site = site;
        }

        public void SetScriptState(ScriptState state)
        {
            _state = state;
            if (state != ScriptState.Started && state != ScriptState.Connected) return;
            while (_waitingScripts.Count > 0)
            {
                run(_waitingScripts.Dequeue());
            }
        }

        public void Close()
        {
            StopProfiling(HRESULT.S_OK);
            _state = ScriptState.Closed;
            _site = null;
            _jint?.Dispose();
            _jint = null;
        }

        /// <summary>
        /// The item is reached through its name; its members are not made globals of their own.
        /// </summary>
        public void AddNamedItem(string name, ScriptItem flags)
        {
            _namedItems.Add(name);
        }

        public void ParseScriptText(string code, string itemName, object context, string delimiter,
            IntPtr sourceContextCookie, uint startingLineNumber, ScriptText flags, IntPtr result,
            out EXCEPINFO exceptionInfo)
        {
            exceptionInfo = new EXCEPINFO();
            if (_state == ScriptState.Started || _state == ScriptState.Connected)
            {
                run(code);
            }
            else
            {
                _waitingScripts.Enqueue(code);
            }
        }

        public void AddScriptlet(string defaultName, string code, string itemName, string subItemName,
            string eventName, string delimiter, IntPtr sourceContextCookie, uint startingLineNumber,
            ScriptText flags, out string name, out EXCEPINFO exceptionInfo)
        {
            throw new COMException(null, (int)HRESULT.E_NOTIMPL);
        }

        /// <summary>
        /// Creates the profiler object of the class id, as COM would, from the classes of this
        /// assembly.
        /// </summary>
        public void StartProfiling(ref Guid clsidProfilerObject, ProfilerEventMask eventMask, uint dwContext)
        {
            var clsid = clsidProfilerObject;
            var type = GetType().Assembly.GetTypes().FirstOrDefault(t =>
                t.GUID == clsid && typeof(IActiveScriptProfilerCallback).IsAssignableFrom(t));
            if (type == null) throw new COMException(null, REGDB_E_CLASSNOTREG);
            _profiler = (IActiveScriptProfilerCallback)Activator.CreateInstance(type, true);
            _profiler.Initialize(dwContext);
        }

        public void SetProfilerEventMask(ProfilerEventMask eventMask)
        {
        }

        public void StopProfiling(HRESULT hrShutdownReason)
        {
            _profiler?.Shutdown(hrShutdownReason);
            _profiler = null;
        }

        private Engine jint
        {
            get
            {
                if (_jint != null) return _jint;
                // Calls are followed only for a profiler, through the debugger's steps.
                _jint = _profiler == null
                    ? new Engine(options => options.CatchClrExceptions())
                    : new Engine(options => options.CatchClrExceptions().DebugMode().InitialStepMode(StepMode.Into));
                if (_profiler != null) _jint.Debugger.Step += onStep;
                return _jint;
            }
        }

        private void run(string code)
        {
            var enteredBefore = _enteredFunctions.Count;
            _site.OnEnterScript();
            try
            {
                foreach (var name in _namedItems)
                {
                    var item = new object[1];
                    _site.GetItemInfo(name, ScriptInfo.IUnknown, item, null);
                    jint.SetValue(name, item[0]);
                }
                if (_profiler != null) _profiler.ScriptCompiled(++_scriptId, ProfilerScriptType.PROFILER_SCRIPT_TYPE_USER, IntPtr.Zero);
                jint.Execute(code);
            }
            catch (Exception x)
            {
                _site.OnScriptError(new ScriptError(x));
                throw new COMException(x.Message, (int)HRESULT.SCRIPT_E_REPORTED);
            }
            finally
            {
                while (_enteredFunctions.Count > enteredBefore) exitFunction();
                _site?.OnLeaveScript();
            }
        }

        /// <summary>
        /// A function is entered when the call stack grows past the functions entered so far, and
        /// left at its return point or when the stack has shrunk below it.
        /// </summary>
        private StepMode onStep(object sender, DebugInformation info)
        {
            var frames = info.CallStack;
            var depth = frames.Count - 1;
            while (_enteredFunctions.Count > depth)
            {
                exitFunction();
            }
            while (_enteredFunctions.Count < depth)
            {
                var frame = frames[depth - 1 - _enteredFunctions.Count];
                var functionKey = $"{frame.FunctionName}@{frame.FunctionLocation?.Start}";
                if (!_functions.TryGetValue(functionKey, out var function))
                {
                    function = _functions[functionKey] = (_scriptId, _functions.Count + 1);
                    _profiler.FunctionCompiled(function.FunctionId, function.ScriptId, frame.FunctionName, null, IntPtr.Zero);
                }
                _profiler.OnFunctionEnter(function.ScriptId, function.FunctionId);
                _enteredFunctions.Push(function);
            }
            if (info.ReturnValue != null && depth > 0)
            {
                exitFunction();
            }
            return StepMode.Into;
        }

        private void exitFunction()
        {
            var function = _enteredFunctions.Pop();
            _profiler?.OnFunctionExit(function.ScriptId, function.FunctionId);
        }

        /// <summary>
        /// The error of a failed run, with its position: lines count from zero.
        /// </summary>
        private sealed class ScriptError : IActiveScriptError
        {
            private readonly Exception _exception;
            private readonly int _line;
            private readonly int _column;

            public ScriptError(Exception exception)
            {
                _exception = exception;
                if (exception is ParseErrorException parseError)
                {
                    _line = parseError.LineNumber - 1;
                    _column = parseError.Column;
                }
                else if (JintException.TryGetJavaScriptLocation(exception, out var location))
                {
                    _line = location.Start.Line - 1;
                    _column = location.Start.Column;
                }
            }

            public void GetExceptionInfo(out EXCEPINFO exceptionInfo)
            {
                exceptionInfo = new EXCEPINFO { bstrDescription = _exception.Message };
            }

            public void GetSourcePosition(out uint sourceContext, out uint lineNumber, out int characterPosition)
            {
                sourceContext = 0;
                lineNumber = (uint)Math.Max(_line, 0);
                characterPosition = _column;
            }
        }
    }
}
