using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace NorvoFen.ImageEffects.ImageBlending;

public delegate void PixelProcessor(ref byte r, ref byte g, ref byte b, ref byte a);

/// <summary>
/// Pixel work on 32bpp ARGB bitmaps (stored in memory as B, G, R, A).
/// </summary>
public sealed class ImageBlender
{
    /// <summary>
    /// Runs the processor on every pixel and writes the results back into the image.
    /// </summary>
    public static void ProcessPixels(Image image, PixelProcessor processor)
    {
        var bitmap = (Bitmap)image;
        var bytes = readPixels(bitmap);
        for (var i = 0; i < bytes.Length; i += 4)
        {
            processor(ref bytes[i + 2], ref bytes[i + 1], ref bytes[i], ref bytes[i + 3]);
        }

        writePixels(bitmap, bytes);
    }

    /// <summary>
    /// Blends topImage (same size) into baseImage in place; baseImage keeps its alpha.
    /// </summary>
    public void BlendImages(Image baseImage, Image topImage, BlendOperation operation)
    {
        var dest = (Bitmap)baseImage;
        using var top = new Bitmap(topImage);
        var d = readPixels(dest);
        var s = readPixels(top);
        for (var i = 0; i < d.Length; i += 4)
        {
            var alpha = s[i + 3] / 255.0;
            for (var c = 0; c < 3; c++)
            {
                double value = d[i + c];
                var blended = operation switch
                {
                    BlendOperation.BlendZetaViewFinder => value * s[i + c] / 255.0,
                    BlendOperation.BlendZetaLighten => value + s[i + c],
                    _ => throw new ArgumentOutOfRangeException(nameof(operation)),
                };
                d[i + c] = (byte)Math.Max(Math.Min(value + (blended - value) * alpha, 255), 0);
            }
        }

        writePixels(dest, d);
    }

    private static byte[] readPixels(Bitmap bitmap)
    {
        var data = bitmap.LockBits(new Rectangle(Point.Empty, bitmap.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
        try
        {
            var bytes = new byte[bitmap.Width * bitmap.Height * 4];
            for (var y = 0; y < bitmap.Height; y++)
            {
                Marshal.Copy(data.Scan0 + y * data.Stride, bytes, y * bitmap.Width * 4, bitmap.Width * 4);
            }

            return bytes;
        }
        finally
        {
            bitmap.UnlockBits(data);
        }
    }

    private static void writePixels(Bitmap bitmap, byte[] bytes)
    {
        var data = bitmap.LockBits(new Rectangle(Point.Empty, bitmap.Size), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
        try
        {
            for (var y = 0; y < bitmap.Height; y++)
            {
                Marshal.Copy(bytes, y * bitmap.Width * 4, data.Scan0 + y * data.Stride, bitmap.Width * 4);
            }
        }
        finally
        {
            bitmap.UnlockBits(data);
        }
    }
}
