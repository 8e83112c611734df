#region Using Directives

using SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendInfos;
using SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendViewInfos;

#endregion

namespace SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendBase
{
    /// <summary>
    /// This class represents a drag indicator.
    /// </summary>
    internal sealed class DragIndicatorInformation
    {
        /// <summary>
        /// Gets or sets the drag indicator is visible.
        /// </summary>
        /// <value>The drag indicator is visible.</value>
        public bool DragIndicatorVisible { get; set; }

        /// <summary>
        /// Gets or sets the drag indicator image layout
        /// </summary>
        /// <value>The drag indicator image layout.</value>
        public BackendHeaderItemWrapper ShowIndicatorBesideItem { get; set; }

        /// <summary>
        /// Gets or sets the location where to put the drag indicator.
        /// </summary>
        /// <value>The drag indicator location.</value>
        public DragIndicatorLocation IndicatorLocation { get; set; }
    }
}
