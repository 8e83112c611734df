using System;

namespace SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendViewInfos
{
    /// <summary>
    /// Paint state of a header item or of the add button.
    /// </summary>
    [Flags]
    internal enum ItemState
    {
        None = 0,
        Hover = 1,
        Selected = 2
    }
}
