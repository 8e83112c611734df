/*
 * Crops an image to a rectangle, or to an ellipse inside that rectangle with a soft transparent
 * rim, and records the crop in the store so that Replay can redo it from the saved values. Crop
 * writes the rectangle, crop type and image size under fixed keys; Replay reads them back through
 * ReadRectangle and ReadCropType, and both paths end in cropImage. The ellipse path first builds a
 * full-size gray mask, copies it into the alpha channel of a 32-bit copy of the image, and only
 * then cuts out the rectangle.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;


using NorvoFen.ImageEditing.Core.Store;
using NorvoFen.ImageEditing.Core.Helper;

namespace NorvoFen.ImageEditing.Core.ImageOperations
{
    public class CropImageOperation : BaseImageOperation
    {
        public enum CropType
        {
            Rectangle,
            Ellipse
        }

        public const string StaticInternalName = "crop";

        public CropImageOperation(StoreController storeController) : base(storeController)
        {
        }

        public override String InternalName
        {
            get { return StaticInternalName; }
        }

        public override Boolean IsDimensionChanging
        {
            get { return true; }
        }

        public override Image Replay(Image image, bool useEmbeddedColorManagement, ImageOperationStoreInformation information)
        {
            Rectangle rectangle = ReadRectangle(information);
            CropType cropType = ReadCropType(information);
            Rectangle imageRect = new Rectangle(new Point(0, 0), image.Size);
            // A rectangle that misses the image leaves it unchanged: with null information
            // ReadRectangle gives Rectangle.Empty, the test 0 < 0 + 0 inside IntersectsWith fails,
            // and the image comes back as is. A rectangle that only partly overlaps still goes on
            // to cropImage.
            if (!rectangle.IntersectsWith(imageRect))
            {
                return image;
            }
            image = cropImage(image, cropType, rectangle);
            return image;
        }

        public override SortSuggestion SortSuggestion
        {
            get { return SortSuggestion.AllowDate; }
        }

        /// <summary>
        /// CheckStore and WantApply decide storing and applying separately, so a call may record
        /// without cropping, crop without recording, or do both. These keys are the ones
        /// ReadRectangle and ReadCropType read, and the numbers use the invariant culture so they
        /// parse back the same on any locale; crop-type holds the enum name, e.g. "Ellipse".
        /// </summary>
        public Image Crop(Image image, Rectangle rectangle, CropType cropType, ImageOperationApplyStoreBehaviour storeOperation)
        {
            //-----------------auf Historie setzen-------------------
            if (CheckStore(storeOperation))
            {
                LastStoredOperation = StoreController.StoreImageOperation(new ImageOperationStoreInformation()
                {
                    Operation = this
                }
                    .AddInfo("left", rectangle.Left.ToString(CultureInfo.InvariantCulture))
                    .AddInfo("top", rectangle.Top.ToString(CultureInfo.InvariantCulture))
                    .AddInfo("width", rectangle.Width.ToString(CultureInfo.InvariantCulture))
                    .AddInfo("height", rectangle.Height.ToString(CultureInfo.InvariantCulture))
                    .AddInfo("crop-type", cropType.ToString())
                    .AddInfo("img-width", image.Width.ToString(CultureInfo.InvariantCulture))
                    .AddInfo("img-height", image.Height.ToString(CultureInfo.InvariantCulture))
                );
            }
            //-----------------Bildoperation ausführen-------------------
            if (WantApply(storeOperation))
            {
                image = cropImage(image, cropType, rectangle);
            }
            return image;
        }

        private static Image cropImage(Image image, CropType cropType, Rectangle cropRectangle)
        {
            switch (cropType)
            {
                case CropType.Rectangle:
                    return cropImageRectangle(image, cropRectangle, true);
                case CropType.Ellipse:
                    // The ellipse step yields a full-size ARGB copy that is transparent outside
                    // the ellipse; cutting it with fill set to false keeps the corners transparent
                    // instead of painting them white.
                    var newImage = cropImageEllipse(image, cropRectangle);
                    try
                    {
                        return cropImageRectangle(newImage, cropRectangle, false);
                    }
                    finally
                    {
                        // The intermediate copy is freed once the rectangle is cut, but not when
                        // it is the very object the caller passed in.
                        if (!ReferenceEquals(newImage, image))
                        {
                            newImage.Dispose();
                        }
                    }
                default:
                    throw new ArgumentOutOfRangeException("cropType");
            }
        }

        private static Image cropImageRectangle(Image image, Rectangle cropRectangle, Boolean fill)
        {
            // The target has the crop's size and the source rectangle is drawn onto it at that
            // same size, so pixels map one to one; parts of the crop outside the source keep the
            // white fill, or stay transparent when fill is false.
            Bitmap newBitmap = new Bitmap(cropRectangle.Width, cropRectangle.Height);
            using (Graphics g = Graphics.FromImage(newBitmap))
            {
                if (fill)
                {
                    g.FillRectangle(Brushes.White, 0, 0, newBitmap.Width, newBitmap.Height);
                }
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(image,
                    new Rectangle(0, 0, newBitmap.Width, newBitmap.Height),
                    cropRectangle,
                    GraphicsUnit.Pixel);
                return newBitmap;
            }
        }

        private static Image cropImageEllipse(Image image, Rectangle cropRectangle)
        {
            // A 32-bit ARGB copy is needed because the channel transfer accepts only that format
            // and must have an alpha byte to write into.
            Bitmap bitmapWithImage = image.CloneEnsurePixelFormat(PixelFormat.Format32bppArgb, false);
            Rectangle allImageRect = new Rectangle(0, 0, image.Width, image.Height);
            // The mask spans the whole image, not just the crop, so it lines up pixel for pixel
            // with the copy and the ellipse is drawn at the crop's own coordinates.
            using (Bitmap blackWhiteBitmap = new Bitmap(allImageRect.Width, allImageRect.Height, PixelFormat.Format32bppArgb))
            {
                using (Graphics graph = Graphics.FromImage(blackWhiteBitmap))
                {
                    using (GraphicsPath path = createRoundRect(allImageRect, cropRectangle))
                    {
                        // For a path gradient, blend position 0 is the ellipse border and 1 its
                        // centre, and each factor is the share of the white centre colour: black
                        // at the border, 90 % white at the first computed position, pure white
                        // from the second inwards.
                        using (Brush brush = createFluffyBrush(path, getBlendPositions(cropRectangle.Width, cropRectangle.Height), new Single[] { 0.0f, 0.9f, 1.0f, 1.0f }))
                        {
                            graph.FillRectangle(Brushes.Black, allImageRect);
                            graph.SmoothingMode = SmoothingMode.AntiAlias;
                            graph.FillPath(brush, path);

                            // The mask is gray, so its blue byte equals its other colour bytes;
                            // copying it into alpha makes the ellipse opaque and the black outside
                            // transparent while the copy's colours stay as they were.
                            TransferOneARgbChannelFromOneBitmapToAnother(blackWhiteBitmap, bitmapWithImage, ChannelARgb.Blue, ChannelARgb.Alpha);
                            return bitmapWithImage;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Positions scale with the crop size: for 200 by 100 pixels, Max(0.01, 0.02) gives 0.02
        /// and Max(0.025, 0.05) gives 0.05, so the array is 0, 0.02, 0.05, 1.
        /// </summary>
        private static Single[] getBlendPositions(Int32 width, Int32 height)
        {
            Single blendPosition0 = Math.Max(2.0f / width, 2.0f / height);
            Single blendPosition1 = Math.Max(5.0f / width, 5.0f / height);

            return new Single[] { 0.0f, blendPosition0, blendPosition1, 1.0f };
        }

        private static GraphicsPath createRoundRect(Rectangle r, Rectangle cropRectangle)
        {
            GraphicsPath gp = new GraphicsPath();
            gp.AddEllipse(cropRectangle);
            return gp;
        }

        private static Brush createFluffyBrush(GraphicsPath gp, Single[] blendPositions, Single[] blendFactors)
        {
            // White centre and one black surround colour make the gradient a gray mask; the caller
            // disposes the brush.
            PathGradientBrush pgb = new PathGradientBrush(gp);
            Blend blend = new Blend { Positions = blendPositions, Factors = blendFactors };
            pgb.Blend = blend;
            pgb.CenterColor = Color.White;
            pgb.SurroundColors = new[] { Color.Black };
            return pgb;
        }

        /// <summary>
        /// Values are byte offsets inside one Format32bppArgb pixel, stored in memory as blue,
        /// green, red, alpha.
        /// </summary>
        internal enum ChannelARgb
        {
            Blue = 0,
            Green = 1,
            Red = 2,
            Alpha = 3
        }

        /// <summary>
        /// Both bitmaps must be the same size and Format32bppArgb, otherwise it throws before
        /// anything is locked.
        /// </summary>
        internal static unsafe void TransferOneARgbChannelFromOneBitmapToAnother(Bitmap source, Bitmap dest, ChannelARgb sourceChannel, ChannelARgb destChannel)
        {
            //Nicht supported und auf 32 Bit eingeschränkt, da das Zielbild-Alpha gefüllt werden muss.
            if (source.Size != dest.Size)
            {
                throw new ArgumentException();
            }
            if (source.PixelFormat != PixelFormat.Format32bppArgb)
            {
                throw new Exception("Ungültiges Quell-Pixelformat.");
            }
            if (dest.PixelFormat != PixelFormat.Format32bppArgb)
            {
                throw new Exception("Ungültiges Ziel-Pixelformat.");
            }

            var workingRectangle = new Rectangle(Point.Empty, source.Size);
            BitmapData sourceData = source.LockBits(workingRectangle, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            BitmapData destData = dest.LockBits(workingRectangle, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

            byte* sourcePixel = (byte*) sourceData.Scan0.ToPointer();
            byte* destPixel = (byte*) destData.Scan0.ToPointer();

            // Offsetting each pointer once by its channel and then stepping 4 bytes per pixel
            // visits only that channel; 32-bit rows have no padding, so one linear run of width
            // times height pixels covers every row.
            sourcePixel += (Int32) sourceChannel;
            destPixel += (Int32) destChannel;
            Int32 size = workingRectangle.Height*workingRectangle.Width;
            for (; size>0; size--)
            {
                *destPixel = *sourcePixel;
                sourcePixel += 4;
                destPixel += 4;
            }            

            source.UnlockBits(sourceData);
            dest.UnlockBits(destData);
        }

        /// <summary>
        /// Same walk as the method above, but writes 255 minus the source byte: 0 becomes 255, 200
        /// becomes 55.
        /// </summary>
        internal static unsafe void TransferOneARgbChannelFromOneBitmapToAnotherInvers(Bitmap source, Bitmap dest, ChannelARgb sourceChannel, ChannelARgb destChannel)
        {
            //Nicht supported und auf 32 Bit eingeschränkt, da das Zielbild-Alpha gefüllt werden muss.
            if (source.Size != dest.Size)
            {
                throw new ArgumentException();
            }
            if (source.PixelFormat != PixelFormat.Format32bppArgb)
            {
                throw new Exception("Ungültiges Quell-Pixelformat.");
            }
            if (dest.PixelFormat != PixelFormat.Format32bppArgb)
            {
                throw new Exception("Ungültiges Ziel-Pixelformat.");
            }

            var workingRectangle = new Rectangle(Point.Empty, source.Size);
            BitmapData sourceData = source.LockBits(workingRectangle, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            var destData = dest.LockBits(workingRectangle, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

            byte* sourcePixel = (byte*) sourceData.Scan0.ToPointer();
            byte* destPixel = (byte*) destData.Scan0.ToPointer();

            sourcePixel += (Int32) sourceChannel;
            destPixel += (Int32) destChannel;
            Int32 size = workingRectangle.Height*workingRectangle.Width;
            for (; size>0; size--)
            {
                Byte sourceByte = *sourcePixel;
                Int32 newDestByteValue = 255 - sourceByte;
                *destPixel = (Byte) newDestByteValue;
                sourcePixel += 4;
                destPixel += 4;
            }            

            source.UnlockBits(sourceData);
            dest.UnlockBits(destData);
        }

        public static Rectangle ReadRectangle(ImageOperationStoreInformation information)
        {
            // Missing keys default to 0; null information gives Rectangle.Empty, which Replay
            // treats as lying outside the image.
            return (information == null)
                ? Rectangle.Empty
                : new Rectangle(information.GetInfoInt32("left", 0), information.GetInfoInt32("top", 0), information.GetInfoInt32("width", 0), information.GetInfoInt32("height", 0));
        }

        public static CropType ReadCropType(ImageOperationStoreInformation information)
        {
            // Null information, an absent or empty value, or text that does not parse all fall
            // back to Rectangle; parsing ignores case, so "ellipse" gives Ellipse.
            if (information == null)
                return CropType.Rectangle;

            var cropTypeAsString = information.GetInfo("crop-type");
            if (String.IsNullOrEmpty(cropTypeAsString))
                return CropType.Rectangle;

            CropType cropType;
            if (!Enum.TryParse(cropTypeAsString, true, out cropType))
                return CropType.Rectangle;

            return cropType;
        }
    }
}
