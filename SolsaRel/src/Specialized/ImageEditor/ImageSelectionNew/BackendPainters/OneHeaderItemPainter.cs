/*
 * Paints one strip item at the given x along the top edge. It first draws the frame image chosen
 * from the Selected and Hover flags of the item's State. It then draws the thumbnail into the
 * padded content area inside that frame. The frame is drawn first so the thumbnail lands on top of
 * it.
 */
using System.Drawing;
using SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendInfos;
using SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendDimensions;
using SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendViewInfos;

namespace SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendPainters
{
    internal static class OneHeaderItemPainter
    {
        public static void Paint(Graphics graphics, BackendHeaderItemWrapper info, int startX)
        {
            // y is always 0; only x varies per item.
            doPaint(graphics, info, new Point(startX, 0), info.State);
        }

        private static void doPaint(Graphics graphics, BackendHeaderItemWrapper info, Point location, ItemState state)
        {
            bool isSelected = state.HasFlag(ItemState.Selected);
            bool isHover = state.HasFlag(ItemState.Hover);

            // The two flags give four combinations, one for each frame image; any other flags in
            // the state make no difference.
            Image image =
                isSelected
                ? (isHover ? ImageInfos.LayoutRahmenSelektiertHover : ImageInfos.LayoutRahmenSelektiert)
                : (isHover ? ImageInfos.LayoutRahmenHover : ImageInfos.LayoutRahmen);

            // 1. layout bg

            graphics.DrawImage(
                image,
                new Rectangle(location, image.Size),
                new Rectangle(0, 0, ImageInfos.LayoutRahmenWidth, ImageInfos.LayoutRahmenHeight),
                GraphicsUnit.Pixel);

            // 2. layout fg
            Image itemImage = info.UnderlyingInfo.ThumbnailImage;
            // An item without a thumbnail shows only its frame.
            if (itemImage != null)
            {
                // The whole thumbnail is stretched to LayoutInhaltSize whatever its own
                // proportions, offset by the left and top padding.
                graphics.DrawImage(
                    itemImage,
                    new Rectangle(
                        location.X + ImageInfos.LayoutInhaltPadding.Left,
                        location.Y + ImageInfos.LayoutInhaltPadding.Top,
                        ImageInfos.LayoutInhaltSize.Width,
                        ImageInfos.LayoutInhaltSize.Height),
                    new Rectangle(0, 0, itemImage.Width, itemImage.Height),
                    GraphicsUnit.Pixel);
            }
        }
    }
}
