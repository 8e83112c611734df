/*
 * Layout and painting calculator for ribbon items. It forces large-button glyphs into a 32x32 box,
 * widens large buttons by 10 pixels, shifts caption text 2 pixels left and places the dropdown
 * arrow 3 pixels right of the text. It also repaints the arrow tinted by item state. The two
 * DrawCaptionWithArrow overrides store the item being drawn in _currentItem around the base call,
 * and DrawArrow draws nothing unless that field is set.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Drawing.Imaging;

using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars.Ribbon.ViewInfo;
using DevExpress.Skins;
using DevExpress.XtraBars.Ribbon.Filtering;
using DevExpress.XtraBars.Ribbon.Drawing;
using DevExpress.XtraBars.Ribbon.TouchUI;
using DevExpress.XtraBars.Painters;
using DevExpress.XtraBars.Ribbon.Internal;
using DevExpress.XtraPrinting;

namespace SolsaRel.Skinning.CustomRibbon
{
	public class MyRibbonItemViewInfoCalculator : RibbonItemViewInfoCalculator
	{

		private const int NewSize = 32;

		private const int ButtonPadding = 10;

		private const int TextOffsetX = -2;

		private const int ButtonOffsetX = 3;

		/// <summary>
		/// Set only while a DrawCaptionWithArrow override runs and cleared in its finally block, so
		/// it is null between draws even after an exception.
		/// </summary>
		private RibbonItemViewInfo _currentItem;

		public MyRibbonItemViewInfoCalculator(BaseRibbonViewInfo viewInfo)
			: base(viewInfo)
		{ }




		protected override int CalcLargeButtonHeightCore(Graphics graphics, bool singleLine)
		{
			graphics = this.CheckGraphics(graphics);
			Size size1 = new Size(NewSize, NewSize);
			int height = this.GetLargeButtonTextHeight(singleLine);
			// Height comes from the fixed glyph size, not the image: with text height 26 and
			// CaptionVGlyphIndent 3 the client area is 32 wide and 32+26+3=61 high, and the skin
			// element painter then adds its own margins to give the returned height.
			size1.Height += (height + this.CaptionVGlyphIndent);
			return ObjectPainter.CalcBoundsByClientRectangle(graphics,
				SkinElementPainter.Default, this.GetLargeButtonElementInfo(null),
				new Rectangle(Point.Empty, size1)).Height;
		}


		public override void CalcLargeButtonViewInfo(Graphics graphics, RibbonItemViewInfo item)
		{
			base.CalcLargeButtonViewInfo(graphics, item);
			// Re-centres a 32x32 box on the centre of the glyph the base laid out; a 16x16 glyph
			// at (20,8) becomes X=20-(32-16)/2=12, Y=0, size 32x32. For odd size differences,
			// integer division drops the half pixel.
			item.GlyphBounds = new Rectangle(
				item.GlyphBounds.X - (NewSize - item.GlyphBounds.Width)/2,
				item.GlyphBounds.Y - (NewSize - item.GlyphBounds.Height)/2,
				NewSize, NewSize);
		}


		protected override int ArrowIndent
		{
			get { return 5;}
		}


		protected override Size CalcLargeButtonSizeCore(Graphics graphics, RibbonItemViewInfo item, bool drawArrow)
		{
			Size result = base.CalcLargeButtonSizeCore(graphics, item, drawArrow);
			// Padding goes on the outer size after the base has measured it; a base size of 60x66
			// becomes 70x66.
			return new Size(result.Width + ButtonPadding, result.Height);
		}


		protected override Rectangle LayoutButtonText(GraphicsCache cache, Rectangle bounds, RibbonItemViewInfo item, string text, bool withArrow)
		{
			Rectangle result = base.LayoutButtonText(cache, bounds, item, text, withArrow);
			// Only the X origin moves: text at X=10 becomes X=8 with the same size.
			Rectangle newResult = new Rectangle(result.Left + TextOffsetX, result.Top, result.Width, result.Height);
			return newResult;
		}


		protected override Rectangle LayoutArrow(Rectangle bounds, RibbonItemViewInfo item, Rectangle textBounds)
		{
			// The arrow is anchored to the text rectangle's right edge and top, ignoring bounds,
			// and uses the view info's arrow size; text ending at X=50 puts the arrow at X=53.
			Rectangle rect = new Rectangle(textBounds.Right + ButtonOffsetX, textBounds.Top, ViewInfo.ButtonArrowSize.Width, ViewInfo.ButtonArrowSize.Height);
			return rect;
		}


		protected override void DrawArrow(GraphicsCache cache, Rectangle bounds, ObjectState state)
		{
			// With no current item there is no appearance to take the colour from, so nothing is
			// drawn.
			if (_currentItem == null)
				return;
			if (bounds == Rectangle.Empty)
				return;
			var info = GetArrowElementInfo();
			info.Bounds = bounds;
			info.ImageIndex = -1;
			info.State = state;

			Color arrowColor;
			// Exact single states map directly: Normal uses the item's own fore colour, Hot the
			// hover colour, Pressed or Selected the pressed colour, Disabled the disabled colour.
			switch (state)
			{
				case ObjectState.Normal:
					arrowColor = _currentItem.Appearance.ForeColor;
					break;
				case ObjectState.Hot:
					arrowColor = SkinHelper.MainFormRibbonContentHoverTextColor;
					break;
				case ObjectState.Pressed:
				// Flag combinations are distinct values. Any combination not listed here, such as
				// Hot with Selected, reaches the default branch, which picks a colour from its flags.
				case ObjectState.Hot | ObjectState.Pressed:
				case ObjectState.Selected:
					arrowColor = SkinHelper.MainFormRibbonContentPressedTextColor;
					break;
				case ObjectState.Disabled:
					arrowColor = SkinHelper.MainFormRibbonContentDisabledTextColor;
					break;
				default:
					// For combined flags, disabled wins over pressed or selected, which win over
					// hot; Hot|Selected therefore gives the pressed colour.
					if ((state & ObjectState.Disabled) != 0)
						arrowColor = SkinHelper.MainFormRibbonContentDisabledTextColor;
					else if ((state & (ObjectState.Pressed | ObjectState.Selected)) != 0)
						arrowColor = SkinHelper.MainFormRibbonContentPressedTextColor;
					else if ((state & ObjectState.Hot) != 0)
						arrowColor = SkinHelper.MainFormRibbonContentHoverTextColor;
					else
						arrowColor = _currentItem.Appearance.ForeColor;
					break;
			}

			// The arrow image is recoloured through image attributes instead of being drawn in its
			// skin colours.
			var imageAttributes = ImageColorizer.GetColoredAttributes(arrowColor);

			// The source is the first image frame, and the destination has that frame's size at
			// the arrow location, shifted by the skin element offset, so the arrow is drawn at its
			// native size whatever the bounds size.
			Rectangle rect = info.Element.Image.GetImageBounds(0);
			Rectangle bgs = new Rectangle(
				bounds.Location, rect.Size);
			bgs.Offset(info.Element.Offset.Offset);

			var image = info.Element.Image.GetImages().Images[0];

			PaintHelper.DrawImageCore(cache.Graphics, image, bgs.Left, bgs.Top, bgs.Width, bgs.Height, rect, imageAttributes);
		}

		protected override void DrawCaptionWithArrow(GraphicsCache cache, RibbonItemViewInfo item, bool drawText)
		{
			try
			{
				// Set before the base call so that DrawArrow, if reached during it, can read this
				// item's appearance.
				_currentItem = item;
				base.DrawCaptionWithArrow(cache, item, drawText);
			}
			finally
			{
				_currentItem = null;
			}
		}


		protected override void DrawCaptionWithArrow(GraphicsCache cache, RibbonItemViewInfo item, Rectangle bounds, string text, bool withArrow)
		{
			try
			{
				_currentItem = item;
				base.DrawCaptionWithArrow(cache, item, bounds, text, withArrow);
			}
			finally
			{
				_currentItem = null;
			}
		}

	}

}
