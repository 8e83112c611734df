/*
 * Converts between horizontal pixel positions and item indexes for a row of equal-width layout
 * blocks. Each block takes the block width plus the gap, and the row starts after a left padding.
 * Repaint code can ask which indexes a rectangle touches and where a given index starts.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.BackendDimensions;

namespace SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.BackendBase {
    internal static class HitTestHelper {
        /// <summary>
        /// Verwendet für Repaint.
        /// </summary>
        public static IEnumerable<int> GetCombinedItemIndexesInRect(Rectangle rectangle, int itemCount) {
            var idxes = new List<int>();
            if (itemCount <= 0) {
                // With no items there is no valid range, so an empty array is returned.
                return idxes.ToArray();
            }

			// Both edges are mapped separately and clamped into 0..itemCount-1, so a rectangle
			// reaching beyond the row still yields a contiguous inclusive range; with 3 items, raw
			// indexes -1 and 7 become 0 and 2.
			int idxFrom = limitRange(getCombinedItemIndexAtX(rectangle.Left), 0, itemCount - 1);
			int idxTo = limitRange(getCombinedItemIndexAtX(rectangle.Right), 0, itemCount - 1);
            for (int idx = idxFrom; idx <= idxTo; idx++) {
                idxes.Add(idx);
            }
            return idxes.ToArray();
        }

	    /// <summary>
	    /// Limitiert <see cref="value"/> auf <see cref="minValue"/> und <see cref="maxValue"/>.
	    /// </summary>
	    private static int limitRange(int value, int minValue, int maxValue) {
			return Math.Min(maxValue, Math.Max(value, minValue));
	    }

        private static int getCombinedItemIndexAtX(int x) {
            x -= DimensionInfos.InnerControlPaddingLeft;

            int oneLayoutWidth = DimensionInfos.OneLayoutBlockWidth + DimensionInfos.OneLayoutBlockDistanceX;
            // Integer division truncates toward zero, so an x in the gap after a block counts as
            // that block, and an x less than one stride left of the padding also gives 0.
            int result = x/oneLayoutWidth;
            return result;
        }

        /// <summary>
        /// Inverse of the index lookup: index 2 starts at 8 + 2 × (block width + 4).
        /// </summary>
        public static int GetCombinedItemStartX(int index) {
            int result = DimensionInfos.InnerControlPaddingLeft + index*(DimensionInfos.OneLayoutBlockWidth + DimensionInfos.OneLayoutBlockDistanceX);
            return result;
        }
    }
}
