/*
 * Engine states with COM-fixed values; Initialized, the first state the engine sets, is 5.
 */
namespace NorvoFen.SuperSlimScriptingEngine.Infrastructure
{
    internal enum ScriptState : uint
    {
        Uninitialized = 0,
        Started = 1,
        Connected = 2,
        Disconnected = 3,
        Closed = 4,
        Initialized = 5,
    }
}
