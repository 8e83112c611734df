/*
 * Draws one layout tile onto a Graphics at a given horizontal offset. It draws an optional
 * one-line caption, then a frame image chosen by selection and hover state, then the layout's
 * preview and up to two overlay images inside the frame's padded content box. Paint starts drawing
 * at y 0 and uses the wrapper's own State. doPaint moves down by one caption row even when there
 * is no caption, so the frame sits at the same height on every tile.
 */
namespace SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.BackendPainters {
  using SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.BackendDimensions;
  using SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.BackendInfos;
  using SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.BackendViewInfos;
  using System.Drawing;

  internal static class OneLayoutPainter {
    public static void Paint(Graphics graphics, BackendLayoutWrapper info, int startX) {
      doPaint(graphics, info, new Point(startX, 0), info.State);
    }

    private static void doPaint(Graphics graphics, BackendLayoutWrapper info, Point location, ItemState state) {
      // Selected and Hover are tested separately and may both be set, which gives the four frame
      // variants chosen below.
      bool isSelectedItem = state.HasFlag(ItemState.Selected);
      bool isHoverItem = state.HasFlag(ItemState.Hover);

      if (!string.IsNullOrWhiteSpace(info.UnderlyingInfo.Text)) {
        // The caption box is as wide as the frame and is the font height plus 2 pixels tall. The
        // same amount is skipped below.
        Rectangle rect = new Rectangle(location.X, location.Y, ImageInfos.LayoutRahmenWidth, DimensionInfos.FontHeight+2);
        // NoWrap together with ellipsis trimming keeps a long caption on one line, cut off at the
        // frame width.
        StringFormat format = new StringFormat(StringFormatFlags.NoWrap) {
          Alignment = StringAlignment.Center,
          Trimming = StringTrimming.EllipsisCharacter
        };

        using (var brush = new SolidBrush(DimensionInfos.TextColor)) {
          graphics.DrawString(info.UnderlyingInfo.Text,
                              isSelectedItem ? DimensionInfos.FontBold : DimensionInfos.Font,
                              brush,
                              rect,
                              format);
        }
      }

      // This offset is applied whether or not a caption was drawn, so frames line up across tiles
      // with and without text.
      location.Y += DimensionInfos.FontHeight+2;

      {
        var image = isSelectedItem
                      ? isHoverItem
                          ? ImageInfos.LayoutRahmenSelektiertHover
                          : ImageInfos.LayoutRahmenSelektiert
                      : isHoverItem
                          ? ImageInfos.LayoutRahmenHover
                          : ImageInfos.LayoutRahmen;
        // The destination takes the image's own size, while the source rectangle is the fixed
        // frame width and height taken from the image's origin.
        graphics.DrawImage(image, new Rectangle(location, image.Size), new Rectangle(0, 0, ImageInfos.LayoutRahmenWidth, ImageInfos.LayoutRahmenHeight), GraphicsUnit.Pixel);
      }

      {
        // LayoutImage is preferred and NoVariantsImage is the fallback. If both are null, the
        // content box is left empty.
        var image = info.UnderlyingInfo.LayoutImage ??
                    info.UnderlyingInfo.NoVariantsImage;
        if (image != null) {
          // The whole source image is scaled into LayoutInhaltSize at the padding offset, so any
          // source size fills the same box.
          graphics.DrawImage(image, new Rectangle(location.X + ImageInfos.LayoutInhaltPadding.Left, location.Y + ImageInfos.LayoutInhaltPadding.Top, ImageInfos.LayoutInhaltSize.Width, ImageInfos.LayoutInhaltSize.Height), new Rectangle(0, 0, image.Width, image.Height), GraphicsUnit.Pixel);
        }
      }

      {
        // Overlays go into the same box after the content, so they cover it. OverlayImage2 is
        // drawn last and ends up on top.
        var image = info.UnderlyingInfo.OverlayImage;
        if (image != null) {
          graphics.DrawImage(image, new Rectangle(location.X + ImageInfos.LayoutInhaltPadding.Left, location.Y + ImageInfos.LayoutInhaltPadding.Top, ImageInfos.LayoutInhaltSize.Width, ImageInfos.LayoutInhaltSize.Height), new Rectangle(0, 0, image.Width, image.Height), GraphicsUnit.Pixel);
        }
        image = info.UnderlyingInfo.OverlayImage2;
        if (image != null) {
          graphics.DrawImage(image, new Rectangle(location.X + ImageInfos.LayoutInhaltPadding.Left, location.Y + ImageInfos.LayoutInhaltPadding.Top, ImageInfos.LayoutInhaltSize.Width, ImageInfos.LayoutInhaltSize.Height), new Rectangle(0, 0, image.Width, image.Height), GraphicsUnit.Pixel);
        }
      }
    }
  }
}
