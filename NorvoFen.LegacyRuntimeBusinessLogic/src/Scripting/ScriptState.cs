/*
 * Script states with explicit numbers; the numeric order does not follow member order.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting;

internal enum ScriptState : uint
{
	Closed = 4,
	Connected = 2,
	Disconnected = 3,
	Initialized = 5,
	Started = 1,
	Uninitialized = 0
}
