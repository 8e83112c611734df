using System.Drawing;
using System.Drawing.Imaging;

namespace SolsaRel
{
    /// <summary>
    /// Tints monochrome glyphs: drawn with these attributes, every pixel takes the given colour and
    /// keeps its own alpha, scaled by the colour's alpha.
    /// </summary>
    public static class ImageColorizer
    {
        public static ImageAttributes GetColoredAttributes(Color color)
        {
            var matrix = new ColorMatrix(new[]
            {
                new float[] { 0, 0, 0, 0, 0 },
                new float[] { 0, 0, 0, 0, 0 },
                new float[] { 0, 0, 0, 0, 0 },
                new float[] { 0, 0, 0, color.A / 255f, 0 },
                new float[] { color.R / 255f, color.G / 255f, color.B / 255f, 0, 1 }
            });
            var attributes = new ImageAttributes();
            attributes.SetColorMatrix(matrix);
            return attributes;
        }
    }
}
