/*
 * Bit flags for script items, combined with OR; IsVisible | GlobalMembers = 0x0A.
 */
using System;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting;

[Flags]
internal enum ScriptItem : uint
{
	CodeOnly = 0x200,
	GlobalMembers = 8,
	IsPersistent = 0x40,
	IsSource = 4,
	IsVisible = 2,
	None = 0,
	NoCode = 0x400
}
