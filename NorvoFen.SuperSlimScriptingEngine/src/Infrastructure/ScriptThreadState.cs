/*
 * Whether an engine thread is idle or running script code.
 */
namespace NorvoFen.SuperSlimScriptingEngine.Infrastructure
{
    internal enum ScriptThreadState : uint
    {
        NotInScript = 0,
        Running = 1,
    }
}
