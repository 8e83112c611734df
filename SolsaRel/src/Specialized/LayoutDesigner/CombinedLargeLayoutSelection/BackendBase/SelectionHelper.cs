/*
 * Finds the index of the first wrapper flagged Selected, falling back to 0 when none is selected
 * and -1 for an empty array, and wraps a given wrapper in a HitTestResult.
 */
namespace SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.BackendBase {
    using System;

    using SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.BackendInfos;
    using SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.BackendViewInfos;

	internal static class SelectionHelper {
        public static int GetSelectedLayoutIndex(BackendLayoutWrapper[] infos) {
            foreach (var info in infos) {
				if (info.State.HasFlag(ItemState.Selected))
					return info.Index;
			}

            if (infos.Length > 0)
                return 0;

            return -1;
        }

        /// <summary>
        /// index must lie within infos, or the array access throws.
        /// </summary>
        public static HitTestResult MakeHiInfoForIndex(int index, BackendLayoutWrapper[] infos) {
            var result = new HitTestResult {
                Layout = infos[index],
            };

            return result;
        }
    }
}
