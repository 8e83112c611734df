/*
 * Makes a new bitmap of the given size filled with one color. The graphics and brush are disposed
 * here; the bitmap belongs to the caller.
 */
using System.Drawing;

namespace NorvoFen.RuntimeBase.Images;

public static class ProducerImageCreator
{
	public static Image CreateSolidColorImage(Color color, Size size)
	{
		var image = new Bitmap(size.Width, size.Height);
		using (var graphics = Graphics.FromImage(image))
		{
			using (var brush = new SolidBrush(color))
			{
				// Fill a rectangle with the solid color
				graphics.FillRectangle(brush, 0, 0, size.Width, size.Height);
				return image;
			}
		}
	}
}
