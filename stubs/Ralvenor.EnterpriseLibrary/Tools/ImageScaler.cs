// Stand-in for the maker's Ralvenor.EnterpriseLibrary (ImageScaler): shrinks images proportionally with System.Drawing.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Ralvenor.EnterpriseLibrary.Tools
{
    /// <summary>
    /// The Reduce methods always return a new image, scaled down so that it fits the limits with
    /// its proportions kept; an image that already fits is copied at its own size (never
    /// enlarged).
    /// </summary>
    public static class ImageScaler
    {
        public static bool NeedReduceSizeProportionally(Image image, int maxWidth, int maxHeight)
        {
            return image.Width > maxWidth || image.Height > maxHeight;
        }

        public static bool NeedReduceSizeProportionallyX(Image image, int maxWidth)
        {
            return image.Width > maxWidth;
        }

        public static bool NeedReduceSizeProportionallyY(Image image, int maxHeight)
        {
            return image.Height > maxHeight;
        }

        public static Image ReduceSizeProportionally(Image image, int maxWidth, int maxHeight)
        {
            var factor = Math.Min(1.0, Math.Min((double)maxWidth / image.Width, (double)maxHeight / image.Height));
            return scale(image, factor);
        }

        public static Image ReduceSizeProportionallyX(Image image, int maxWidth)
        {
            return scale(image, Math.Min(1.0, (double)maxWidth / image.Width));
        }

        public static Image ReduceSizeProportionallyY(Image image, int maxHeight)
        {
            return scale(image, Math.Min(1.0, (double)maxHeight / image.Height));
        }

        public static Image ScaleImage(Image image, int newWidth, int newHeight)
        {
            return scale(image, Math.Max(1, newWidth), Math.Max(1, newHeight));
        }

        private static Image scale(Image image, double factor)
        {
            return scale(image, Math.Max(1, (int)Math.Round(image.Width * factor)), Math.Max(1, (int)Math.Round(image.Height * factor)));
        }

        private static Image scale(Image image, int width, int height)
        {
            var result = new Bitmap(width, height);
            // libgdiplus reports 0 dpi for a picture that names none (a PNG without pHYs); such a picture keeps the default.
            if (image.HorizontalResolution > 0 && image.VerticalResolution > 0) result.SetResolution(image.HorizontalResolution, image.VerticalResolution);
            using (var graphics = Graphics.FromImage(result))
            {
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                graphics.DrawImage(image, 0, 0, width, height);
            }
            return result;
        }
    }
}
