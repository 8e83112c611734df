/*
 * Paints one colour variant swatch. It picks one of four frame images from the Selected and Hover
 * flags and draws it at the given location. It then fills the frame's inner area, inset by the
 * content padding, with the variant's colour. A colour with alpha below 255 first gets a tiled
 * pattern underneath, so partial transparency shows against it.
 */
using System.Drawing;
using System.Windows.Forms;
using SolsaRel.Skinning;
using SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.BackendDimensions;
using SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.BackendInfos;
using SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.BackendViewInfos;


namespace SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.BackendPainters
{
	internal static class SingleVariantPainter
	{
		#region Paint

		public static void Paint(Graphics graphics, BackendVariantWrapper variantInfo, Point location, ItemState state)
		{
			using (var colorBrush = new SolidBrush(makeColor(variantInfo.UnderlyingInfo.Color)))
			{
				// Selected and Hover combine independently, which gives four frame images,
				// including a distinct selected-and-hovered frame.
				var isSelected = state.HasFlag(ItemState.Selected);
				var isHover = state.HasFlag(ItemState.Hover);

				var frame = isSelected
					? isHover
						? ImageInfos.VariantenRahmenSelektiertHover
						: ImageInfos.VariantenRahmenSelektiert
					: isHover
						? ImageInfos.VariantenRahmenHover
						: ImageInfos.VariantenRahmen;
				// The padding insets the fill from the frame. For example, with Left 3 and
				// Horizontal 6, a frame 40 wide gets a fill 34 wide starting 3 pixels in.
				var p = ImageInfos.VariantenInhaltPadding;

				// Rahmen malen
				graphics.DrawImage(frame, new Rectangle(location, frame.Size), new Rectangle(0, 0, ImageInfos.VariantenRahmenWidth, ImageInfos.VariantenRahmenHeight), GraphicsUnit.Pixel);

				// Innere Fläche (ggf. mit Transparenzmuster) malen
				var targetRect = new Rectangle(location.X + p.Left, location.Y + p.Top, ImageInfos.VariantenRahmenWidth - p.Horizontal, ImageInfos.VariantenRahmenHeight - p.Vertical);
				// The color can only be counted transparent if it's alpha isn't 255
				if ( variantInfo.UnderlyingInfo.Color.A < 255) // Wenn transparent, zuerst das Transparenzmuster zeichnen.

				{
					using (var b = new TextureBrush(SkinningResourcesHolder.X56))
					{
						// Shifts the pattern's tiling origin by the padding offset, because a
						// texture brush tiles from the graphics origin, not from the filled
						// rectangle.
						b.TranslateTransform(p.Left, p.Top);
						graphics.FillRectangle(b, targetRect);
					}
				}
				// Drawn after the pattern so that a translucent fill blends over it.
				graphics.FillRectangle(colorBrush, targetRect);
			}
		}

		/// <summary>
		/// Empty and Transparent are replaced by white, so the swatch never renders as nothing.
		/// </summary>
		private static Color makeColor(Color color)
		{
			return color == Color.Transparent || color == Color.Empty ? Color.White : color;
		}

		#endregion
	}
}
