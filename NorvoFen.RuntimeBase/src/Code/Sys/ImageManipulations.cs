/*
 * Static GDI+ helpers that return edited copies of an image (geometry, colour matrices, filters,
 * drop shadow) and parse hex colour codes. Every transform builds a fresh Bitmap and leaves its
 * input untouched, so the caller owns both images. The colour-matrix effects share one pattern:
 * copy, fill white, then redraw the source through ImageAttributes, so transparent pixels come out
 * blended over white. DropImageShadow chains BitmapFilter blurs and CropImage.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Zeta.EnterpriseLibrary.Logging;

namespace NorvoFen.RuntimeBase.Code.Sys
{
    public class ImageManipulations
    {
        /// <summary>
        /// Disposes the image and nulls the caller's variable through ref, so a second call on the
        /// same variable does nothing.
        /// </summary>
        public static void CheckDispose(ref Image image)
        {
            if (image != null)
            {
                image.Dispose();
                image = null;
            }
        }

        /// <summary>
        /// assigns the image to the given reference
        /// </summary>
        /// <param name="imageToAssignTo">image reference to assign to</param>
        /// <param name="imageToAssign">image that will be assigned (may be NULL)</param>
        public static void AssignImage(ref Image imageToAssignTo, Image imageToAssign)
        {
                imageToAssignTo = imageToAssign;
        }

        public static Color ColorFromHtmlColorCode(string htmlColorCode)
        {
            // Whitespace is trimmed on both sides of removing '#', so '  #1A2B3C ' becomes
            // '1A2B3C', whose pairs give red 26, green 43 and blue 60 with alpha 255.
            htmlColorCode = htmlColorCode.Trim();
            htmlColorCode = htmlColorCode.Trim('#');
            htmlColorCode = htmlColorCode.Trim();

            // Only the first six hex digits are read: a shorter string makes Substring throw, and
            // extra characters such as the trailing pair in '1A2B3CFF' are ignored.
            int red = Convert.ToInt32(htmlColorCode.Substring(0, 2), 16);
            int green = Convert.ToInt32(htmlColorCode.Substring(2, 2), 16);
            int blue = Convert.ToInt32(htmlColorCode.Substring(4, 2), 16);
            return Color.FromArgb(red, green, blue);
        }

        public static Image AddBorders(Image image, int left, int top, int right, int bottom, Color color)
        {
            // This constructor stretches the source to the enlarged size, but the fill covers it,
            // so only the canvas size matters; 100x50 with borders 5,10,5,10 gives 110x70 with the
            // image drawn at (5,10) in its native size.
            Bitmap bmp = new Bitmap(image, image.Width + left + right, image.Height + top + bottom);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.FillRectangle(new SolidBrush(color), 0, 0, bmp.Width, bmp.Height);
                g.DrawImage(image, new Rectangle(left, top, image.Width, image.Height), 0, 0,
                                   image.Width, image.Height, GraphicsUnit.Pixel);
                return bmp;
            }
        }

        public static Image DropImageShadow(Image image, int offsetX, int offsetY, Color startColor, Color endColor)
        {
            // Working margin on every side, removed by the final crop; the result is the image
            // grown by |offsetX| and |offsetY|.
            int border = 10;
            Bitmap bmp = new Bitmap(image, image.Width + Math.Abs(offsetX) + 2 * border, image.Height + Math.Abs(offsetY) + 2 * border);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.FillRectangle(new SolidBrush(endColor), 0, 0, bmp.Width, bmp.Height);

                // On each axis the image sits at 0 when its offset is positive and at -offset
                // otherwise; the shadow moves 60% of the offset, at least one pixel, in the
                // offset's direction. For offset (5,5) on 100x50: canvas 125x75, shadow at
                // (13,13), image at (10,10), crop (10,10,105,55). With offset 0 the shadow lands
                // one pixel left or up.
                int baseX = offsetX > 0 ? 0 : -offsetX;
                int baseY = offsetY > 0 ? 0 : -offsetY;
                int soffsetX = (int)Math.Max(1.0, Math.Abs(offsetX) * 0.6);
                int soffsetY = (int)Math.Max(1.0, Math.Abs(offsetY) * 0.6);
                int sbaseX = baseX + (offsetX > 0 ? soffsetX : -soffsetX);
                int sbaseY = baseY + (offsetY > 0 ? soffsetY : - soffsetY);
                int width = image.Width;
                int height = image.Height;
                g.FillRectangle(new SolidBrush(startColor), new Rectangle(border + sbaseX, border + sbaseY, width, height));

                // Blurring happens before the image is drawn, so only the background and shadow
                // soften while the image stays sharp.
                BitmapFilter.GaussianBlur(bmp, 1);
                BitmapFilter.GaussianBlur(bmp, 1);
                BitmapFilter.GaussianBlur(bmp, 1);
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.DrawImage(image, new Rectangle(border + baseX, border + baseY, image.Width, image.Height), 0, 0,
                                   image.Width, image.Height, GraphicsUnit.Pixel);
                if (border > 0)
                    bmp = CropImage(bmp, new Rectangle(border, border, bmp.Width - 2 * border, bmp.Height - 2 * border)) as Bitmap;
                return bmp;
            }
        }

        public static Image SharpenImage(Image image)
        {
            Bitmap bmp = new Bitmap(image);
            BitmapFilter.Sharpen(bmp, 11);
            return bmp;
        }

        public static Image SmoothImage(Image image)
        {
            Bitmap bmp = new Bitmap(image);
            BitmapFilter.Smooth(bmp, 1);
            return bmp;
        }

        public static Image CropImage(Image image, Rectangle cropRectangle)
        {
            // The canvas has the crop size and the region is drawn 1:1, so the rectangle's
            // top-left pixel lands at (0,0); the white fill shows where the rectangle extends past
            // the source.
            Bitmap bmp = new Bitmap(image, cropRectangle.Width, cropRectangle.Height);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.FillRectangle(Brushes.White, 0, 0, bmp.Width, bmp.Height);
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.DrawImage(image, new Rectangle(0, 0, bmp.Width, bmp.Height), cropRectangle, GraphicsUnit.Pixel);
                return bmp;
            }
        }

        public static Image RotateImage(Image image, double degrees)
        {
            Bitmap bmp = new Bitmap(image);
            // Convert.ToInt32 rounds half to even, so 89.5 and 90.4 both map to 90. Positive
            // angles turn clockwise; any value other than 0, ±90, ±180 and ±270, such as 45 or
            // 360, returns an unrotated copy.
            var intDegress = Convert.ToInt32(degrees);
            var rotateFlipType = intDegress switch
            {
                90 => RotateFlipType.Rotate90FlipNone,
                -270 => RotateFlipType.Rotate90FlipNone,
                180 => RotateFlipType.Rotate180FlipNone,
                -180 => RotateFlipType.Rotate180FlipNone,
                270 => RotateFlipType.Rotate270FlipNone,
                -90 => RotateFlipType.Rotate270FlipNone,
                0 => RotateFlipType.RotateNoneFlipNone,
                _ => RotateFlipType.RotateNoneFlipNone,
            };
            bmp.RotateFlip(rotateFlipType);
            return bmp;
        }

        public static Image GrayscaleImage(Image image)
        {
            Bitmap bmp = new Bitmap(image);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.FillRectangle(Brushes.White, 0, 0, bmp.Width, bmp.Height);
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                // GDI+ multiplies a row vector of channels by this matrix, so each output channel
                // is 0.3R + 0.59G + 0.11B: pure red 255 gives about 76 in all three, while alpha
                // keeps its value.
                ColorMatrix cm = new ColorMatrix(new float[][]{new float[]{0.3f,0.3f,0.3f,0,0},
                                                               new float[]{0.59f,0.59f,0.59f,0,0},
                                                               new float[]{0.11f,0.11f,0.11f,0,0},
                                                               new float[]{0,0,0,1,0,0},
                                                               new float[]{0,0,0,0,1,0},
                                                               new float[]{0,0,0,0,0,1} });
                ImageAttributes attributes = new ImageAttributes();
                attributes.SetColorMatrix(cm);
                g.DrawImage(image, new Rectangle(0, 0, bmp.Width, bmp.Height), 0, 0,
                                   image.Width, image.Height, GraphicsUnit.Pixel, attributes);
                return bmp;
            }
        }

        public static Image FlipImageHorizontally(Image image)
        {
            Bitmap bmp = new Bitmap(image);
            bmp.RotateFlip(RotateFlipType.RotateNoneFlipX);
            return bmp;
        }

        public static Image FlipImageVertically(Image image)
        {
            Bitmap bmp = new Bitmap(image);
            bmp.RotateFlip(RotateFlipType.RotateNoneFlipY);
            return bmp;
        }

        public static Image AdjustImageContrastLevel(Image image, float factor)
        {
            Bitmap bmp = new Bitmap(image);
            using(Graphics g = Graphics.FromImage(bmp))
            {
                g.FillRectangle(Brushes.White, 0, 0, bmp.Width, bmp.Height);
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                ImageAttributes attributes = new ImageAttributes();
                attributes.SetColorMatrix(GetContrastColorMatrix(factor));
                g.DrawImage(image, new Rectangle(0, 0, bmp.Width, bmp.Height), 0, 0,
                                   image.Width, image.Height, GraphicsUnit.Pixel, attributes);
                return bmp;
            }
        }

        public static ColorMatrix GetContrastColorMatrix(float factor)
        {
            // Scales R, G and B by factor and adds 0.001 in GDI+'s 0–1 units; with factor 1.5 a
            // channel at 102 (0.4) becomes about 153, and results above 255 clamp.
            var matrix = new[]{new[]{factor,0,0,0, 0},
                               new[]{0,factor,0,0, 0},
                               new[]{0,0,factor,0, 0},
                               new[]{0,0,0,1f , 0},
                               new[]{0.001f,0.001f,0.001f,0, 1}
                              };
            return new ColorMatrix(matrix);
        }

        public static ColorMatrix GetBrightnessColorMatrix(float factor)
        {
            // The fifth row adds factor to each channel in 0–1 units: 0.2 lifts 100 to about 151,
            // a negative factor darkens, and results clamp to 0–255.
            float[][] matrix = new float[][]{new float[]{1,0,0,0, 0},
                               new float[]{0,1,0,0, 0},
                               new float[]{0,0,1,0, 0},
                               new float[]{0,0,0,1 , 0},
                               new float[]{factor,factor,factor,0, 1}
                              };
            return new ColorMatrix(matrix);
        }

        public static Image AdjustImageBrightnessLevel(Image image, float factor)
        {
            Bitmap bmp = new Bitmap(image);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.FillRectangle(Brushes.White, 0, 0, bmp.Width, bmp.Height);
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                ImageAttributes attributes = new ImageAttributes();
                attributes.SetColorMatrix(GetBrightnessColorMatrix(factor));
                g.DrawImage(image, new Rectangle(0, 0, bmp.Width, bmp.Height), 0, 0,
                                   image.Width, image.Height, GraphicsUnit.Pixel, attributes);
                return bmp;
            }
        }
    }
}
