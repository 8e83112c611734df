// Part of NorvoFen.SuperSlimScriptingEngineProfiler.Helper, the product's missing profiler helper assembly, written here in 011 (see README).
namespace NorvoFen.SuperSlimScriptingEngineProfiler.Helper
{
    /// <summary>
    /// What the host asks of the profiler when it creates a SlimScriptEngine.
    /// </summary>
    public class ProfilerInfos
    {
        public bool UseProfiler { get; set; }
    }
}
