// Missing class of this part, written from its callers: saving of scaled images and the choice of their compression.
using System.Drawing;
using System.IO;
using NorvoFen.BaseImaging;
using NorvoFen.RuntimeBase.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images
{
	public static class ImageAssetHelper
	{
		/// <summary>
		/// Saves a scaled or edited image in the format of the destination's extension, as a resized version of
		/// the source file; the compression is handed on for WebP output.
		/// </summary>
		public static void CheckSaveImage(WebProject webProject, Image image, FileInfo destinationFilePath, ImageCompressionType compression, FileInfo sourceFilePath)
		{
			destinationFilePath.Directory?.Create();
			new ZetaImagingLoaderSaver().SaveResizedImage(destinationFilePath, image, toWebPMode(compression), sourceFilePath);
		}

		/// <summary>
		/// The compression of an imported image: the asset's own, unless it has none and the source is a WebP file,
		/// whose lossy or lossless encoding is kept.
		/// </summary>
		public static ImageCompressionType ResolveImportedImageCompression(ImageCompressionType compression, FileInfo sourceFilePath)
		{
			if (compression != ImageCompressionType.None || sourceFilePath == null) return compression;

			return ProducerImageHelper.TryGetWebPImageInfo(sourceFilePath, out var info)
				? ResolveContentCopyCompression(compression, info.Encoding)
				: compression;
		}

		/// <summary>
		/// The compression of a content copy: the asset's own, else that of the WebP source's encoding.
		/// </summary>
		public static ImageCompressionType ResolveContentCopyCompression(ImageCompressionType compression, ProducerImageHelper.WebPEncodingType sourceEncoding)
		{
			if (compression != ImageCompressionType.None) return compression;

			return sourceEncoding switch
			{
				ProducerImageHelper.WebPEncodingType.Lossy => ImageCompressionType.Lossy,
				ProducerImageHelper.WebPEncodingType.Lossless => ImageCompressionType.Lossless,
				_ => ImageCompressionType.None,
			};
		}

		private static ZetaImagingWebPCompressionMode toWebPMode(ImageCompressionType compression) =>
			compression switch
			{
				ImageCompressionType.Lossless => ZetaImagingWebPCompressionMode.Lossless,
				ImageCompressionType.Lossy => ZetaImagingWebPCompressionMode.Lossy,
				_ => ZetaImagingWebPCompressionMode.NoOption,
			};
	}
}
