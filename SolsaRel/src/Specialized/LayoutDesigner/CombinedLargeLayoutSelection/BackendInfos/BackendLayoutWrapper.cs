using System.Diagnostics;

using SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.BackendViewInfos;
using SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.Configuration;

namespace SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.BackendInfos {
    /// <summary>
    /// Index must match the wrapper's array position. SelectionHelper returns this Index and then
    /// uses it to index the array, and equality compares Index alone.
    /// </summary>
    [DebuggerDisplay("Layout index = {Index}")]
    internal sealed class BackendLayoutWrapper {
        /// <summary>
        /// Enhaltene Layoutinformationen.
        /// </summary>
        public BaseLayoutInfo UnderlyingInfo { get; set; }

        /// <summary>
        /// Index bzw. Position in hiesiger Collection.
        /// Für einen performanten Zugriff.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Tag für programminternes Material.
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// Zustand des Objetkts (Auswahlstatus, evt. Paintzustände, ...).
        /// </summary>
        public ItemState State { get; set; }
    }
}
