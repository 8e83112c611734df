using System;

namespace SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.BackendViewInfos
{
    /// <summary>
    /// Paint state of a layout.
    /// </summary>
    [Flags]
    internal enum ItemState
    {
        None = 0,
        Hover = 1,
        Selected = 2
    }
}
