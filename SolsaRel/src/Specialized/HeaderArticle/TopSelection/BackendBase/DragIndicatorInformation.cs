using SolsaRel.Specialized.HeaderArticle.TopSelection.BackendInfos;
using SolsaRel.Specialized.HeaderArticle.TopSelection.BackendViewInfos;

namespace SolsaRel.Specialized.HeaderArticle.TopSelection.BackendBase
{
    /// <summary>
    /// Whether and beside which item the drop indicator is painted.
    /// </summary>
    internal sealed class DragIndicatorInformation
    {
        public bool DragIndicatorVisible { get; set; }
        public BackendHeaderItemWrapper ShowIndicatorBesideItem { get; set; }
        public DragIndicatorLocation IndicatorLocation { get; set; }
    }
}
