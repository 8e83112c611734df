/*
 * Shrinks and crops the original images of a sliding page header article so that each fits the
 * header size set for the project. It also reads per-image vertical crop alignments from project
 * attributes. ScaleOrCrop walks the header image slots, resolves each asset and hands it to
 * scaleOrCropOneImage. That method computes a zoom factor, a crop size and a crop location, runs a
 * crop-zoom on the loaded original, saves the result as the working copy and records the
 * operations in TransformationsXml. calculateCropLocation reads the alignments that
 * MakeHeaderScaleInfosFromAttributes stores in the same information object.
 */
using System;
using System.Drawing;
using System.Linq;

using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;

using ZetaShortPaths;

using NorvoFen.ImageEditing.Core.ImageOperations;
using NorvoFen.ImageEditing.Core.Store;

using NorvoFen.BaseImaging;
using System.IO;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using Ralvenor.VoyagerLibrary.Tools.Imaging;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
 
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.Header
{
	public static class HeaderArticleImageScalingController
	{
		public static void ScaleOrCrop(
			WebArticle headerArticle,
			HeaderArticleImageScalingInformation information)
		{
			if (headerArticle.EditorType != ArticleEditorType.SlidingPageHeader)
			{
				throw new ArgumentOutOfRangeException("EditorType", headerArticle.EditorType, "Falscher Editor-Typ.");
			}
			if (headerArticle.IsSymlink)
			{
				throw new ArgumentOutOfRangeException("IsSymlink", headerArticle.IsSymlink, "Artikel muss ein normaler Artikel sein, kein verknüpfter Artikel.");
			}

			var maxSize = getHeaderImageMaxSize(headerArticle.WebProject);
			// A configured width of zero or less ends the method before any image is touched.
			if (maxSize.Width <= 0)
			{
				return;
			}

			int headerImageCount = ConvertHelper.ToInt32(headerArticle.Values["header-count"]);

			// Slots are numbered from 1 to header-count inclusive. A slot with no object ID, or
			// whose asset cannot be found, is skipped.
			for (int headerImageIndex = 1; headerImageIndex <= headerImageCount; headerImageIndex++)
			{
				object objectId = headerArticle.Values[string.Format("header-image-{0}", headerImageIndex)];
				if (objectId == null)
				{
					continue;
				}

				WebImageAsset imageAsset = headerArticle.WebProject.AssetManager.GetImageAssetByObjectIDLazy(objectId.ToString());
				if (imageAsset == null)
				{
					continue;
				}

				scaleOrCropOneImage(
					imageAsset,
					information,
					maxSize,
					headerImageIndex);
			}
		}


		private static Size getHeaderImageMaxSize(WebProject webProject)
		{
			return LayoutReadWriteImageHelper.LookupImageDimensions(webProject, "header-image-width", "header-image-height");
		}


		private static void scaleOrCropOneImage(
			WebImageAsset imageAsset,
			HeaderArticleImageScalingInformation information,
			Size newSize,
			int imageIndex)
		{
			// SVG images, and assets whose CanProcessWebPImage is false, are left unchanged.
			if (imageAsset.IsSvgImage)
			{
				return;
			}
			if (imageAsset.CanProcessWebPImage == false)
			{
				return;
			}

			Size imageSize = imageAsset.GetImageSizeInPixel(OutputFlavor.Preview, ImageFileVersion.Original);

			// An image within the limit in both dimensions is not touched. An image over the limit
			// in only one dimension is still processed.
			if (imageSize.Width <= newSize.Width && imageSize.Height <= newSize.Height)
			{
				return;
			}
			
			// Example: a 2000x1000 original with a 1000x300 limit gives ratios 0.5 and 0.3, so the
			// zoom is 0.5 and the zoomed image is 1000x500. The crop is 1000x300, and a centered
			// crop starts at (0, -100).
			float zoomFactor = calcInMemoryImageZoomFactor(imageSize, newSize);
			SizeF cropSize = calculateCropSize(zoomFactor, imageSize, newSize);
			PointF cropLocation = calculateCropLocation(cropSize, zoomFactor, imageSize, information, imageIndex);
			
			using (System.Drawing.Image image = new ZetaImagingLoaderSaver().LoadImage(
				new FileInfo(imageAsset.GetFilePath(ImageFileVersion.Original)),
				imageAsset.WebProject.SettingsImages.LoadImagesWithColorProfile,
				null))
			{

				StoreController store = new StoreController();
				bool hasTransparency;
				// The fresh StoreController collects the operations run with ApplyStoreReset, and
				// its stored XML is copied to the asset after saving.
				using (var temp = new CropZoomImageOperation(store).CropZoom(
					out hasTransparency,
					image,
					zoomFactor,
					Size.Round(cropSize),
					Point.Round(cropLocation),
					ImageOperationApplyStoreBehaviour.ApplyStoreReset,
					imageAsset.WebProject.SettingsImages.LoadImagesWithColorProfile))
				{
					string sourceFilePath;
					sourceFilePath = imageAsset.GetFilePath(ImageFileVersion.WorkingCopy);
					// When the result has transparency and the working copy is not a PNG, the path
					// gets a .png extension. The asset's working copy file name is updated to
					// match before saving.
					if (hasTransparency &&
						sourceFilePath.EndsWithNoCase(".png") == false)
					{
						sourceFilePath = ZspPathHelper.ChangeExtension(sourceFilePath, ".png");

						imageAsset.SetFileName(
							ImageFileVersion.WorkingCopy,
							ZspPathHelper.GetFileNameFromFilePath(sourceFilePath));
					}

					// The compression mode is lossless only when the asset's Compression is
					// Lossless, and lossy otherwise.
					new ZetaImagingLoaderSaver().SaveResizedImage(
						new FileInfo(sourceFilePath),
						temp,
						imageAsset.Compression == ImageCompressionType.Lossless ? ZetaImagingWebPCompressionMode.Lossless : ZetaImagingWebPCompressionMode.Lossy,
						new FileInfo(imageAsset.GetFilePath(ImageFileVersion.Original)));

					imageAsset.TransformationsXml = store.GetAllStoredImageOperationsXml();
				}
			}
		}


		private static float calcInMemoryImageZoomFactor(Size currentSize, Size newSize)
		{
			float zoomFactorWidth = ((float)(newSize.Width)) / currentSize.Width;
			float zoomFactorHeight = ((float)(newSize.Height)) / currentSize.Height;
			// The larger ratio makes the zoomed image at least as large as the limit in both
			// dimensions whenever that ratio is below 1. The result is capped at 1, so images are
			// never enlarged, and it is floored at 0.1.
			return Math.Max(0.1f, Math.Min(1, Math.Max(zoomFactorWidth, zoomFactorHeight)));
		}


		private static SizeF calculateCropSize(
			float zoomFactor,
			Size currentSize, 
			Size newSize)
		{
			// Zoom
			SizeF zoomedImageSize = new SizeF(
				(currentSize.Width * zoomFactor),
				(currentSize.Height * zoomFactor));

			// Neue Bildgrösse
			SizeF newImageSize = new SizeF(newSize.Width, newSize.Height);
			
			// Crop-Grösse
			float cropWidth = Math.Min(zoomedImageSize.Width, newImageSize.Width);
			// Each crop dimension is the smaller of the zoomed size and the limit, so the crop
			// never exceeds either one.
			float cropHeight = Math.Min(zoomedImageSize.Height, newImageSize.Height);

			SizeF cropSize = new SizeF(cropWidth, cropHeight);
			return cropSize;
		}


		/// <summary>
		/// Ausschnittposition berechnen.
		/// Zum Zeitpunkt des Aufrufs liegt das neue Bild schon gezoomt im Speicher.
		/// Deswegen muss die Grösse des "Original"-Bildes mit zoomFactor multipliziert werden,
		/// um die Grösse des gezoomten Bilds im Speicher zu erhalten.
		/// </summary>
		/// <param name="cropSize">Grösse der Ausschnittregion.</param>
		/// <param name="inMemoryImageZoomFactor">Zoomfaktor.</param>
		/// <param name="currentSize">Grösse des Ausgangsbilds.</param>
		/// <param name="information">Ausrichtungs-Einstellungen.</param>
		/// <param name="imageIndex">Bild-Index.</param>
		/// <returns>Startposition der Ausschnittregion.</returns>
		private static PointF calculateCropLocation(
			SizeF cropSize,
			float inMemoryImageZoomFactor,
			Size currentSize,
			HeaderArticleImageScalingInformation information,
			int imageIndex)
		{
			// Bildgrösse für den Ausschnittsort
			SizeF inMemoryImageSize = new SizeF(
				(float)(currentSize.Width * inMemoryImageZoomFactor),
				(float)(currentSize.Height * inMemoryImageZoomFactor));

			// Crop-Grösse
			float cropWidth = cropSize.Width;
			float cropHeight = cropSize.Height;

			// Ausrichtung horizontal 
			float x = Math.Max(0.0f, inMemoryImageSize.Width - cropWidth) / 2;

			// Ausrichtung vertikal 
			float y;
			// A null information object or a null scale model falls back to Center. Any value
			// other than Near, Center or Far throws.
			switch (information?.HeaderScaleModel?.GetVerticalAlignmentForIndex(imageIndex) ?? HeaderCropRectAlignment.Center)
			{
				case HeaderCropRectAlignment.Near:
					y = 0;
					break;
				case HeaderCropRectAlignment.Center:
					y = Math.Max(0.0f, inMemoryImageSize.Height - cropHeight) / 2;
					break;
				case HeaderCropRectAlignment.Far:
					y = Math.Max(0.0f, inMemoryImageSize.Height - cropHeight);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}

			// Startpunkt der Ausschnittregion
			PointF result = new PointF(-x, -y);
			return result;
		}


		public static void MakeHeaderScaleInfosFromAttributes(WebProject project, HeaderArticleImageScalingInformation information)
		{
			// The global alignment comes from the attribute that has no index suffix, with Center
			// passed as the conversion default.
			information.HeaderScaleModel.GlobalVerticalAlignment = ConvertHelper.ToEnum(project.AttributeManager.GetAttributeValueByName("header-image-crop-valign"), HeaderCropRectAlignment.Center);

			// Removing the placeholder leaves the prefix header-image-crop-valign- with its
			// trailing dash, so the global attribute itself does not match.
			string key = "header-image-crop-valign-{0}".Replace("{0}", string.Empty);
			foreach (WebAttribute attValign in project.AttributeManager.GetAttributes().Where(a => a.Name.StartsWithNoCase(key)))
			{
				var alignment = ConvertHelper.ToEnum(attValign.Value, HeaderCropRectAlignment.Center);
				// The index is whatever remains of the name once the prefix is removed. For
				// example, header-image-crop-valign-3 stores its alignment under index 3.
				int headerIndex = ConvertHelper.ToInt32(attValign.Name.Replace(key, string.Empty));
				information.HeaderScaleModel.PerImageVerticalAlignment[headerIndex] = alignment;
			}
		}
	}
}
