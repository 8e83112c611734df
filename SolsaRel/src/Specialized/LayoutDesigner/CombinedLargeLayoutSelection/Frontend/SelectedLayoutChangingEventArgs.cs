using System.ComponentModel;
using SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.Configuration;

namespace SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.Frontend
{
    /// <summary>
    /// Raised before another layout is selected; Cancel keeps the current one.
    /// </summary>
    public class SelectedLayoutChangingEventArgs : CancelEventArgs
    {
        public SelectedLayoutChangingEventArgs(int newSelectedIndex, BaseLayoutInfo newSelectedLayout)
        {
            NewSelectedIndex = newSelectedIndex;
            NewSelectedLayout = newSelectedLayout;
        }

        public int NewSelectedIndex { get; private set; }
        public BaseLayoutInfo NewSelectedLayout { get; private set; }
    }
}
