/*
 * Produces an image that fills a target box by scaling it to cover the box, then cropping the
 * overflow evenly from both sides. Smaller images are enlarged only when canEnlarge is set;
 * otherwise they are cropped as they are.
 */
using System;
using System.Drawing;
using Ralvenor.VoyagerLibrary.Tools;
using ImageScaler = Ralvenor.EnterpriseLibrary.Tools.ImageScaler;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Imaging
{
    public static class ProducerImageScaler
    {
        /// <summary>
        /// Scales image so bounding box is filled and no image scaled goes "out of box".
        /// </summary>
        public static Image ScaleAndCropImageBoundingBox(Image image, int width, int height, bool canEnlarge)
        {
            Image scaled;
            // Taken when either side is shorter than the box. Enlarging scales by the width factor
            // when the width is short, otherwise by the height factor.
            if (image.Width < width || image.Height < height)
            {
                if (canEnlarge)
                {
                    if (image.Width < width)
                    {
                        // enlarge image to match width
                        float scaleFactor = (float) width/image.Width;
                        scaled = ImageScaler.ScaleImage(image, Math.Min(width, (int) (image.Width*scaleFactor)),
                                                        (int) (image.Height*scaleFactor));
                    }
                    else
                    {
                        // enlarge image to match height
                        float scaleFactor = (float) height/image.Height;
                        scaled = ImageScaler.ScaleImage(image, (int) (image.Width*scaleFactor),
                                                        Math.Min(height, (int) (image.Height*scaleFactor)));
                    }
                }
                else
                {
                    scaled = image;
                }
            }
            else
            {
                float scaleFactorWidth = (float) width/image.Width;
                float scaleFactorHeight = (float) height/image.Height;
                // Picks the larger factor so both sides cover the box. Example: 800x600 into
                // 200x100 gives factors 0.25 and 0.167, so the image becomes 200x150.
                scaled = (scaleFactorWidth > scaleFactorHeight)
                             ? ImageScaler.ScaleImage(image, Math.Min(width, (int) (image.Width*scaleFactorWidth)),
                                                      (int) (image.Height*scaleFactorWidth))
                             : ImageScaler.ScaleImage(image, (int) (image.Width*scaleFactorHeight),
                                                      Math.Min(height, (int) (image.Height*scaleFactorHeight)));
            }

            var offsetX = (scaled.Width - width)/2;
            var offsetY = (scaled.Height - height)/2;

            // Continuing the example, offsetY is 25 and the crop is (0, 25, 200, 100). When a side
            // is smaller than the box, its negative offset clamps to 0.
            var cropRect = new Rectangle(Math.Max(0, offsetX), Math.Max(0, offsetY), Math.Min(scaled.Width, width),
                                         Math.Min(scaled.Height, height));

            // The cast requires scaled, and so an unscaled input, to be a Bitmap. The returned
            // clone belongs to the caller, and the input image is never disposed here.
            Bitmap clone = ((Bitmap) scaled).Clone(cropRect, scaled.PixelFormat);

            if (!ReferenceEquals(scaled, image))
                scaled.Dispose();
            return clone;
        }
    }
}
