/*
 * Bits asking GetItemInfo for an item's object, its type info, or both (3).
 */
using System;

namespace NorvoFen.SuperSlimScriptingEngine.Infrastructure
{
    [Flags]
    internal enum ScriptInfo : uint
    {
        None = 0U,
        IUnknown = 1U,
        ITypeInfo = 2U,
    }
}
