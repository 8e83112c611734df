/*
 * Computes the rectangle a strip item occupies from its Index, using the left padding and the
 * block stride; a null item gives Rectangle.Empty.
 */
using System;
using SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendInfos;
using System.Drawing;
using SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendDimensions;

namespace SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendViewInfos
{
    internal static class OneHeaderItemViewInfo
    {
        public static Rectangle CalcDrawRectangle(BackendHeaderItemWrapper layout)
        {
            if (layout == null)
            {
                return Rectangle.Empty;
            }

            // Example: padding 8, width 100 and index 3 give x = 8 + 3 * 101 = 311.
            int startX = ImageInfos.LayoutInhaltPadding.Left +
                         layout.Index * (DimensionInfos.OneLayoutBlockWidth + DimensionInfos.OneLayoutBlockDistanceX);
            int startY = 0;

            return new Rectangle(startX, startY, DimensionInfos.OneLayoutBlockWidth, DimensionInfos.OneLayoutBlockHeight);
        }
    }
}
