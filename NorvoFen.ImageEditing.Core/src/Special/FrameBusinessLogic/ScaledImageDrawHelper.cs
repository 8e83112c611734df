/*
 * Draws an image stretched into a destination rectangle as a nine-part grid. The four margins cut
 * the source into corner, edge and centre pieces, and each piece is drawn into the matching piece
 * of the destination. The same grid calculation runs once on the source bounds and once on the
 * destination. Each pair of pieces then goes to the per-piece drawer, which skips empty ones.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace NorvoFen.ImageEditing.Core.Special.FrameBusinessLogic
{
	/// <summary>
	/// This class draws an image divided by four margins:
	///   ///    ------------------------------------------------------------
	///   ///    |                  |                      |                |
	///   ///    |         1        |                 2    |         3      |
	///   ///    |                  |                      |                |
	///   ///    |------------------|----------------------|----------------|
	///   ///    |                  |                      |                |
	///   ///    |          4       |                 5    |         6      |
	///   ///    |                  |                      |                |
	///   ///    |------------------|----------------------|----------------|
	///   ///    |                  |                      |                |
	///   ///    |          7       |                 8    |         9      |
	///   ///    |                  |                      |                |
	///   ///    ------------------------------------------------------------
	/// </summary>
	public static class ScaledImageDrawHelper
	{
		/// <summary>
		/// Draws an image as nine parts where left, top, right and bottom margins can be independend sized.
		/// </summary>
		public static void DrawImage(Graphics g, Image image, Padding sourceImageCutMargins, Rectangle destinationRectangle, ImageAttributes attributes = null)
		{
			if (image == null)
			{
				return;
			}
			// Both frames are one pixel wider and taller than the image or destination, and both
			// are cut with the same margins in pixels, so corners keep their size while edge bands
			// stretch in one direction and the centre in both.
			calculateRectangles(out var sr1, out var sr2, out var sr3, out var sr4, out var sr5, out var sr6, out var sr7, out var sr8, out var sr9, sourceImageCutMargins, new Rectangle(0, 0, image.Width + 1, image.Height + 1));
			calculateRectangles(out var dr1, out var dr2, out var dr3, out var dr4, out var dr5, out var dr6, out var dr7, out var dr8, out var dr9, sourceImageCutMargins, new Rectangle(destinationRectangle.Left, destinationRectangle.Top, destinationRectangle.Width + 1, destinationRectangle.Height + 1));

			checkDrawImage(image, g, sr1, dr1, attributes);
			checkDrawImage(image, g, sr2, dr2, attributes);
			checkDrawImage(image, g, sr3, dr3, attributes);
			checkDrawImage(image, g, sr4, dr4, attributes);
			checkDrawImage(image, g, sr5, dr5, attributes);
			checkDrawImage(image, g, sr6, dr6, attributes);
			checkDrawImage(image, g, sr7, dr7, attributes);
			checkDrawImage(image, g, sr8, dr8, attributes);
			checkDrawImage(image, g, sr9, dr9, attributes);
		}

		/// <summary>
		/// Calculates the rectangles for the nine image parts.
		/// </summary>
		private static void calculateRectangles(out Rectangle sr1, out Rectangle sr2, out Rectangle sr3, out Rectangle sr4, out Rectangle sr5, out Rectangle sr6, out Rectangle sr7, out Rectangle sr8, out Rectangle sr9, Padding sourceImageCutMargins, Rectangle rectangle)
		{
			// With margins L, T, R, B on a frame W wide and H high, columns are L, W-L-R and R
			// wide and rows T, H-T-B and B high; a 100x80 image with margins 10, 5, 20, 15 gives a
			// 101x81 frame, columns 10, 71, 20 and rows 5, 61, 15.
			var sourceImageScaled = translateMargins(sourceImageCutMargins, rectangle);
			var left = rectangle.Left;
			var top = rectangle.Top;
			sr1 = new Rectangle(left, top, sourceImageScaled.Left, sourceImageScaled.Top);
			sr2 = new Rectangle(left + sourceImageScaled.Left, top, sourceImageScaled.Width, sourceImageScaled.Top);
			sr3 = new Rectangle(left + sourceImageScaled.Right, top, rectangle.Width - sourceImageScaled.Right, sourceImageScaled.Top);
			sr4 = new Rectangle(left, top + sourceImageScaled.Top, sourceImageScaled.Left, sourceImageScaled.Height);
			// The centre keeps the translated size but is shifted by the frame's origin, which is
			// non-zero for an offset destination.
			sr5 = sourceImageScaled;
			sr5.X = left + sourceImageScaled.Left;
			sr5.Y = top + sourceImageScaled.Top;
			sr6 = new Rectangle(left + sourceImageScaled.Right, top + sourceImageScaled.Top, rectangle.Width - sourceImageScaled.Right, sourceImageScaled.Height);
			sr7 = new Rectangle(left, top + sourceImageScaled.Bottom, sourceImageScaled.Left, rectangle.Height - sourceImageScaled.Bottom);
			sr8 = new Rectangle(left + sourceImageScaled.Left, top + sourceImageScaled.Bottom, sourceImageScaled.Width, rectangle.Height - sourceImageScaled.Bottom);
			sr9 = new Rectangle(left + sourceImageScaled.Right, top + sourceImageScaled.Bottom, rectangle.Width - sourceImageScaled.Right, rectangle.Height - sourceImageScaled.Bottom);
		}

		/// <summary>
		/// Draws one image part if the rectangle is big enough.
		/// </summary>
		private static void checkDrawImage(Image i, Graphics g, Rectangle sr, Rectangle dr, ImageAttributes attributes)
		{
			// Zero margins give empty pieces, and a frame narrower or shorter than its two margins
			// gives a negative centre; both are skipped rather than drawn.
			if (sr.Width <= 0 || sr.Height <= 0 || dr.Width <= 0 || dr.Height <= 0)
			{
				return;
			}
			// GDI+ offers the rectangle-to-rectangle overload only without attributes, so the
			// attributes path passes the source as four numbers.
			if (attributes == null)
			{
				g.DrawImage(i, dr, sr, GraphicsUnit.Pixel);
			}
			else
			{
				g.DrawImage(i, dr, sr.X, sr.Y, sr.Width, sr.Height, GraphicsUnit.Pixel, attributes);
			}
		}

		/// <summary>
		/// Calculates a given margin rectangle and returns an absolute rectangle.
		/// </summary>
		private static Rectangle translateMargins(Padding margins, Rectangle rectangle)
		{
			// The rectangle is relative to the frame, not offset by its position; its Right and
			// Bottom equal W-R and H-B.
			return new Rectangle(margins.Left, margins.Top, rectangle.Width - margins.Right - margins.Left, rectangle.Height - margins.Bottom - margins.Top);
		}
	}
}
