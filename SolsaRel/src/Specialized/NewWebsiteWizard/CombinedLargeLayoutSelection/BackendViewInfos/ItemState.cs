using System;

namespace SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.BackendViewInfos
{
    /// <summary>
    /// Paint state of a layout or variant or of the add button.
    /// </summary>
    [Flags]
    internal enum ItemState
    {
        None = 0,
        Hover = 1,
        Selected = 2
    }
}
