/*
 * Makes a new bitmap of the requested size by drawing one pixel rectangle of the source image into
 * it, using high-quality interpolation, smoothing and compositing. The source image is only read,
 * and the returned bitmap belongs to the caller.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace NorvoFen.ImageEditing.Core.Special.ZoomPanBusinessLogic
{
  internal static class ImageCropHelper
  {
    public static Image CropImageAndSize(Image image, Rectangle sourceCropRectangle, Size destinationSize)
    {
      var target = new Bitmap(destinationSize.Width, destinationSize.Height);
      if (image.HorizontalResolution > 0) // new bitmaps under Mono report 0 dpi, which SetResolution refuses
        target.SetResolution(image.HorizontalResolution, image.VerticalResolution);

      // The destination is the whole target, so a crop rectangle whose aspect ratio differs from
      // destinationSize is stretched to fit, not padded.
      var destinationContentRectangle = new Rectangle(0, 0, target.Width, target.Height);

      using (var graphics = Graphics.FromImage(target))
      {
        graphics.CompositingQuality = CompositingQuality.HighQuality;
        graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
        graphics.SmoothingMode = SmoothingMode.HighQuality;
        graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;

        var wrapMode = new ImageAttributes();
        wrapMode.SetWrapMode(WrapMode.TileFlipXY);

        graphics.DrawImage(image, destinationContentRectangle, sourceCropRectangle, GraphicsUnit.Pixel);

        return target;
      }
    }
  }
}
