/*
 * Carries the outcome of a strip hit test: the item under the point, if any, and whether the point
 * lies over the plus button.
 */
using SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendInfos;

namespace SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendViewInfos
{
    internal class HitTestResult
    {
        public BackendHeaderItemWrapper Layout { get; set; } // null or instance

        public bool OverPlus { get; set; }

        public static readonly HitTestResult Empty = new HitTestResult();
    }

    internal static class HitTestResultExtensions
    {
        public static bool IsOnLayout(this HitTestResult one)
        {
            // Null results count as not on an item.
            return one != null && one.Layout != null;
        }

        /// <summary>
        /// Same test as IsOnLayout; a hit on the plus alone does not count.
        /// </summary>
        public static bool IsOnAny(this HitTestResult one)
        {
            return one != null && one.Layout != null;
        }
    }
}
