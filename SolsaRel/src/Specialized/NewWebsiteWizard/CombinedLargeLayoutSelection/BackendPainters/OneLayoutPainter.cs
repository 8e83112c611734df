/*
 * Draws one layout entry: a centred title, a frame image picked by the selection and hover flags,
 * the layout's preview and an optional overlay, and then a row of variants beneath it. Paint draws
 * the layout and then hands each variant to SingleVariantPainter, placing the row below the frame
 * with the same vertical measures doPaint uses. Each item's look comes from its wrapper's State
 * flags.
 */
using System;
using System.Drawing;
using SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.BackendInfos;
using SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.BackendViewInfos;
using SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.BackendDimensions;
using SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.BackendBase;

namespace SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.BackendPainters
{
    static class OneLayoutPainter
    {
        public static void Paint(Graphics graphics, Rectangle clipRectangle, BackendLayoutWrapper info,
            int startX)
        {

            doPaint(graphics, info, new Point(startX, 0), info.State);

            // Zero-based position in the enumeration order of info.Variants, used by HitTestHelper
            // to get each variant's x offset from startX.
            Int32 variantIndex = 0;
            foreach (BackendVariantWrapper variant in info.Variants)
            {
                // Variants sit 12 px below the frame: with a FontHeight of 14 and a 100 px frame,
                // y = 14 + 8 + 100 + 12 = 134.
                SingleVariantPainter.Paint(graphics, variant, new Point(startX + HitTestHelper.GetVariantStartX(variantIndex),
                    DimensionInfos.FontHeight +
                    8 +
                    ImageInfos.LayoutRahmen.Height +
                    12),
                    variant.State);
                variantIndex += 1;
            }
        }

        private static void doPaint(Graphics graphics, BackendLayoutWrapper info, Point location,
            ItemState state)
        {
            Boolean isSelected = state.HasFlag(ItemState.Selected);
            Boolean isHovered = state.HasFlag(ItemState.Hover);

            // With no visible title nothing is drawn, but the title band is still skipped below,
            // so the frame stays at the same height.
            if (!String.IsNullOrWhiteSpace(info.UnderlyingInfo.Text))
            {
                Rectangle rect = new Rectangle(location.X, location.Y, ImageInfos.LayoutRahmenWidth, DimensionInfos.FontHeight + 8);
                // Keeps the title to one centred line, and a title wider than the frame is cut
                // with an ellipsis instead of wrapping.
                StringFormat format = new StringFormat(StringFormatFlags.NoWrap)
                {
                    Alignment = StringAlignment.Center,
                    Trimming = StringTrimming.EllipsisCharacter,
                };
                using (Brush textColorBrush = new SolidBrush(DimensionInfos.TextColor))
                {
                    graphics.DrawString(info.UnderlyingInfo.Text,
                        isSelected ? DimensionInfos.FontBold : DimensionInfos.Font,
                        textColorBrush,
                        rect,
                        format);
                }
            }

            // Point is a value type, so moving down past the title band changes only this local
            // copy.
            location.Y += DimensionInfos.FontHeight + 8;

            {
                // The selected and hover flags combine into one of four frame images.
                Image layoutRahmen = isSelected ? (isHovered ? ImageInfos.LayoutRahmenSelektiertHover
                                                              : ImageInfos.LayoutRahmenSelektiert)
                                                : (isHovered ? ImageInfos.LayoutRahmenHover
                                                              : ImageInfos.LayoutRahmen);

                graphics.DrawImage(layoutRahmen,
                    new Rectangle(location, layoutRahmen.Size),
                    new Rectangle(0, 0, ImageInfos.LayoutRahmenWidth, ImageInfos.LayoutRahmenHeight), GraphicsUnit.Pixel);

                Image itemContents = info.GetImage();
                if (itemContents != null)
                {
                    // The preview is scaled from its full size into the padded content area inside
                    // the frame.
                    graphics.DrawImage(itemContents,
                        new Rectangle(location.X + ImageInfos.LayoutInhaltPadding.Left, location.Y + ImageInfos.LayoutInhaltPadding.Top,
                            ImageInfos.LayoutInhaltSize.Width, ImageInfos.LayoutInhaltSize.Height),
                        new Rectangle(0, 0, itemContents.Width, itemContents.Height), GraphicsUnit.Pixel);
                }
                Image overlayImage = info.UnderlyingInfo.OverlayImage;
                if (overlayImage != null)
                {
                    // This is drawn after the preview into the same area, so the overlay lies on
                    // top of it.
                    graphics.DrawImage(overlayImage,
                        new Rectangle(location.X + ImageInfos.LayoutInhaltPadding.Left, location.Y + ImageInfos.LayoutInhaltPadding.Top,
                            ImageInfos.LayoutInhaltSize.Width, ImageInfos.LayoutInhaltSize.Height),
                        new Rectangle(0, 0, overlayImage.Width, overlayImage.Height), GraphicsUnit.Pixel);
                }
            }

        }
    }
}
