/*
 * Bit flags choosing which info to return: none, IUnknown or ITypeInfo.
 */
using System;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting;

[Flags]
internal enum ScriptInfo : uint
{
	IUnknown = 1,
	ITypeInfo = 2,
	None = 0,
}
