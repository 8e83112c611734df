// Stand-in for the maker's Ralvenor.VoyagerLibrary: scaling an image to a given size with System.Drawing.
namespace Ralvenor.VoyagerLibrary.Tools
{
    using System.Drawing;
    using System.Drawing.Drawing2D;

    public static class ImageScaler
    {
        /// <summary>A new image of the given size, drawn with high-quality bicubic interpolation.</summary>
        public static Image ScaleImage(Image image, int width, int height)
        {
            var result = new Bitmap(width, height);
            result.SetResolution(image.HorizontalResolution, image.VerticalResolution);
            using (var graphics = Graphics.FromImage(result))
            {
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                graphics.DrawImage(image, new Rectangle(0, 0, width, height));
            }
            return result;
        }
    }
}
