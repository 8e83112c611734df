/*
 * A mutable per-item record that pairs a configuration item with its slot position, its visual
 * state flags and its drag state. Painters and view infos position the item by Index alone.
 */
using System;
using System.Diagnostics;

using SolsaRel.Specialized.HeaderArticle.TopSelection.BackendBase;
using SolsaRel.Specialized.HeaderArticle.TopSelection.Configuration;
using SolsaRel.Specialized.HeaderArticle.TopSelection.BackendViewInfos;

namespace SolsaRel.Specialized.HeaderArticle.TopSelection.BackendInfos
{
    [DebuggerDisplay("Layout index = {Index}")]
    internal sealed class BackendHeaderItemWrapper
    {
        /// <summary>
        /// Each instance gets its own GUID string, which is set only here.
        /// </summary>
        public BackendHeaderItemWrapper()
        {
            this.Unique = Guid.NewGuid().ToString();
        }

        public string Unique { get; private set; }

        public BaseHeaderItemInfo UnderlyingInfo { get; set; }
        public int Index { get; set; }
        public object Tag { get; set; }

        public ItemState State { get; set; }

        public DragState DragState { get; set; }
    }
}
