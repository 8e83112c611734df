// Part of NorvoFen.BaseImaging, the product's missing imaging assembly, written here in 004 (see README).
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace NorvoFen.BaseImaging;

/// <summary>
/// Loads and saves image files on System.Drawing.
/// </summary>
public sealed class ZetaImagingLoaderSaver
{
    /// <summary>
    /// Reads the whole file first, so the file is not kept locked; the result is a Bitmap in
    /// memory that the caller owns.
    /// </summary>
    public Image LoadImage(FileInfo filePath, bool useEmbeddedColorManagement = false, ZetaImagingFuncUsageInformation information = null)
    {
        using var stream = new MemoryStream(File.ReadAllBytes(filePath.FullName));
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
    /// The format follows the file extension (.jpg, .gif, .bmp, .tif, else PNG).
    /// </summary>
    public void SaveImage(FileInfo filePath, Image image)
    {
        filePath.Directory?.Create();
        image.Save(filePath.FullName, GetImageFormat(filePath.Extension));
        filePath.Refresh();
    }

    /// <summary>
    /// Saves an edited or scaled version of originalFilePath; the compression mode would only
    /// matter for WebP output, which System.Drawing can't write.
    /// </summary>
    public void SaveResizedImage(FileInfo filePath, Image image, ZetaImagingWebPCompressionMode compressionMode, FileInfo originalFilePath)
    {
        SaveImage(filePath, image);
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
