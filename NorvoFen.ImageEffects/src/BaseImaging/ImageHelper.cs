// Part of NorvoFen.BaseImaging, the product's missing imaging assembly, written here in 004 (see README).
using System.Drawing;
using System.Drawing.Imaging;

namespace NorvoFen.BaseImaging;

public static class ImageHelper
{
    /// <summary>
    /// Returns the image itself when it is already 32bpp ARGB, else a converted copy of the same
    /// pixel size and resolution, and disposes the input. Null stays null.
    /// </summary>
    public static Image CheckMake32BppArgb(Image image)
    {
        if (image == null || image.PixelFormat == PixelFormat.Format32bppArgb)
        {
            return image;
        }

        var result = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb);
        // New bitmaps under Mono report 0 dpi, which SetResolution refuses.
        if (image.HorizontalResolution > 0 && image.VerticalResolution > 0)
        {
            result.SetResolution(image.HorizontalResolution, image.VerticalResolution);
        }

        using (var g = Graphics.FromImage(result))
        {
            g.DrawImage(image, new Rectangle(0, 0, image.Width, image.Height));
        }

        image.Dispose();
        return result;
    }
}
