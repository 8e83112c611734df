/*
 * Starts and stops engine profiling through the engine's profiler control, using one context value
 * fixed per instance. Start passes the registered profiler CLSID with the full DOM-inclusive mask,
 * and stop passes S_OK as the reason.
 */
using System;
using NorvoFen.SuperSlimScriptingEngine.Infrastructure;
using NorvoFen.SuperSlimScriptingEngineProfiler.Helper;

namespace NorvoFen.SuperSlimScriptingEngine.Profiling
{
    internal class SlimScriptEngineProfiler
    {
        private readonly uint _profilerContext;
        private readonly IActiveScriptProfilerControl _profilerControl;

        public SlimScriptEngineProfiler(IActiveScriptProfilerControl profilerControl)
        {
            _profilerControl = profilerControl ?? throw new ArgumentNullException(nameof(profilerControl));
            // Uses the hash of the current time as the context value. The cast runs unchecked, so
            // a negative hash wraps to a large unsigned value rather than throwing.
            _profilerContext = (uint)DateTime.Now.Ticks.GetHashCode();
        }

        public void StartProfiling()
        {
            // Copied to a local because StartProfiling takes the CLSID by ref, and a property
            // can't be passed by ref.
            var clsid = ProfilerComRegistration.Clsid;
            _profilerControl.StartProfiling(ref clsid, ProfilerEventMask.PROFILER_EVENT_MASK_TRACE_ALL_WITH_DOM, _profilerContext);
        }

        public void StopProfiling()
        {
            _profilerControl.StopProfiling(HRESULT.S_OK);
        }
    }
}
