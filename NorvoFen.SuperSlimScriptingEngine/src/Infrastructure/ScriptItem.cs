/*
 * Flags for registering named items; addItemsToEngine passes IsVisible | GlobalMembers, which is
 * 0x0A.
 */
using System;

namespace NorvoFen.SuperSlimScriptingEngine.Infrastructure
{
    [Flags]
    internal enum ScriptItem : uint
    {
        None = 0x00000000,
        IsVisible = 0x00000002,
        IsSource = 0x00000004,
        GlobalMembers = 0x00000008,
        IsPersistent = 0x00000040,
        CodeOnly = 0x00000200,
        NoCode = 0x00000400
    }
}
