using System;
using SolsaRel.Specialized.TabArticle.TopSelection.BackendViewInfos;
using SolsaRel.Specialized.TabArticle.TopSelection.Configuration;

namespace SolsaRel.Specialized.TabArticle.TopSelection.BackendInfos
{
    /// <summary>
    /// Wraps one tab with its position, paint state and drag state for the strip.
    /// </summary>
    internal sealed class BackendTabItemWrapper
    {
        public string Unique { get; } = Guid.NewGuid().ToString();
        public BaseTabItemInfo UnderlyingInfo { get; set; }
        public int Index { get; set; }
        public object Tag { get; set; }
        public ItemState State { get; set; }
        public DragState DragState { get; set; }
    }
}
