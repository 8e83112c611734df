// Stand-in for the Windows JScript engine (Active Scripting), which can't be had here: Jint runs the scripts.
namespace NorvoFen.SuperSlimScriptingEngine.Infrastructure
{
    internal sealed class JScriptEngine : JintActiveScriptEngine
    {
    }
}
