/*
 * Draws the plus button at startX, using the hover image when the Hover flag is set, centred
 * vertically in availableHeight.
 */
using System.Drawing;

using SolsaRel.Specialized.HeaderArticle.TopSelection.BackendDimensions;
using SolsaRel.Specialized.HeaderArticle.TopSelection.BackendViewInfos;

namespace SolsaRel.Specialized.HeaderArticle.TopSelection.BackendPainters
{
    internal static class PlusPainter
    {
        public static void Paint(Graphics graphics, ItemState state, int startX, int availableHeight)
        {
            bool hover = state.HasFlag(ItemState.Hover);

            Image imageToDraw = hover ? ImageInfos.PlusHover : ImageInfos.PlusNormal;

            // With availableHeight 100 and a 20 px plus, y is 40. The same centring formula
            // defines the plus rectangle in OneCombinedItemViewInfo.HitTest.
            graphics.DrawImage(imageToDraw, new Rectangle(
                new Point(startX, (availableHeight - ImageInfos.PlusHeight) / 2), 
                imageToDraw.Size), 
                new Rectangle(0, 0, ImageInfos.PlusWidth, ImageInfos.PlusHeight), GraphicsUnit.Pixel);

        }
    }
}
