using System.Drawing;

using SolsaRel.Specialized.TabArticle.TopSelection.BackendDimensions;
using SolsaRel.Skinning;

namespace SolsaRel.Specialized.TabArticle.TopSelection.BackendPainters
{
    internal static class DragIndicatorPainter
    {
        /// <summary>
        /// Draws a full-height bar of the drag colour at startX, vertically centred in
        /// availableHeight.
        /// </summary>
        public static void Paint(Graphics graphics, int startX, int availableHeight)
        {
            var color = DimensionInfos.DragIndicatorColor;

            graphics.FillRectangle(SkinHelper.GetUntranslatedBrush(color), new Rectangle(
                new Point(startX, (availableHeight - ImageInfos.LayoutRahmenHeight) / 2),
                new Size(DimensionInfos.DragIndicatorWidth, ImageInfos.LayoutRahmenHeight)));
        }
    }
}
