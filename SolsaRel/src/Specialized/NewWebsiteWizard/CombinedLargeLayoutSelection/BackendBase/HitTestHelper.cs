using System;
using System.Collections.Generic;
using System.Drawing;
using SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.BackendDimensions;

namespace SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.BackendBase
{
    /// <summary>
    /// Positions of the layout blocks (22 pixels apart) and of the variants below a layout (one
    /// pixel apart).
    /// </summary>
    internal static class HitTestHelper
    {
        public static IEnumerable<int> GetCombinedItemIndexesInRect(Rectangle rectangle, int itemCount)
        {
            var width = DimensionInfos.OneLayoutBlockWidth + 22;
            var start = Math.Max(0, rectangle.Left / width);
            var end = Math.Min(itemCount - 1, rectangle.Right / width);
            for (var i = start; i <= end; i++)
            {
                yield return i;
            }
        }

        public static int GetCombinedItemStartX(int index)
        {
            return index * (DimensionInfos.OneLayoutBlockWidth + 22);
        }

        public static int GetVariantStartX(int variantIndex)
        {
            return variantIndex * (ImageInfos.VariantenRahmenWidth + 1);
        }
    }
}
