using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using NorvoFen.ImageEditing.Core.Helper;

namespace NorvoFen.Tests.ImageEditing
{
    /// <summary>
    /// A small colour-gradient PNG written to a temp file and loaded back the way the program loads
    /// images.
    /// </summary>
    internal static class TestImage
    {
        public static Image Load(int width = 64, int height = 48)
        {
            var path = Path.Combine(Path.GetTempPath(), "nf-img-" + Guid.NewGuid().ToString("N") + ".png");
            using (var bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb))
            {
                for (var y = 0; y < height; y++)
                for (var x = 0; x < width; x++)
                    bitmap.SetPixel(x, y, Color.FromArgb(255, x * 255 / width, y * 255 / height, (x + y) % 2 == 0 ? 200 : 40));
                bitmap.Save(path, ImageFormat.Png);
            }

            try
            {
                return CoreImageHelper.LoadImage(path, false);
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// B, G, R, A bytes of the image drawn as 32bpp ARGB.
        /// </summary>
        public static byte[] Pixels(Image image)
        {
            using var bitmap = image.CloneEnsurePixelFormat();
            var data = bitmap.LockBits(new Rectangle(Point.Empty, bitmap.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            var bytes = new byte[bitmap.Width * bitmap.Height * 4];
            for (var y = 0; y < bitmap.Height; y++)
                Marshal.Copy(data.Scan0 + y * data.Stride, bytes, y * bitmap.Width * 4, bitmap.Width * 4);
            bitmap.UnlockBits(data);
            return bytes;
        }
    }
}
