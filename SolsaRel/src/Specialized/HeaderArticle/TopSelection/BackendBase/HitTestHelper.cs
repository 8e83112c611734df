/*
 * Maps horizontal pixel positions to item indexes, and an index back to its start X. Items form a
 * strip that begins 8 pixels in, and each slot is the block width plus a 1-pixel gap.
 */
using System.Collections.Generic;
using System.Drawing;
using SolsaRel.Specialized.HeaderArticle.TopSelection.BackendInfos;
using SolsaRel.Specialized.HeaderArticle.TopSelection.BackendViewInfos;

namespace SolsaRel.Specialized.HeaderArticle.TopSelection.BackendBase {

    internal static class HitTestHelper {

        public static IEnumerable<int> GetCombinedItemIndexesInRect(Rectangle rectangle, int itemCount) {
            var res = new List<int>();
            // Both edges are turned into indexes and clamped to the valid range, and every index
            // between them is returned. With a 100-pixel slot, a Left of 150 gives (150-8)/100 = 1
            // and a Right of 420 gives 4, so the result is 1 through 4.
            int start = limitRange(getCombinedItemIndexAtX(rectangle.Left), 0, itemCount - 1);
            int end = limitRange(getCombinedItemIndexAtX(rectangle.Right), 0, itemCount - 1);
            for (int i = start; i <= end; i++) {
                res.Add(i);
            }
            return res.ToArray();
        }

        private static int limitRange(int value, int minValue, int maxValue) {
            return System.Math.Min(maxValue, System.Math.Max(value, minValue));
        }

        private static int getCombinedItemIndexAtX(int x) {
            x -= 8;
            int tbw = Specialized.HeaderArticle.TopSelection.BackendDimensions.DimensionInfos.OneLayoutBlockWidth + 1;
            int result = x / tbw;
            return result;
        }

        public static int GetCombinedItemStartX(int index) {
            return 8 + index * (Specialized.HeaderArticle.TopSelection.BackendDimensions.DimensionInfos.OneLayoutBlockWidth + 1);
        }
    }
}
