/*
 * Draws the drop marker for dragging: a filled bar DragIndicatorWidth pixels wide and one frame
 * tall, at the given x and centred vertically in the available height.
 */
using System.Drawing;
using SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendDimensions;
using SolsaRel.Skinning;

namespace SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendPainters
{
    internal static class DragIndicatorPainter
    {
        public static void Paint(Graphics graphics, int startX, int availableHeight)
        {
            Color drawBrushColor = DimensionInfos.DragIndicatorColor;

            // Example: height 129 and frame 100 give y = (129 - 100) / 2 = 14, as integer division
            // rounds down.
            graphics.FillRectangle(
                SkinHelper.GetUntranslatedBrush(drawBrushColor),
                new Rectangle(
                    new Point(
                        startX,
                        (availableHeight - ImageInfos.LayoutRahmenHeight) / 2),
                    new Size(
                        DimensionInfos.DragIndicatorWidth,
                        ImageInfos.LayoutRahmenHeight)));
        }
    }
}
