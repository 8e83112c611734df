using System;
using System.ComponentModel;
using SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.Configuration;

namespace SolsaRel.Specialized.LayoutDesigner.VariantSelectionBase
{
    /// <summary>
    /// Raised before another variant is selected; Cancel keeps the current one.
    /// </summary>
    public class SelectedVariantChangingEventArgs : CancelEventArgs
    {
        public int NewSelectedIndex { get; set; }
        public int PreviousSelectedIndex { get; set; }
        public BaseVariantInfo NewSelectedBaseVariant { get; set; }
        public BaseVariantInfo PreviousSelectedBaseVariant { get; set; }
    }

    /// <summary>
    /// Raised after another variant was selected.
    /// </summary>
    public class SelectedVariantChangedEventArgs : EventArgs
    {
        public int SelectedIndex { get; set; }
        public BaseVariantInfo SelectedBaseVariant { get; set; }
    }

    /// <summary>
    /// Raised when a variant is right-clicked.
    /// </summary>
    public class VariantRightClickEventArgs : EventArgs
    {
        public int SelectedIndex { get; set; }
        public BaseVariantInfo SelectedBaseVariant { get; set; }
    }

    /// <summary>
    /// Raised for a special click (with a modifier key) on a variant.
    /// </summary>
    public class VariantSpecialClickEventArgs : EventArgs
    {
        public int Index { get; set; }
        public BaseVariantInfo BaseVariant { get; set; }
    }
}
