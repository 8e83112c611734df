/*
 * Picks the selected header item's index and wraps an item at a given index as a hit-test result.
 */
using SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendInfos;
using SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendViewInfos;

namespace SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendBase
{
    internal static class SelectionHelper
    {
        public static int GetSelectedLayoutIndex(
            BackendHeaderItemWrapper[] infos)
        {
            foreach (var p in infos)
            {
                // The first item with the Selected flag set wins, even if other flags are also
                // set.
                if (p.State.HasFlag(ItemState.Selected))
                    return p.Index;
            }
            // With nothing selected this falls back to 0, or -1 for an empty array; three
            // unselected items give 0.
            return (infos.Length > 0) ? 0 : -1;
        }

        public static HitTestResult MakeHiInfoForIndex(int index, BackendHeaderItemWrapper[] infos)
        {
            // Index must be a valid position in infos.
            var ret = new HitTestResult
            {
                Layout = infos[index]
            };

            return ret;
        }
    }
}
