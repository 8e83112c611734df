/*
 * Shrinks and crops the images of a sliding page header article to the header size set for the
 * project. ScaleOrCrop checks the article, reads the target size and the header-count entry, and
 * passes each header-image-N asset to scaleOrCropOneImage. That method computes a zoom factor, a
 * crop size and a crop offset, crop-zooms the original file in memory and saves the result as the
 * working copy. MakeHeaderScaleInfosFromAttributes fills the vertical alignments that
 * calculateCropLocation reads.
 */
using System;
using System.Drawing;
using System.Linq;
using ZetaLongPaths;
using NorvoFen.ImageEditing.Core.Store;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.ImageEditing.Core;
using NorvoFen.ImageEditing.Core.ImageOperations;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.Header
{
    /// <summary>
    /// This object is stateless.
    /// </summary>
    public static class HeaderArticleImageScalingController
    {
        /// <summary>
        /// Throws for an article that is not a sliding page header or is not a normal or entail
        /// root article. A target width of zero or less changes nothing.
        /// </summary>
        public static void ScaleOrCrop(WebArticle headerArticle, HeaderArticleImageScalingInformation information)
        {
            if (headerArticle.EditorType != ArticleEditorType.SlidingPageHeader)
            {
                throw new ArgumentOutOfRangeException("EditorType", headerArticle.EditorType, "Falscher Editor-Typ.");
            }

            if (!headerArticle.IsNormalOrEntailRootArticle)
            {
                throw new ArgumentOutOfRangeException("IsNormalOrEntailRootArticle", headerArticle.IsNormalOrEntailRootArticle, "Artikel muss Root- oder normaler Artikel sein.");
            }

            Size maxSize = getHeaderImageMaxSize(headerArticle.WebProject);
            if (maxSize.Width <= 0)
            {
                return; // keine Vorgaben von Location-Ebene
            }

            int imageCount = Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToInt32(headerArticle.Values["header-count"]);
            // Image slots run from 1 to header-count; empty slots and IDs with no asset are
            // skipped.
            for (int index = 1; index <= imageCount; index++)
            {
                object imageObjectIdObj = headerArticle.Values[string.Format("header-image-{0}", index)];
                if (imageObjectIdObj != null)
                {
                    WebImageAsset imageAsset = headerArticle.WebProject.AssetManager.GetImageAssetByObjectIDLazy(imageObjectIdObj.ToString());
                    if (imageAsset != null)
                    {
                        scaleOrCropOneImage(imageAsset, information, maxSize, index);
                    }
                }
            }
        }


        private static Size getHeaderImageMaxSize(Webbing.Projects.WebProject webProject)
        {
            Size imageSize = LayoutReadWriteImageHelper.LookupImageDimensions(webProject, "header-image-width", "header-image-height");
            return imageSize;
        }


        /// <summary>
        /// Leaves the image alone when it already fits in both dimensions. Otherwise it writes the
        /// cropped and zoomed original to the working-copy path and replaces the asset's
        /// transformations XML with the operations the store controller recorded.
        /// </summary>
        private static void scaleOrCropOneImage(WebImageAsset imageAsset, HeaderArticleImageScalingInformation information, Size newSize, int imageIndex)
        {
            Size currentSize = imageAsset.GetImageSizeInPixel(OutputFlavor.Preview, ImageFileVersion.Original);
            if (currentSize.Width <= newSize.Width && currentSize.Height <= newSize.Height)
            {
                return; // Bild ist schon klein genug
            }

            // erstes Zoomen das wohl notwendig ist
            float inMemoryImageZoomFactor = calcInMemoryImageZoomFactor(currentSize, newSize);

            // Crop-Size
            SizeF cropSize = calculateCropSize(inMemoryImageZoomFactor, currentSize, newSize);

            // Crop-Location
            PointF cropLocation = calculateCropLocation(cropSize, inMemoryImageZoomFactor, currentSize, information, imageIndex);
            
            // 
            // proceed
            //
            using (Image image = ImageHelper.LoadImage(imageAsset.GetFilePath(ImageFileVersion.Original)))
            {
                StoreController storeController = new StoreController();
                bool savedImageIsNewFile;
                using (Image newImage = new CropZoomImageOperation(storeController).CropZoom(out savedImageIsNewFile, image, inMemoryImageZoomFactor, Size.Round(cropSize), Point.Round(cropLocation), ImageOperationApplyStoreBehaviour.NeverStore))
                {
                    string savePath = imageAsset.GetFilePath(ImageFileVersion.WorkingCopy);
                    if (savedImageIsNewFile)
                    {
                        if (savePath.EndsWithNoCase(".png") == false) // .png ist randbedingt kompatibel zu allen
                        {
                            // The extension and the asset's working-copy file name are changed
                            // before saving, so the asset names the file that is actually written.
                            savePath = ZetaLongPaths.ZlpPathHelper.ChangeExtension(savePath, ".png");
                            string fileName = ZetaLongPaths.ZlpPathHelper.GetFileNameFromFilePath(savePath);
                            imageAsset.SetFileName(ImageFileVersion.WorkingCopy, fileName);
                        }
                    }
                    ImageHelper.SaveImage(newImage, savePath);
                    imageAsset.TransformationsXml = storeController.GetAllStoredImageOperationsXml();
                }
            }
        }

        /// <summary>
        /// Das Bild im Handspeicher wird einmal so skaliert, dass es 
        /// mindestens in eine Dimension der gewüschten Anzeigegröße passt.
        /// Der anschließende Rahmenausschnitt arbeitet dann mit nur noch 
        /// dem eingezoomten Bild.
        /// </summary>
        private static float calcInMemoryImageZoomFactor(Size currentSize, Size newSize)
        {
            // Example: an original of 2000 by 1000 with a target of 1000 by 300 gives factorW 0.5
            // and factorH 0.3.
            float factorW = (float)newSize.Width / currentSize.Width;
            float factorH = (float)newSize.Height / currentSize.Height;

            const float MinZoomFactor = 0.1f;
            const float MaxZoomFactor = 1f;
            // Taking the larger factor makes the zoomed image cover the target in both dimensions
            // unless the cap of 1 applies, and that cap means the image is never enlarged. In the
            // example the factor is 0.5, which gives a 1000 by 500 image.
            float zoomFactor = Math.Max(MinZoomFactor, Math.Min(MaxZoomFactor, Math.Max(factorW, factorH)));

            return zoomFactor;
        }


        private static SizeF calculateCropSize(float zoomFactor, Size currentSize, Size newSize)
        {
            // Each dimension of the zoomed image is capped by the target, so the example gives
            // 1000 by 300. An original of 800 by 1000 gets factor 1 and a crop of 800 by 300,
            // narrower than the target.
            SizeF cropSizeBeforeClip = new SizeF(currentSize.Width * zoomFactor, currentSize.Height * zoomFactor);
            SizeF cropSize = new SizeF(newSize.Width, newSize.Height);
            float width = Math.Min(cropSizeBeforeClip.Width, cropSize.Width);
            float height = Math.Min(cropSizeBeforeClip.Height, cropSize.Height);

            return new SizeF(width, height);
        }


        /// <summary>
        /// The horizontal offset is always centred. The vertical one follows the per-image or
        /// global alignment, and falls back to Center when information or its model is null.
        /// </summary>
        private static PointF calculateCropLocation(SizeF cropSize, float inMemoryImageZoomFactor, Size currentSize, HeaderArticleImageScalingInformation information, int imageIndex)
        {
            SizeF size = new SizeF(currentSize.Width * inMemoryImageZoomFactor, currentSize.Height * inMemoryImageZoomFactor);
            float width = cropSize.Width;
            float height = cropSize.Height;
            // The overhang is split evenly; it is zero in the example because the crop is as wide
            // as the zoomed image.
            float x = Math.Max(0f, size.Width - width) / 2f;
            float y;
            switch (information?.HeaderScaleModel?.GetVerticalAlignmentForIndex(imageIndex) ?? HeaderCropRectAlignment.Center)
            {
                case HeaderCropRectAlignment.Near:
                    y = 0.0f;
                    break;
                case HeaderCropRectAlignment.Center:
                    // In the example, (500 - 300) / 2 = 100.
                    y = Math.Max(0.0f, size.Height - height) / 2f;
                    break;
                case HeaderCropRectAlignment.Far:
                    y = Math.Max(0.0f, size.Height - height);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            // Both offsets are returned negated; the centred example gives (0, -100).
            return new PointF(-x, -y);
        }


        /// <summary>
        /// Sets the global alignment from the header-image-crop-valign attribute, with Center as
        /// the fallback, then stores one entry for each attribute named header-image-crop-valign-N.
        /// </summary>
        public static void MakeHeaderScaleInfosFromAttributes(Webbing.Projects.WebProject project, BranchesContentImportExport.Branches.BranchContentImportInformation information)
        {
            information.HeaderArticleImageScalingInformation.HeaderScaleModel.GlobalVerticalAlignment = Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToEnum(
                project.AttributeManager.GetAttributeValueByName("header-image-crop-valign"),
                HeaderCropRectAlignment.Center);

            const string key = "header-image-crop-valign-{0}";
            string keyWithoutIndex = key.Replace("{0}", string.Empty);
            // The trailing dash keeps the global attribute out of this selection. Example:
            // header-image-crop-valign-2 with value Far stores Far under index 2, and a later
            // attribute with the same index overwrites it.
            var selectedAttributes = project.AttributeManager.GetAttributes().Where(a => a.Name.StartsWithNoCase(keyWithoutIndex));
            foreach (var attribute in selectedAttributes)
            {
                HeaderCropRectAlignment alignment = Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToEnum(attribute.Value, HeaderCropRectAlignment.Center);
                int index = Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToInt32(attribute.Name.Replace(keyWithoutIndex, string.Empty));
                information.HeaderArticleImageScalingInformation.HeaderScaleModel.PerImageVerticalAlignment[index] = alignment;
            }
        }
    }
}
