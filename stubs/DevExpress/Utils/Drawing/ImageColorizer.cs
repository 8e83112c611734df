// Stand-in for DevExpress.Utils.Drawing.ImageColorizer: image attributes that paint a glyph in one colour.
using System.Drawing;
using System.Drawing.Imaging;

namespace DevExpress.Utils.Drawing
{
    public static class ImageColorizer
    {
        public static ImageAttributes GetColoredAttributes(Color color)
        {
            var m = new ColorMatrix(new[]
            {
                new float[] { 0, 0, 0, 0, 0 },
                new float[] { 0, 0, 0, 0, 0 },
                new float[] { 0, 0, 0, 0, 0 },
                new float[] { 0, 0, 0, color.A / 255f, 0 },
                new[] { color.R / 255f, color.G / 255f, color.B / 255f, 0, 1 }
            });
            var a = new ImageAttributes();
            a.SetColorMatrix(m);
            return a;
        }
    }
}
