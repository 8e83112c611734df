/*
 * Makes a recolored copy of an image by drawing it onto a new bitmap of the same size with color
 * attributes from ImageColorizer. The source image is left unchanged, and the caller owns the
 * returned bitmap.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using SolsaRel.Specialized.Custom;

namespace SolsaRel.Skinning.CustomPictureBox
{
    public static class ImageColorizingHelper
    {
        public static Image ColorizeImage(Image image, Color color)
        {
            Bitmap coloredImage = new Bitmap(image.Width, image.Height);
            using (Graphics graphics = Graphics.FromImage(coloredImage))
            {
                ImageAttributes colorAttributes = ImageColorizer.GetColoredAttributes(color);
                // Draws the whole image at its own size at the origin, with no padding, so the
                // copy lines up pixel for pixel.
                ScaledImageDrawHelper.DrawImage(graphics, image, System.Windows.Forms.Padding.Empty, new Rectangle(Point.Empty, image.Size), colorAttributes);
            }

            return coloredImage;
        }
    }
}
