/*
 * Status bar ribbon item calculator that draws drop-down arrows tinted to match the item and the
 * ribbon skin state. Both DrawCaptionWithArrow overloads record the item being drawn in a field
 * for the length of the base call, so DrawArrow can read its appearance. The finally blocks clear
 * the field even if drawing throws. DrawArrow draws nothing when no item is recorded or the bounds
 * are empty; otherwise it picks a colour from the state and paints the skin arrow image through a
 * colour matrix.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using DevExpress.Skins;
using DevExpress.Utils.Drawing;
using DevExpress.XtraBars.Painters;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars.Ribbon.ViewInfo;

namespace SolsaRel.Skinning.CustomRibbon
{
  public class MyRibbonItemStatusBarViewInfoCalculator : RibbonItemStatusBarViewInfoCalculator
  {
    /// <summary>
    /// Set only for the duration of a DrawCaptionWithArrow call, and shared by both overloads and
    /// DrawArrow.
    /// </summary>
    private RibbonItemViewInfo _currentItem;

    public MyRibbonItemStatusBarViewInfoCalculator(BaseRibbonViewInfo viewInfo)
      : base(viewInfo)
    {
    }

    protected override void DrawCaptionWithArrow(GraphicsCache cache, RibbonItemViewInfo item, bool drawText)
    {
      _currentItem = item;
      try
      {
        base.DrawCaptionWithArrow(cache, item, drawText);
      }
      finally
      {
        _currentItem = null;
      }
    }

    protected override void DrawCaptionWithArrow(GraphicsCache cache, RibbonItemViewInfo item, Rectangle bounds, string text, bool withArrow)
    {
      _currentItem = item;
      try
      {
        base.DrawCaptionWithArrow(cache, item, bounds, text, withArrow);
      }
      finally
      {
        _currentItem = null;
      }
    }

    protected override void DrawArrow(GraphicsCache cache, Rectangle bounds, ObjectState state)
    {
      if (_currentItem == null)
      {
        return;
      }

      if (bounds == Rectangle.Empty)
      {
        return;
      }
      SkinElementInfo info = GetArrowElementInfo();

      info.Bounds = bounds;
      info.ImageIndex = -1;
      info.State = state;

      Color colorored;
      // Normal uses the item's fore colour, and other states use ribbon skin colours. Any
      // combination not listed, such as Hot with Selected, uses the colour of its strongest flag.
      switch (state)
      {
        case ObjectState.Normal:
          colorored = _currentItem.Appearance.ForeColor;
          break;

        case ObjectState.Hot:
          colorored = SkinHelper.MainFormRibbonContentHoverTextColor;
          break;

        case ObjectState.Pressed:
        case ObjectState.Pressed | ObjectState.Hot:
        case ObjectState.Selected:
          colorored = SkinHelper.MainFormRibbonContentPressedTextColor;
          break;

        case ObjectState.Disabled:
          colorored = SkinHelper.MainFormRibbonContentDisabledTextColor;
          break;

        default:
          // Example: Pressed | Disabled is not listed, so the Disabled test wins and the disabled
          // colour is used.
          if ((state & ObjectState.Disabled) != 0)
            colorored = SkinHelper.MainFormRibbonContentDisabledTextColor;
          else if ((state & (ObjectState.Pressed | ObjectState.Selected)) != 0)
            colorored = SkinHelper.MainFormRibbonContentPressedTextColor;
          else if ((state & ObjectState.Hot) != 0)
            colorored = SkinHelper.MainFormRibbonContentHoverTextColor;
          else
            colorored = _currentItem.Appearance.ForeColor;
          break;
      }

      var attribs = ImageColorizer.GetColoredAttributes(colorored);

      // Only the element's first image is used, whatever the state; its bounds give both the
      // source rectangle and the drawn size.
      var imageBounds = info.Element.Image.GetImageBounds(0);

      var imagePosition = new Rectangle(bounds.Location, imageBounds.Size);

      // Example: bounds at (40, 5) with an 8 x 4 image draws at (41, 6), 8 x 4 and unscaled,
      // ignoring the size of the bounds.
      imagePosition.Offset(new Point(1, 1));

      var image = info.Element.Image.GetImages().Images[0];

      PaintHelper.DrawImageCore(cache.Graphics,
        image,
        imagePosition.Left, imagePosition.Top, imagePosition.Width, imagePosition.Height,
        imageBounds,
        attribs);
    }
  }
}
