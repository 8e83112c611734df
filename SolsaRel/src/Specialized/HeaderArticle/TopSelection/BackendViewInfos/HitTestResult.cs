/*
 * Describes what a point hits: the item wrapper under it, if any, and whether it lies over the
 * plus.
 */
using SolsaRel.Specialized.HeaderArticle.TopSelection.BackendInfos;

namespace SolsaRel.Specialized.HeaderArticle.TopSelection.BackendViewInfos
{
    internal class HitTestResult
    {
        /// <summary>
        /// A shared instance with no Layout and OverPlus false. Its setters are public.
        /// </summary>
        public static readonly HitTestResult Empty = new HitTestResult();

        public BackendHeaderItemWrapper Layout { get; set; }

        public bool OverPlus { get; set; }
    }
}
