/*
 * Values are implicit, 0 to 5, so Initialized is 5 even though it is listed last.
 */
namespace NorvoFen.RuntimeBusinessLogic.Code.Scripting
{
    internal enum ScriptState : uint
    {
        Uninitialized,
        Started,
        Connected,
        Disconnected,
        Closed,
        Initialized
    }
}
