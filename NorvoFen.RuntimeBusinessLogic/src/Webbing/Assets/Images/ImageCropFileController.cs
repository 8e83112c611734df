/*
 * Crops a source image to a fixed target size and writes the result to a temporary file.
 * CreateTemporaryCroppedImage picks or creates a temp folder, names the file with the extension
 * from GetPreferredOutputExtension, loads the source and passes it to CropImage. It then saves the
 * cropped bitmap, asking for lossless WebP compression only when the source is detected as a
 * lossless WebP. CropImage first scales the source so that it covers the whole target. It then
 * applies the zoom factor and shifts the image by pan percentages within the part that overflows
 * the target.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images
{
	public static class ImageCropFileController
	{
		public static string GetPreferredOutputExtension(System.IO.FileInfo sourceFilePath)
		{
			System.ArgumentNullException.ThrowIfNull(sourceFilePath);
			var extension = sourceFilePath.Extension.ToLowerInvariant();

			// The check ignores case, but the original casing is returned, so ".JPG" stays ".JPG".
			// Any other extension, including ".gif" or none at all, falls back to ".png".
			return extension is ".jpg" or ".jpeg" or ".png" or ".webp" ? sourceFilePath.Extension : ".png";
		}

		public static System.IO.FileInfo CreateTemporaryCroppedImage(System.IO.FileInfo sourceFilePath, string targetFileNameWithoutExtension, int targetWidth, int targetHeight, decimal cropZoom, int cropPanX, int cropPanY, bool loadImagesWithColorProfile, bool createDedicatedTempFolder = true)
		{
			System.ArgumentNullException.ThrowIfNull(sourceFilePath);
			System.ArgumentException.ThrowIfNullOrWhiteSpace(targetFileNameWithoutExtension);

			// With a dedicated folder, each call gets a new GUID-named subfolder, so equal target
			// names from different calls never share a path. Otherwise the file goes straight into
			// the shared temp path.
			var folder = createDedicatedTempFolder
				? new System.IO.DirectoryInfo(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "zp-image-crop-" + System.Guid.NewGuid().ToString("N")))
				: new System.IO.DirectoryInfo(System.IO.Path.GetTempPath());

			if (createDedicatedTempFolder)
			{
				folder.Create();
			}

			var targetFile = new System.IO.FileInfo(System.IO.Path.Combine(folder.FullName, targetFileNameWithoutExtension + GetPreferredOutputExtension(sourceFilePath)));
			var loader = new NorvoFen.BaseImaging.ZetaImagingLoaderSaver();

			using System.Drawing.Image sourceImage = loader.LoadImage(sourceFilePath, loadImagesWithColorProfile);
			using System.Drawing.Bitmap croppedImage = CropImage(sourceImage, targetWidth, targetHeight, cropZoom, cropPanX, cropPanY);

			// When the source is not a WebP or cannot be read as one, TryGetWebPImageInfo fails
			// and NoOption is used.
			var compressionMode = NorvoFen.RuntimeBase.Images.ProducerImageHelper.TryGetWebPImageInfo(sourceFilePath, out var webpInfo) && webpInfo.Encoding == NorvoFen.RuntimeBase.Images.ProducerImageHelper.WebPEncodingType.Lossless
				? NorvoFen.BaseImaging.ZetaImagingWebPCompressionMode.Lossless
				: NorvoFen.BaseImaging.ZetaImagingWebPCompressionMode.NoOption;
			loader.SaveResizedImage(targetFile, croppedImage, compressionMode, sourceFilePath);

			return targetFile;
		}

		internal static System.Drawing.Bitmap CropImage(System.Drawing.Image sourceImage, int targetWidth, int targetHeight, decimal cropZoom, int cropPanX, int cropPanY)
		{
			var result = new System.Drawing.Bitmap(targetWidth, targetHeight);
			// The source DPI is copied so that the cropped file keeps the same resolution
			// metadata.
			result.SetResolution(sourceImage.HorizontalResolution, sourceImage.VerticalResolution);

			using var graphics = System.Drawing.Graphics.FromImage(result);
			// The bitmap is cleared to transparent, so any area the scaled image does not reach
			// stays transparent. This can happen when the zoom is below 1.
			graphics.Clear(System.Drawing.Color.Transparent);
			graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
			graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
			graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
			graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

			// The larger ratio makes the scaled image cover both target dimensions. For example, a
			// 400x200 source and a 100x100 target give max(0.25, 0.5) = 0.5, so the image scales
			// to 200x100. With zoom 1 that leaves maxCropX = 50 and maxCropY = 0.
			var coverScale = System.Math.Max(targetWidth / (double)sourceImage.Width, targetHeight / (double)sourceImage.Height);
			var zoomScale = (double)cropZoom;
			var effectiveScale = coverScale * zoomScale;
			var scaledWidth = sourceImage.Width * effectiveScale;
			var scaledHeight = sourceImage.Height * effectiveScale;
			var maxCropX = System.Math.Max(0d, (scaledWidth - targetWidth) / 2d);
			var maxCropY = System.Math.Max(0d, (scaledHeight - targetHeight) / 2d);
			// Pan 0 centres the image, and ±100 shifts it by the full overflow. Continuing the
			// example, x = -50 + 50·pan/100: pan -100 gives x = -100 (right edge visible) and pan
			// 100 gives x = 0 (left edge visible). The pan value is not clamped.
			var x = (targetWidth - scaledWidth) / 2d + maxCropX * cropPanX / 100d;
			var y = (targetHeight - scaledHeight) / 2d + maxCropY * cropPanY / 100d;

			graphics.DrawImage(sourceImage, new System.Drawing.RectangleF((float)x, (float)y, (float)scaledWidth, (float)scaledHeight));

			return result;
		}
	}
}
