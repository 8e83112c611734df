/*
 * Maps horizontal pixel positions to indexes of items laid out in one row, and back. Items start 8
 * pixels in, each taking OneLayoutBlockWidth plus a 1-pixel separator, so
 * GetCombinedItemIndexesInRect converts both rectangle edges to indexes, clamps them and returns
 * every index between; GetCombinedItemStartX is the inverse.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendDimensions;

#endregion

namespace SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendBase
{
    /// <summary>
    /// Helps to do the hit-testing
    /// </summary>
    internal static class HitTestHelper
    {
        public static IEnumerable<Int32> GetCombinedItemIndexesInRect(Rectangle rectangle, Int32 itemCount)
        {
            var indexes = new List<int>();
            // With no items, an empty array is returned before any clamping to the range 0..-1.
            if (itemCount <= 0)
                return indexes.ToArray();

            var xStart = getCombinedItemIndexAtX(rectangle.Left);
            var xEnd = getCombinedItemIndexAtX(rectangle.Right);

            // Clamping keeps edges beyond either end in range; if the pitch were 101 with three
            // items, Right = 500 gives (500 - 8) / 101 = 4, clamped to 2.
            int startIndex = limitRange(xStart, 0, itemCount - 1);
            int endIndex = limitRange(xEnd, 0, itemCount - 1);
            for (int i = startIndex; i <= endIndex; i++)
            {
                indexes.Add(i);
            }

            return indexes.ToArray();
        }

        private static int limitRange(int value, int minValue, int maxValue)
        {
            return Math.Min(maxValue, Math.Max(value, minValue));
        }

        private static int getCombinedItemIndexAtX(int x)
        {
            x -= 8;

            var oneCombinedItemWidth = DimensionInfos.OneLayoutBlockWidth + 1; // Plus the right seperater line width which is 1

            // Integer division truncates toward zero, so a point just inside the left margin still
            // maps to 0, not -1.
            var index = x / oneCombinedItemWidth;

            return index;
        }

        public static int GetCombinedItemStartX(int index)
        {
            const int iItemSpacing = 1;

            // With a pitch of 101, index 2 starts at 8 + 2 * 101 = 210.
            return 8 + index * (DimensionInfos.OneLayoutBlockWidth + iItemSpacing);
        }
    }
}
