/*
 * Declares a parameterless delegate type that returns nothing, in the macros namespace.
 */
#region using

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Macros
    {
    public delegate void ProtectOutOfMemoryDelegate();
    }
