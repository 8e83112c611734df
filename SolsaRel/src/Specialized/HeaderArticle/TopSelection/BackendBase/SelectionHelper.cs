/*
 * Finds which item wrapper is selected and builds a hit-test result that points at a given item.
 * GetSelectedLayoutIndex returns the Index of the first wrapper whose State carries Selected.
 */
using System;

using SolsaRel.Specialized.HeaderArticle.TopSelection.BackendInfos;

namespace SolsaRel.Specialized.HeaderArticle.TopSelection.BackendBase
{
    internal static class SelectionHelper
    {
        public static int GetSelectedLayoutIndex(BackendHeaderItemWrapper[] infos)
        {
            foreach (var info in infos)
            {
                if (info.State.HasFlag(BackendViewInfos.ItemState.Selected))
                {
                    return info.Index;
                }
            }

            // When nothing is selected, a non-empty array falls back to 0 and an empty one gives
            // -1.
            if (infos.Length > 0)
            {
                return 0;
            }

            return -1;
        }

        /// <summary>
        /// index is an array position, not a wrapper Index. Out-of-range values throw from the
        /// indexer, and OverPlus stays false.
        /// </summary>
        public static BackendViewInfos.HitTestResult MakeHiInfoForIndex(int index, BackendHeaderItemWrapper[] infos)
        {
            var result = new BackendViewInfos.HitTestResult()
            {
                Layout = infos[index]
            };
            return result;
        }
    }
}
