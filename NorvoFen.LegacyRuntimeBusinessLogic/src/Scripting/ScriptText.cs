/*
 * Bit flags for script text; IsVisible | IsExpression gives 0x22.
 */
using System;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting;

[Flags]
internal enum ScriptText : uint
{
	DelayExecution = 1,
	HostManageSource = 0x80,
	IsExpression = 0x20,
	IsPersistent = 0x40,
	IsVisible = 2,
	None = 0
}
