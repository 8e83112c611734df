/*
 * Turns a zoom factor, crop size and offset into a cropped image, plus an XML description of the
 * same transformation. The image comes from the scaler, working on the zoomed size and a
 * border-protection value derived from the crop rectangle. The XML is produced separately: the
 * same crop-zoom is recorded into a fresh StoreController and then serialized. WantPng reports
 * whether the zoomed image fails to cover the crop area.
 */
using System.Drawing;
using NorvoFen.BaseImaging;
using NorvoFen.ImageEditing.Core.ImageOperations;
using NorvoFen.ImageEditing.Core.Store;

namespace NorvoFen.ImageEditing.Core.Special.ZoomPanBusinessLogic
{
  public static class ImageZoomCropOperationController
  {
    public static ImageZoomCropOperationResult ZoomCropImage(ImageZoomCropOperationInformation info, bool useEmbeddedColorManagement)
    {
      var result = new ImageZoomCropOperationResult();

      // The int casts truncate, so 333 × 0.5 = 166.5 becomes 166 before RoundTolerant gets it
      // together with the crop size and a tolerance argument of 1.
      var MyZoomedImageSize = RoundingHelper.RoundTolerant(new Size(
                                                             (int)(info.InMemoryContentImage.Width * info.InMemoryImageZoomFactor),
                                                             (int)(info.InMemoryContentImage.Height * info.InMemoryImageZoomFactor)),
                                                           info.InMemoryCropSize,
                                                           1);

      var MyResultWidthTooSmall = MyZoomedImageSize.Width < info.InMemoryCropSize.Width;
      var MyResultHeightTooSmall = MyZoomedImageSize.Height < info.InMemoryCropSize.Height;
      // Either axis is enough: a zoomed width of 400 against a crop width of 500 sets WantPng even
      // when the height covers the crop.
      result.WantPng = MyResultWidthTooSmall || MyResultHeightTooSmall;

      // Negating the offset gives the crop origin: an offset of (-50, -20) yields a crop rectangle
      // starting at (50, 20).
      var MyCropRect = new Rectangle(-info.InMemoryImageToCropRectOffset.X,
                                     -info.InMemoryImageToCropRectOffset.Y,
                                     info.InMemoryCropSize.Width,
                                     info.InMemoryCropSize.Height);

      var MyImageBorderProtection = ImageZoomHelper.CalculatBorderProtection(MyCropRect, MyZoomedImageSize);

      result.Image = new ZetaImagingScaler().ZoomAndCropAndSizeImage(info.InMemoryContentImage,
                                                              info.InMemoryImageZoomFactor,
                                                              MyImageBorderProtection,
                                                              MyCropRect,
                                                              ZetaImagingFuncUsageInformation.Default,
                                                              useEmbeddedColorManagement);

      // The crop-zoom is run with StoreOnly against a throwaway controller and its output image is
      // discarded, so only the recorded operation survives, as XML.
      result.TransformationXml = calculateStoreInformation(info, useEmbeddedColorManagement);

      return result;
    }

    private static string calculateStoreInformation(ImageZoomCropOperationInformation info, bool useEmbeddedColorManagement)
    {
      var controller = new StoreController();
      var operation = new CropZoomImageOperation(controller);

      operation.CropZoom(out _, info.InMemoryContentImage, info.InMemoryImageZoomFactor, info.InMemoryCropSize, info.InMemoryImageToCropRectOffset, ImageOperationApplyStoreBehaviour.StoreOnly, useEmbeddedColorManagement);

      return controller.GetAllStoredImageOperationsXml();
    }
  }
}
