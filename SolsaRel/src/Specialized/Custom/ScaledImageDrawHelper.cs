/*
 * Nine-slice image drawing. The source image and the destination rectangle are each cut into a 3x3
 * grid by the same margins, and each source cell is drawn into the matching destination cell.
 * Corners keep their pixel size, edges stretch in one direction and the centre stretches in both.
 * Both grids come from calculateRectangles via translateMargins, and checkDrawImage skips any cell
 * with no area.
 */
using System.Linq;
using System.Drawing.Imaging;
using System.Drawing;


namespace SolsaRel.Specialized.Custom
{
	public static class ScaledImageDrawHelper
	{

		/// <summary>
		/// Draw an image that is scaled at its cut margins only (corners),
		/// while preserving the size of the corners from the original image
		/// and stretching the sides of the image.
		/// </summary>
		/// <param name="g">the System.Drawing.Graphics context</param>
		/// <param name="image">the source image</param>
		/// <param name="sourceImageCutMargins">cut margins from the source image</param>
		/// <param name="destinationRectangle">the destination rectangle</param>
		/// <param name="attributes">optional attributes (transparency, color, etc.)</param>
		public static void DrawImage(
			Graphics g, Image image, System.Windows.Forms.Padding sourceImageCutMargins,
			Rectangle destinationRectangle, System.Drawing.Imaging.ImageAttributes attributes = null)
		{
			Image i = image;
			if (i == null)
				return;
			Rectangle sr1, sr2, sr3, sr4, sr5, sr6, sr7, sr8, sr9;
			// Both sizes are enlarged by one before slicing: a 20x20 image with margins of 4 gives
			// a 21-wide grid with a left column at X 0 to 3, a centre at X 4 to 16 and a right
			// column at X 17 to 20.
			calculateRectangles(out sr1, out sr2, out sr3, out sr4, out sr5, out sr6, out sr7, out sr8, out sr9,
				sourceImageCutMargins, new Rectangle(0, 0, i.Width + 1, i.Height + 1));
			Rectangle dr1, dr2, dr3, dr4, dr5, dr6, dr7, dr8, dr9;
			// The destination uses the same margins in its own coordinates, so corners are copied
			// at 1:1 scale.
			calculateRectangles(out dr1, out dr2, out dr3, out dr4, out dr5, out dr6, out dr7, out dr8, out dr9,
				sourceImageCutMargins, new Rectangle(
					destinationRectangle.Left, destinationRectangle.Top, destinationRectangle.Width + 1, destinationRectangle.Height + 1));
			checkDrawImage(i, g, sr1, dr1, attributes);
			checkDrawImage(i, g, sr2, dr2, attributes);
			checkDrawImage(i, g, sr3, dr3, attributes);
			checkDrawImage(i, g, sr4, dr4, attributes);
			checkDrawImage(i, g, sr5, dr5, attributes);
			checkDrawImage(i, g, sr6, dr6, attributes);
			checkDrawImage(i, g, sr7, dr7, attributes);
			checkDrawImage(i, g, sr8, dr8, attributes);
			checkDrawImage(i, g, sr9, dr9, attributes);
		}


		private static void calculateRectangles(
			out Rectangle sr1, out Rectangle sr2, out Rectangle sr3,
			out Rectangle sr4, out Rectangle sr5, out Rectangle sr6,
			out Rectangle sr7, out Rectangle sr8, out Rectangle sr9,
			System.Windows.Forms.Padding sourceImageCutMargins, Rectangle rectangle)
		{
			Rectangle margins = translateMargins(sourceImageCutMargins, rectangle);
			// These two locals hold the rectangle's origin, which every cell is offset by: zero
			// for the source, the top-left corner for the destination.
			int width = rectangle.Left;
			int height = rectangle.Top;
			// margins.Left and Top end the first column and row, margins.Right and Bottom
			// (Left+Width, Top+Height) start the last, and the last column or row is as wide as
			// the Right or Bottom cut margin.
			sr1 = new Rectangle(width, height, margins.Left, margins.Top);
			sr2 = new Rectangle(width + margins.Left, height, margins.Width, margins.Top);
			sr3 = new Rectangle(width + margins.Right, height, rectangle.Width - margins.Right, margins.Top);
			sr4 = new Rectangle(width, height + margins.Top, margins.Left, margins.Height);
			sr5 = new Rectangle(width + margins.Left, height + margins.Top, margins.Width, margins.Height);
			sr6 = new Rectangle(width + margins.Right, height + margins.Top, rectangle.Width - margins.Right, margins.Height);
			sr7 = new Rectangle(width, height + margins.Bottom, margins.Left, rectangle.Height - margins.Bottom);
			sr8 = new Rectangle(width + margins.Left, height + margins.Bottom, margins.Width, rectangle.Height - margins.Bottom);
			sr9 = new Rectangle(width + margins.Right, height + margins.Bottom, rectangle.Width - margins.Right, rectangle.Height - margins.Bottom);
		}


		private static void checkDrawImage(Image i, Graphics g, Rectangle sr, Rectangle dr, ImageAttributes attributes)
		{
			// Cells with zero or negative size are skipped. A margin of 0 drops that row or
			// column, and a destination narrower than both margins drops the middle: width 6 with
			// margins of 4 gives a centre of 7-8=-1, and the right corners start at X 3,
			// overlapping the left ones by one pixel.
			if (sr.Width > 0 && sr.Height > 0 && dr.Width > 0 && dr.Height > 0)
			{
				if (attributes == null)
				{
					g.DrawImage(i, dr, sr, GraphicsUnit.Pixel);
				}
				else
				{
					// This overload takes the source as separate coordinates because it is the
					// form of DrawImage that accepts ImageAttributes.
					g.DrawImage(i, dr, sr.X, sr.Y, sr.Width, sr.Height, GraphicsUnit.Pixel, attributes);
				}
			}
		}


		private static Rectangle translateMargins(System.Windows.Forms.Padding margins, Rectangle rectangle)
		{
			// Gives the centre cell relative to zero, with its size reduced by both margins; it
			// goes negative when the margins exceed the rectangle.
			return new Rectangle(
				margins.Left, margins.Top,
				rectangle.Width - margins.Right - margins.Left,
				rectangle.Height - margins.Bottom - margins.Top);
		}

	}


}
