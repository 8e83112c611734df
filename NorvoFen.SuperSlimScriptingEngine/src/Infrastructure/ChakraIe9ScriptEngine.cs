// Stand-in for the Windows Chakra (IE9) engine (Active Scripting), which can't be had here: Jint runs the scripts.
namespace NorvoFen.SuperSlimScriptingEngine.Infrastructure
{
    internal sealed class ChakraIe9ScriptEngine : JintActiveScriptEngine
    {
    }
}
