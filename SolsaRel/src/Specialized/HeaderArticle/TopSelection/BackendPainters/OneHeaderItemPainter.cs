/*
 * Draws one header item. It picks one of four frame images from the Selected and Hover flags and
 * draws it at (startX, 0). It then stretches the item's thumbnail into the padded content area.
 * Paint passes the wrapper's own State into doPaint.
 */
using System.Drawing;

using SolsaRel.Specialized.HeaderArticle.TopSelection.BackendDimensions;
using SolsaRel.Specialized.HeaderArticle.TopSelection.BackendInfos;
using SolsaRel.Specialized.HeaderArticle.TopSelection.BackendViewInfos;

namespace SolsaRel.Specialized.HeaderArticle.TopSelection.BackendPainters
{
    internal static class OneHeaderItemPainter
    {
        public static void Paint(Graphics graphics, BackendHeaderItemWrapper info, int startX)
        {
            doPaint(graphics, info, new Point(startX, 0), info.State);
        }

        /// <summary>
        /// Both flags are checked separately, so Selected plus Hover gives the selected-hover frame
        /// and neither gives the plain frame.
        /// </summary>
        private static void doPaint(Graphics graphics, BackendHeaderItemWrapper info, Point location, ItemState state)
        {
            bool selected = state.HasFlag(ItemState.Selected);
            bool hover = state.HasFlag(ItemState.Hover);

            Image imageToDrawRahmen;
            if (selected)
            {
                if (hover)
                {
                    imageToDrawRahmen = ImageInfos.LayoutRahmenSelektiertHover;
                }
                else
                {
                    imageToDrawRahmen = ImageInfos.LayoutRahmenSelektiert;
                }
            }
            else
            {
                if (hover)
                {
                    imageToDrawRahmen = ImageInfos.LayoutRahmenHover;
                }
                else
                {
                    imageToDrawRahmen = ImageInfos.LayoutRahmen;
                }
            }

            // The target size is the chosen image's own size, but the source rectangle always uses
            // the unselected frame's dimensions.
            graphics.DrawImage(imageToDrawRahmen, new Rectangle(location, imageToDrawRahmen.Size),
                new Rectangle(0, 0, ImageInfos.LayoutRahmenWidth, ImageInfos.LayoutRahmenHeight), GraphicsUnit.Pixel);

            // UnderlyingInfo must be non-null here. A null thumbnail leaves only the frame drawn.
            Image thumbnailImage = info.UnderlyingInfo.ThumbnailImage;

            if (thumbnailImage != null)
            {
                // The whole thumbnail is scaled to LayoutInhaltSize without keeping its aspect
                // ratio: a 200×100 image is squeezed into 84×64 at (startX + 8, 8).
                graphics.DrawImage(thumbnailImage, new Rectangle(location.X + ImageInfos.LayoutInhaltPadding.Left, location.Y + ImageInfos.LayoutInhaltPadding.Top, ImageInfos.LayoutInhaltSize.Width, ImageInfos.LayoutInhaltSize.Height),
                    new Rectangle(0, 0, thumbnailImage.Width, thumbnailImage.Height), GraphicsUnit.Pixel);
            }
        }
    }
}
