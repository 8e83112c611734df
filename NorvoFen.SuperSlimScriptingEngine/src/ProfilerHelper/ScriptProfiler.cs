// Part of NorvoFen.SuperSlimScriptingEngineProfiler.Helper, the product's missing profiler helper assembly, written here in 011 (see README).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using NorvoFen.SuperSlimScriptingEngine.Infrastructure;

namespace NorvoFen.SuperSlimScriptingEngineProfiler.Helper
{
    /// <summary>
    /// The profiler object that the engine creates for ProfilerComRegistration.Clsid; it times each
    /// script function call between enter and exit and records it in ProfiledFunction.
    /// </summary>
    [ComVisible(true)]
    [Guid(ProfilerComRegistration.ClsidText)]
    internal sealed class ScriptProfiler : IActiveScriptProfilerCallback2
    {
        private readonly Dictionary<long, string> _functionNames = new Dictionary<long, string>();
        private readonly Stack<Stopwatch> _running = new Stack<Stopwatch>();

        public void Initialize(uint dwContext)
        {
        }

        public void Shutdown(HRESULT hrReason)
        {
            _running.Clear();
        }

        public void ScriptCompiled(int scriptId, ProfilerScriptType type, IntPtr pIDebugDocumentContext)
        {
        }

        public void FunctionCompiled(int functionId, int scriptId, string pwszFunctionName,
            string pwszFunctionNameHint, IntPtr pIDebugDocumentContext)
        {
            _functionNames[key(scriptId, functionId)] = pwszFunctionName ?? pwszFunctionNameHint;
        }

        public void OnFunctionEnter(int scriptId, int functionId)
        {
            _running.Push(Stopwatch.StartNew());
        }

        public void OnFunctionExit(int scriptId, int functionId)
        {
            ProfiledFunction.Record(_functionNames[key(scriptId, functionId)], _running.Pop().Elapsed);
        }

        public void OnFunctionEnterByName(string pwszFunctionName, ProfilerScriptType scriptType)
        {
            _running.Push(Stopwatch.StartNew());
        }

        public void OnFunctionExitByName(string pwszFunctionName, ProfilerScriptType scriptType)
        {
            ProfiledFunction.Record(pwszFunctionName, _running.Pop().Elapsed);
        }

        private static long key(int scriptId, int functionId) => ((long)scriptId << 32) | (uint)functionId;
    }
}
