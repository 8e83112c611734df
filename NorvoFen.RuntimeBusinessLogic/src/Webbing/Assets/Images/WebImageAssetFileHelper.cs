/*
 * Copies an image file to a destination and scales it down to a maximum width on the way. If the
 * source is an SVG, an animated GIF or a WebP that cannot be processed, the file is copied byte
 * for byte instead.
 */
using System.IO;
using Ralvenor.VoyagerLibrary.Tools.Imaging;
using NorvoFen.BaseImaging;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Files;
using NorvoFen.RuntimeBase.Images;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images
{
    public static class WebImageAssetFileHelper
    {
        /// <summary>
        /// The destination's directory is created before either branch runs. An existing
        /// destination file is overwritten in both branches.
        /// </summary>
        public static void CopyAndScaleImage(
            FileInfo sourceFilePath,
            FileInfo destinationFilePath,
            int maxWidthInPixel,
            bool loadImagesWithColorProfile,
            ImageCompressionType imageCompressionType = ImageCompressionType.Lossless)
        {
            // SVG Bilder werden nicht von draw2D bearbeitet
            bool webpNotSupported = ProducerImageHelper.IsWebPImageFilePath(sourceFilePath?.FullName) && !ProducerImageHelper.CanProcessWebPImageFilePath(sourceFilePath?.FullName);
            // Both the raw copy and the scaler need the target directory to exist first.
            destinationFilePath.Directory.Create();
            // For these three cases the scaler is skipped entirely, so maxWidthInPixel,
            // loadImagesWithColorProfile and imageCompressionType have no effect on the result.
            if (SvgHelper.IsSvgImage(sourceFilePath) || webpNotSupported || GifHelper.IsAnimatedGif(sourceFilePath))
            {
                sourceFilePath.CopyToExact(destinationFilePath, true);
                return;
            }
            // The compression flag only matters to the scaler. Lossless selects lossless WebP mode
            // and every other ImageCompressionType value selects lossy.
            ZetaImagingScaler zetaImagingScaler = new ZetaImagingScaler();
            zetaImagingScaler.CopyAndScaleImageFile(
                sourceFilePath.FullName,
                destinationFilePath.FullName,
                maxWidthInPixel,
                ZetaImagingFuncUsageInformation.Default,
                loadImagesWithColorProfile,
                imageCompressionType == ImageCompressionType.Lossless ?
                    ZetaImagingWebPCompressionMode.Lossless : ZetaImagingWebPCompressionMode.Lossy);
        }
    }
}
