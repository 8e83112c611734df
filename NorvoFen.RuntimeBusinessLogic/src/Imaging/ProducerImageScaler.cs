using System.Drawing;
using Ralvenor.VoyagerLibrary.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Imaging
{
    /// <summary>
    /// Transformations on <see cref="Image"/>s.
    /// </summary>
    public static class ProducerImageScaler
    {
        /// <summary>
        /// Create a new <see cref="Image"/> from a given <paramref name="image"/> that is resized and cropped to fit into a given <paramref name="width"/>*<paramref name="height"/> bounding box.
        /// </summary>
        /// <param name="image">The original image.</param>
        /// <param name="width">Maximum bounding box width.</param>
        /// <param name="height">Maximum bounding box height.</param>
        /// <param name="canEnlarge">Whether the image should be enlarged if it is smaller than the size of the bounding box.</param>
        /// <returns>The new image.</returns>
        /// <remarks>The image is first resized to fill the bounding box, keeping the aspect ratio of the original image. Any parts of the
        /// resized image which lie outside of the specified bounding box are then cropped off. The cropping is performed around the
        /// center point of the image, ensuring that as much of the resized image is visible as possible within the bounding box.</remarks>
        public static Image ScaleAndCropImageBoundingBox(Image image, int width, int height, bool canEnlarge)
        {
            Image result;
            // If the image is smaller than the box in either dimension, it is scaled up only when
            // canEnlarge is set, and otherwise cropped as it is.
            if (image.Width < width || image.Height < height)
            {
                if (canEnlarge)
                {
                    if (image.Width < width)
                    {
                        // Enlarging scales by the width ratio, which can still leave the height
                        // short; a 100x50 image for a 200x200 box becomes 200x100.
                        float ratio = ((float)width) / image.Width;
                        result = ImageScaler.ScaleImage(image, System.Math.Min(width, (int)(image.Width * ratio)), (int)(image.Height * ratio));
                    }
                    else
                    {
                        float ratio = ((float)height) / image.Height;
                        result = ImageScaler.ScaleImage(image, (int)(image.Width * ratio), System.Math.Min(height, (int)(image.Height * ratio)));
                    }
                }
                else
                {
                    result = image;
                }
            }
            else
            {
                // The larger ratio is chosen so the scaled image covers the box in both
                // dimensions; 400x200 into 100x100 uses 0.5 and gives 200x100.
                float ratioWidth = ((float)width) / image.Width;
                float ratioHeight = ((float)height) / image.Height;
                result = ratioWidth > ratioHeight ? ImageScaler.ScaleImage(image, System.Math.Min(width, (int)(image.Width * ratioWidth)), (int)(image.Height * ratioWidth)) : ImageScaler.ScaleImage(image, (int)(image.Width * ratioHeight), System.Math.Min(height, (int)(image.Height * ratioHeight)));
            }
            // Offsets centre the crop; a 200x100 result in a 100x100 box starts at x=50, and
            // negative offsets on a shorter side are clamped to zero.
            int offsetX = (result.Width - width) / 2;
            int offsetY = (result.Height - height) / 2;
            Rectangle rect = new Rectangle(System.Math.Max(0, offsetX), System.Math.Max(0, offsetY), System.Math.Min(result.Width, width), System.Math.Min(result.Height, height));
            // The cast requires the scaled image to be a Bitmap, and the clone keeps the pixel
            // format.
            Image cropped = ((Bitmap)result).Clone(rect, result.PixelFormat);
            // Only the intermediate image is disposed; the caller's input stays with the caller.
            if (!ReferenceEquals(result, image))
            {
                result.Dispose();
            }
            return cropped;
        }
    }
}
