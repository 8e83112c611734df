/*
 * Bit flags; all three together give 7, and a value of 0 sets none of them.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Dependencies
{
    [Flags]
    public enum DependencyDirtyHint
    {
        ForcePageRefDirty = 1,
        ForcePageNavDirty = 2,
        ForcePageSelfDirty = 4,
    }
}
