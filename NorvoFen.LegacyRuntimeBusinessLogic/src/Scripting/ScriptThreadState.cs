/*
 * Two-valued thread state: not in script (0) or running (1).
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting;

internal enum ScriptThreadState : uint
{
	NotInScript = 0,
	Running = 1
}
