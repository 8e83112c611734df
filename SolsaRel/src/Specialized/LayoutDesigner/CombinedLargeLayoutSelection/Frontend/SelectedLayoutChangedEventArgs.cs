using System;
using SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.Configuration;

namespace SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.Frontend
{
    /// <summary>
    /// Raised after another layout was selected.
    /// </summary>
    public class SelectedLayoutChangedEventArgs : EventArgs
    {
        public SelectedLayoutChangedEventArgs(int selectedIndex, BaseLayoutInfo selectedLayout)
        {
            SelectedIndex = selectedIndex;
            SelectedLayout = selectedLayout;
        }

        public int SelectedIndex { get; private set; }
        public BaseLayoutInfo SelectedLayout { get; private set; }
    }
}
