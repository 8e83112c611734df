/*
 * Draws the add button at the given x, centred vertically in the available height, using the hover
 * image when the state has the Hover flag.
 */
using System.Drawing;
using SolsaRel.Specialized.HeaderArticle;
using SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendDimensions;
using SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendViewInfos;

namespace SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendPainters
{
    internal static class PlusPainter
    {
        public static void Paint(Graphics graphics, ItemState state, int startX, int availableHeight)
        {
            bool isHover = state.HasFlag(ItemState.Hover);
            Image image = isHover ? ImageInfos.PlusHover : ImageInfos.PlusNormal;

            // The source rectangle uses the normal plus image's size, so only that part of the
            // hover image is copied.
            graphics.DrawImage(
                image,
                new Rectangle(
                    new Point(
                        startX,
                        (availableHeight - ImageInfos.PlusHeight) / 2),
                    image.Size),
                new Rectangle(0, 0, ImageInfos.PlusWidth, ImageInfos.PlusHeight),
                GraphicsUnit.Pixel);
        }
    }
}
