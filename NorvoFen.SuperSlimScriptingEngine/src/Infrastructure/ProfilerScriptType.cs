/*
 * Tells profiler callbacks what kind of script a function belongs to; the values cross COM as
 * given.
 */
namespace NorvoFen.SuperSlimScriptingEngine.Infrastructure
{
    internal enum ProfilerScriptType : uint
    {
        PROFILER_SCRIPT_TYPE_USER = 0u,
        PROFILER_SCRIPT_TYPE_DYNAMIC = 1u,
        PROFILER_SCRIPT_TYPE_NATIVE = 2u,
        PROFILER_SCRIPT_TYPE_DOM = 3u
    }
}
