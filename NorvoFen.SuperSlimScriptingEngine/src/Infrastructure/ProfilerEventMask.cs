/*
 * Selects which call events a profiler receives; each base value is a single bit, so they combine
 * freely.
 */
using System;

namespace NorvoFen.SuperSlimScriptingEngine.Infrastructure
{
    [Flags]
    internal enum ProfilerEventMask : uint
    {
        PROFILER_EVENT_MASK_TRACE_SCRIPT_FUNCTION_CALL = (1u << 0),
        PROFILER_EVENT_MASK_TRACE_NATIVE_FUNCTION_CALL = (1u << 1),
        PROFILER_EVENT_MASK_TRACE_DOM_FUNCTION_CALL = (1u << 2),

        /// <summary>
        /// Script and native calls only: 1 | 2 = 3.
        /// </summary>
        PROFILER_EVENT_MASK_TRACE_ALL = (PROFILER_EVENT_MASK_TRACE_SCRIPT_FUNCTION_CALL | PROFILER_EVENT_MASK_TRACE_NATIVE_FUNCTION_CALL),
        /// <summary>
        /// Adds DOM calls: 3 | 4 = 7, the mask SlimScriptEngineProfiler starts with.
        /// </summary>
        PROFILER_EVENT_MASK_TRACE_ALL_WITH_DOM = (PROFILER_EVENT_MASK_TRACE_ALL | PROFILER_EVENT_MASK_TRACE_DOM_FUNCTION_CALL)
    }
}
