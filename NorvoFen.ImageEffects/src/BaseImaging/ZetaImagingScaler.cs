// Part of NorvoFen.BaseImaging, the product's missing imaging assembly, written here in 004 (see README).
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

namespace NorvoFen.BaseImaging;

/// <summary>
/// Scales images on System.Drawing (high-quality bicubic). Every scaling call returns a new image
/// that the caller owns; the input is never disposed. The colour-management flag only matters
/// where a file is loaded.
/// </summary>
public sealed class ZetaImagingScaler
{
    public Image ScaleImage(Image image, int newWidth, int newHeight, ZetaImagingFuncUsageInformation information, bool useEmbeddedColorManagement)
    {
        var result = new Bitmap(Math.Max(1, newWidth), Math.Max(1, newHeight), PixelFormat.Format32bppArgb);
        // New bitmaps under Mono report 0 dpi, which SetResolution refuses.
        if (image.HorizontalResolution > 0 && image.VerticalResolution > 0)
        {
            result.SetResolution(image.HorizontalResolution, image.VerticalResolution);
        }

        using (var g = Graphics.FromImage(result))
        using (var attributes = new ImageAttributes())
        {
            g.CompositingQuality = CompositingQuality.HighQuality;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.PixelOffsetMode = PixelOffsetMode.HighQuality;
            // Tiling the edge pixels keeps the border from fading into transparency.
            attributes.SetWrapMode(WrapMode.TileFlipXY);
            g.DrawImage(image, new Rectangle(0, 0, result.Width, result.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
        }

        return result;
    }

    public bool NeedReduceSizeProportionally(Image image, int maxWidth, int maxHeight, ZetaImagingFuncUsageInformation information = null)
    {
        return image.Width > maxWidth || image.Height > maxHeight;
    }

    public bool NeedReduceSizeProportionallyX(Image image, int maxWidth, ZetaImagingFuncUsageInformation information = null)
    {
        return image.Width > maxWidth;
    }

    public bool NeedReduceSizeProportionallyY(Image image, int maxHeight, ZetaImagingFuncUsageInformation information = null)
    {
        return image.Height > maxHeight;
    }

    /// <summary>
    /// Fits the image into the box keeping its aspect ratio: 400x300 into 200x200 gives 200x150.
    /// </summary>
    public Image ReduceSizeProportionally(Image image, int maxWidth, int maxHeight, ZetaImagingFuncUsageInformation information, bool useEmbeddedColorManagement)
    {
        var factor = Math.Min((double)maxWidth / image.Width, (double)maxHeight / image.Height);
        return ScaleImage(image, (int)Math.Round(image.Width * factor), (int)Math.Round(image.Height * factor), information, useEmbeddedColorManagement);
    }

    public Image ReduceSizeProportionallyX(Image image, int maxWidth, ZetaImagingFuncUsageInformation information, bool useEmbeddedColorManagement)
    {
        return ScaleImage(image, maxWidth, (int)Math.Round((double)image.Height * maxWidth / image.Width), information, useEmbeddedColorManagement);
    }

    public Image ReduceSizeProportionallyY(Image image, int maxHeight, ZetaImagingFuncUsageInformation information, bool useEmbeddedColorManagement)
    {
        return ScaleImage(image, (int)Math.Round((double)image.Width * maxHeight / image.Height), maxHeight, information, useEmbeddedColorManagement);
    }

    /// <summary>
    /// Writes a copy of the source file no wider than maxWidth; a narrower image is copied as is.
    /// </summary>
    public void CopyAndScaleImageFile(string sourceFilePath, string destinationFilePath, int maxWidth, ZetaImagingFuncUsageInformation information, bool useEmbeddedColorManagement, ZetaImagingWebPCompressionMode compressionMode)
    {
        var loaderSaver = new ZetaImagingLoaderSaver();
        using var image = loaderSaver.LoadImage(new FileInfo(sourceFilePath), useEmbeddedColorManagement, information);
        if (!NeedReduceSizeProportionallyX(image, maxWidth, information))
        {
            File.Copy(sourceFilePath, destinationFilePath, true);
            return;
        }

        using var scaled = ReduceSizeProportionallyX(image, maxWidth, information, useEmbeddedColorManagement);
        loaderSaver.SaveResizedImage(new FileInfo(destinationFilePath), scaled, compressionMode, new FileInfo(sourceFilePath));
    }
}
