// Part of NorvoFen.SuperSlimScriptingEngineProfiler.Helper, the product's missing profiler helper assembly, written here in 011 (see README).
namespace NorvoFen.SuperSlimScriptingEngineProfiler.Helper
{
    /// <summary>
    /// The class id under which the script engine creates the profiler object (ScriptProfiler).
    /// </summary>
    public static class ProfilerComRegistration
    {
        public const string ClsidText = "f302b745-f762-4b1a-be8b-a4eb6e3f8c2d";

        public static readonly System.Guid Clsid = new System.Guid(ClsidText);
    }
}
