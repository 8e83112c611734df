using System;

namespace SolsaRel.Specialized.TabArticle.TopSelection.BackendViewInfos
{
    /// <summary>
    /// Paint state of a tab or of the add button.
    /// </summary>
    [Flags]
    internal enum ItemState
    {
        None = 0,
        Hover = 1,
        Selected = 2
    }
}
