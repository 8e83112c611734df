// Part of NorvoFen.BaseImaging, the product's missing imaging assembly, written here in 004 (see README).
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using SkiaSharp;

namespace NorvoFen.BaseImaging;

/// <summary>
/// Loads and saves image files on System.Drawing; WebP, which System.Drawing can't read or write, through SkiaSharp.
/// </summary>
public sealed class ZetaImagingLoaderSaver
{
    /// <summary>
    /// Reads the whole file first, so the file is not kept locked; the result is a Bitmap in
    /// memory that the caller owns. A WebP file is decoded to PNG first.
    /// </summary>
    public Image LoadImage(FileInfo filePath, bool useEmbeddedColorManagement = false, ZetaImagingFuncUsageInformation information = null)
    {
        var bytes = File.ReadAllBytes(filePath.FullName);
        using var stream = new MemoryStream(isWebP(filePath.Extension) ? convert(bytes, SKEncodedImageFormat.Png, 100) : bytes);
        using var image = Image.FromStream(stream, useEmbeddedColorManagement);
        var result = new Bitmap(image);
        // New bitmaps under Mono report 0 dpi, which SetResolution refuses.
        if (image.HorizontalResolution > 0 && image.VerticalResolution > 0)
        {
            result.SetResolution(image.HorizontalResolution, image.VerticalResolution);
        }

        return result;
    }

    /// <summary>
    /// The format follows the file extension (.jpg, .gif, .bmp, .tif, .webp, else PNG). WebP is
    /// lossless for Lossless, else lossy at libwebp's default quality of 75.
    /// </summary>
    public void SaveImage(FileInfo filePath, Image image, ZetaImagingWebPCompressionMode compressionMode = ZetaImagingWebPCompressionMode.NotDefined)
    {
        filePath.Directory?.Create();
        if (isWebP(filePath.Extension))
        {
            using var png = new MemoryStream();
            image.Save(png, ImageFormat.Png);
            // SkiaSharp writes lossless WebP at quality 100.
            File.WriteAllBytes(filePath.FullName, convert(png.ToArray(), SKEncodedImageFormat.Webp, compressionMode == ZetaImagingWebPCompressionMode.Lossless ? 100 : 75));
        }
        else
        {
            image.Save(filePath.FullName, GetImageFormat(filePath.Extension));
        }
        filePath.Refresh();
    }

    /// <summary>
    /// Saves an edited or scaled version of originalFilePath; the compression mode matters for
    /// WebP output only.
    /// </summary>
    public void SaveResizedImage(FileInfo filePath, Image image, ZetaImagingWebPCompressionMode compressionMode, FileInfo originalFilePath)
    {
        SaveImage(filePath, image, compressionMode);
    }

    private static bool isWebP(string extension) => string.Equals(extension, ".webp", StringComparison.OrdinalIgnoreCase);

    private static byte[] convert(byte[] bytes, SKEncodedImageFormat format, int quality)
    {
        using var bitmap = SKBitmap.Decode(bytes);
        using var data = bitmap.Encode(format, quality);
        return data.ToArray();
    }

    internal static ImageFormat GetImageFormat(string extension)
    {
        switch (extension?.TrimStart('.').ToLowerInvariant())
        {
            case "jpg":
            case "jpeg":
                return ImageFormat.Jpeg;
            case "gif":
                return ImageFormat.Gif;
            case "bmp":
                return ImageFormat.Bmp;
            case "tif":
            case "tiff":
                return ImageFormat.Tiff;
            case "webp":
                throw new NotSupportedException("System.Drawing has no WebP encoder.");
            default:
                return ImageFormat.Png;
        }
    }
}
