// Stand-in for GDIPlusX's effect base class: effects run in managed code on 32bpp ARGB pixels.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace GDIPlusX.GDIPlus11.Effects
{
    public abstract class Effect
    {
        /// <summary>
        /// Asks for the managed ("legacy") path instead of GDI+ 1.1; this stand-in only has that
        /// path.
        /// </summary>
        public bool ForceLegacy { get; set; }

        /// <summary>
        /// Works on B, G, R, A bytes of width × height pixels, in place.
        /// </summary>
        internal abstract void Apply(byte[] pixels, int width, int height);

        /// <summary>
        /// Three box passes in each direction approximate a Gaussian blur of the given radius;
        /// edge pixels repeat beyond the border.
        /// </summary>
        internal static byte[] Blur(byte[] pixels, int width, int height, float radius)
        {
            var box = Math.Max(1, (int)Math.Round(radius / 3));
            var result = (byte[])pixels.Clone();
            var temp = new byte[pixels.Length];
            for (var pass = 0; pass < 3; pass++)
            {
                boxPass(result, temp, width, height, box, 4, width * 4, width, height);
                boxPass(temp, result, width, height, box, width * 4, 4, height, width);
            }

            return result;
        }

        /// <summary>
        /// Averages 2·box+1 neighbours along lines of length count; step moves along a line and
        /// lineStep from line to line.
        /// </summary>
        private static void boxPass(byte[] source, byte[] target, int width, int height, int box, int step, int lineStep, int count, int lines)
        {
            var window = 2 * box + 1;
            for (var line = 0; line < lines; line++)
            {
                var start = line * lineStep;
                for (var c = 0; c < 4; c++)
                {
                    var sum = 0;
                    for (var k = -box; k <= box; k++)
                    {
                        sum += source[start + Math.Min(Math.Max(k, 0), count - 1) * step + c];
                    }

                    for (var i = 0; i < count; i++)
                    {
                        target[start + i * step + c] = (byte)(sum / window);
                        sum += source[start + Math.Min(i + box + 1, count - 1) * step + c]
                               - source[start + Math.Max(i - box, 0) * step + c];
                    }
                }
            }
        }
    }

    public static class EffectExtensions
    {
        /// <summary>
        /// Returns a new 32bpp ARGB bitmap with the effect applied; the source is not changed.
        /// </summary>
        public static Bitmap CloneWithEffect(this Bitmap bitmap, Effect effect)
        {
            var result = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format32bppArgb);
            using (var g = Graphics.FromImage(result))
            {
                g.DrawImage(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
            }

            var rect = new Rectangle(0, 0, result.Width, result.Height);
            var data = result.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            try
            {
                var rowBytes = result.Width * 4;
                var pixels = new byte[rowBytes * result.Height];
                for (var y = 0; y < result.Height; y++)
                {
                    Marshal.Copy(data.Scan0 + y * data.Stride, pixels, y * rowBytes, rowBytes);
                }

                effect.Apply(pixels, result.Width, result.Height);
                for (var y = 0; y < result.Height; y++)
                {
                    Marshal.Copy(pixels, y * rowBytes, data.Scan0 + y * data.Stride, rowBytes);
                }
            }
            finally
            {
                result.UnlockBits(data);
            }

            return result;
        }
    }
}
