/*
 * Stores the zoom factor, crop size, crop offset and source size of a zoom-crop, and later
 * rebuilds the same request to reproduce it. CropZoom records first when CheckStore allows it,
 * then processes when WantApply allows it. Replay reads the values back through the three static
 * readers, whose keys must stay the same as those CropZoom writes. Both paths end in
 * cropImageAndSize, so a live edit and its replay make the same controller call. The stored
 * img-width and img-height are not read by replay here.
 */
using System;
using System.Drawing;
using System.Globalization;

using NorvoFen.ImageEditing.Core.Helper;
using NorvoFen.ImageEditing.Core.Special.ZoomPanBusinessLogic;
using NorvoFen.ImageEditing.Core.Store;

namespace NorvoFen.ImageEditing.Core.ImageOperations
{
    /// <summary>
    /// Zoom-and-crop operation. The work is done by ImageZoomCropOperationController; this class
    /// records and replays its parameters.
    /// </summary>
    public class CropZoomImageOperation : BaseImageOperation
    {
        public const string StaticInternalName = "cropzoom";

        public CropZoomImageOperation(StoreController storeController) : base(storeController)
        {
        }

        public override String InternalName
        {
            get { return StaticInternalName; }
        }

        public override Boolean IsDimensionChanging
        {
            get { return true; }
        }

        public override Image Replay(Image image, bool useEmbeddedColorManagement, ImageOperationStoreInformation information)
        {
            bool isWantPng;
            // The PNG hint is dropped on replay; only the image is returned.
            return cropImageAndSize(out isWantPng, image, ReadInMemoryImageZoomFactor(information), ReadInMemoryCropSize(information), ReadInMemoryImageToCropRectOffset(information), useEmbeddedColorManagement);
        }

        public override SortSuggestion SortSuggestion
        {
            get { return SortSuggestion.AllowDate; }
        }

        /// <summary>
        /// Missing keys give 0 for the width and height. A null record gives Size.Empty.
        /// </summary>
        public static Size ReadInMemoryCropSize(ImageOperationStoreInformation information)
        {
            if (information == null)
                return Size.Empty;

            return new Size(information.GetInfoInt32("in-memory-crop-width", 0), information.GetInfoInt32("in-memory-crop-height", 0));
        }

        /// <summary>
        /// Missing keys give 0 for each coordinate. A null record gives Point.Empty, which is (0,
        /// 0), the same as a record with both keys missing.
        /// </summary>
        public static Point ReadInMemoryImageToCropRectOffset(ImageOperationStoreInformation information)
        {
            return (information == null)
                ? Point.Empty
                : new Point(information.GetInfoInt32("in-memory-image-to-crop-rect-offset-x", 0),
                    information.GetInfoInt32("in-memory-image-to-crop-rect-offset-y", 0));
        }

        /// <summary>
        /// Read without a default, so a missing or null record gives a zoom factor of 0.
        /// </summary>
        public static Single ReadInMemoryImageZoomFactor(ImageOperationStoreInformation information)
        {
            // The null-conditional call avoids touching a null record, and the ?? fallback turns
            // that case into 0f. A zero factor is passed unchanged to the controller.
            return information?.GetInfoFloat("in-memory-image-zoom-factor") ?? 0f;
        }

        /// <summary>
        /// wantPng is false whenever the image is only stored and not processed.
        /// </summary>
        public Image CropZoom(out bool wantPng, Image image, float inMemoryImageZoomFactor, Size inMemoryCropSize, Point inMemoryImageToCropRectOffset, ImageOperationApplyStoreBehaviour storeOperation, bool useEmbeddedColorManagement)
        {
            //-----------------auf Historie setzen-------------------
            if (CheckStore(storeOperation))
            {
                // The zoom factor is written with the invariant culture, so it round-trips
                // regardless of the server locale.
                LastStoredOperation = StoreController.StoreImageOperation(new ImageOperationStoreInformation() {Operation = this}
                    .AddInfo("in-memory-crop-width", inMemoryCropSize.Width.ToString(CultureInfo.InvariantCulture))
                    .AddInfo("in-memory-crop-height", inMemoryCropSize.Height.ToString(CultureInfo.InvariantCulture))
                    .AddInfo("in-memory-image-to-crop-rect-offset-x", inMemoryImageToCropRectOffset.X.ToString(CultureInfo.InvariantCulture))
                    .AddInfo("in-memory-image-to-crop-rect-offset-y", inMemoryImageToCropRectOffset.Y.ToString(CultureInfo.InvariantCulture))
                    .AddInfo("in-memory-image-zoom-factor", inMemoryImageZoomFactor.ToString(CultureInfo.InvariantCulture))
                    .AddInfo("img-width", image.Width.ToString(CultureInfo.InvariantCulture))
                    .AddInfo("img-height", image.Height.ToString(CultureInfo.InvariantCulture))
                );
            }
            //-----------------Bildoperation ausführen-------------------
            if (WantApply(storeOperation))
            {
                // When both storing and applying are requested, the record is written above before
                // this processing runs. wantPng then comes from the controller's result.
                return cropImageAndSize(out wantPng, image, inMemoryImageZoomFactor, inMemoryCropSize, inMemoryImageToCropRectOffset, useEmbeddedColorManagement);
            }
            // An out parameter must be assigned on every path, so the store-only branch sets it
            // before returning the untouched input.
            wantPng = false;
            return image;
        }

        /// <summary>
        /// Shared by Replay and CropZoom. It unpacks the controller's result into the returned
        /// image and the PNG flag, so neither caller reads the result object directly.
        /// </summary>
        private static Image cropImageAndSize(out bool wantPng, Image image, Single inMemoryImageZoomFactor, Size inMemoryCropSize, Point inMemoryImageToCropRectOffset, bool useEmbeddedColorManagement)
        {
            // The four parameters map one-to-one onto the request object. Colour management is
            // passed beside it rather than inside it.
            var imageZoomCropOperationResult = ImageZoomCropOperationController.ZoomCropImage(new ImageZoomCropOperationInformation()
            {
                InMemoryContentImage = image,
                InMemoryImageZoomFactor = inMemoryImageZoomFactor,
                InMemoryCropSize = inMemoryCropSize,
                InMemoryImageToCropRectOffset = inMemoryImageToCropRectOffset
            }, useEmbeddedColorManagement);
            // The flag is taken from the controller, not decided here. Replay discards it and
            // CropZoom hands it to its caller.
            wantPng = imageZoomCropOperationResult.WantPng;
            return imageZoomCropOperationResult.Image;
        }
    }
}
