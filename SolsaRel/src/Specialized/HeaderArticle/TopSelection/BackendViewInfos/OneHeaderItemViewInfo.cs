/*
 * Computes where an item's frame is drawn from its Index: x is the left padding plus Index times
 * the block stride, y is the top padding, and the size is the frame image's. A null item gives
 * Rectangle.Empty.
 */
using System;

using System.Drawing;

using SolsaRel.Specialized.HeaderArticle.TopSelection.BackendDimensions;
using SolsaRel.Specialized.HeaderArticle.TopSelection.BackendInfos;

namespace SolsaRel.Specialized.HeaderArticle.TopSelection.BackendViewInfos
{
    internal static class OneHeaderItemViewInfo
    {
        public static Rectangle CalcDrawRectangle(BackendHeaderItemWrapper layout)
        {
            if (layout == null)
            {
                return Rectangle.Empty;
            }

            int combinedTilesDistanceX = DimensionInfos.OneLayoutBlockWidth + DimensionInfos.OneLayoutBlockDistanceX;
            // Index 3 with a 100 px block gives 8 + 3 × 101 = 311.
            int locationX = DimensionInfos.InnerControlPaddingLeft + layout.Index * combinedTilesDistanceX;

            int locationY = DimensionInfos.InnerControlPaddingTop;

            Rectangle result = new Rectangle(locationX, locationY, ImageInfos.LayoutRahmenWidth, ImageInfos.LayoutRahmenHeight);
            return result;
        }
    }
}
