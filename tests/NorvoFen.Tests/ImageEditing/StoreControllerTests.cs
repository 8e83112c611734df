using System.Drawing;
using NorvoFen.ImageEditing.Core.ImageOperations;
using NorvoFen.ImageEditing.Core.Special.ZoomPanBusinessLogic;
using NorvoFen.ImageEditing.Core.Store;
using Xunit;

namespace NorvoFen.Tests.ImageEditing
{
    public class StoreControllerTests
    {
        [Fact]
        public void HistorySavedAsXmlReplaysToTheSameImage()
        {
            using var original = TestImage.Load();
            var controller = new StoreController();
            const ImageOperationApplyStoreBehaviour both = ImageOperationApplyStoreBehaviour.ApplyAndStore;
            var image = new ResizeImageOperation(controller).Resize(original, 40, 30, both, false);
            image = new RotateImageOperation(controller).Rotate(image, 90, both);
            image = new BrightnessImageOperation(controller).SetBrightness(image, 20, both);
            image = new SharpenImageOperation(controller).Sharpen(image, 60, both);
            image = new FilterImageOperation(controller).Apply(image, FilterImageOperation.AllAvailableFilters[4], both, false);

            var xml = controller.GetAllStoredImageOperationsXml();
            var loaded = new StoreController();
            loaded.SetAllStoredImageOperationsXml(xml);

            Assert.Equal(xml, loaded.GetAllStoredImageOperationsXml());
            Assert.Equal(5, loaded.GetAllStoredImageOperations().Length);
            using var replayed = loaded.ReplayStoredImageOperations(original, false);
            Assert.Equal(new Size(30, 40), replayed.Size);
            Assert.Equal(TestImage.Pixels(image), TestImage.Pixels(replayed));
        }

        [Fact]
        public void LaterEntryOfATypeWinsAndUnknownNamesAreSkipped()
        {
            using var original = TestImage.Load();
            var controller = new StoreController();
            var resize = new ResizeImageOperation(controller);
            resize.Resize(original, 10, 10, ImageOperationApplyStoreBehaviour.StoreOnly, false);
            resize.Resize(original, 32, 24, ImageOperationApplyStoreBehaviour.StoreOnly, false);
            var xml = controller.GetAllStoredImageOperationsXml().Replace("<infos>", "<infos><info name=\"emboss\" date=\"1\" />");

            var loaded = StoreController.DeserializeFromXml(xml);

            var single = Assert.Single(loaded);
            Assert.Equal(new Size(32, 24), ResizeImageOperation.ReadSize(single));
            using var replayed = new StoreController().SetAllStoredImageOperations(loaded).ReplayStoredImageOperations(original, false);
            Assert.Equal(new Size(32, 24), replayed.Size);
        }

        [Fact]
        public void ZoomCropCutsTheZoomedImageAndRecordsAReplayableCrop()
        {
            using var original = TestImage.Load(100, 80);

            var result = ImageZoomCropOperationController.ZoomCropImage(new ImageZoomCropOperationInformation
            {
                InMemoryContentImage = original,
                InMemoryImageZoomFactor = 0.5f,
                InMemoryCropSize = new Size(30, 20),
                InMemoryImageToCropRectOffset = new Point(-10, -5),
            }, false);

            Assert.Equal(new Size(30, 20), result.Image.Size);
            Assert.False(result.WantPng);
            // The crop's top-left pixel is the zoomed image's pixel (10, 5), i.e. about (20, 10)
            // of the original: red ≈ 20·255/100, green ≈ 10·255/80.
            var pixel = ((Bitmap)result.Image).GetPixel(0, 0);
            Assert.InRange(pixel.R, 40, 62);
            Assert.InRange(pixel.G, 24, 40);
            var store = new StoreController();
            store.SetAllStoredImageOperationsXml(result.TransformationXml);
            using var replayed = store.ReplayStoredImageOperations(original, false);
            Assert.Equal(TestImage.Pixels(result.Image), TestImage.Pixels(replayed));

            // A zoomed image smaller than the crop leaves transparent room and asks for PNG. The
            // input is another operation's output (a new bitmap, 0 dpi under Mono).
            using var rotated = new RotateImageOperation(new StoreController()).Rotate(original, 180, ImageOperationApplyStoreBehaviour.ApplyOnly);
            var small = ImageZoomCropOperationController.ZoomCropImage(new ImageZoomCropOperationInformation
            {
                InMemoryContentImage = rotated,
                InMemoryImageZoomFactor = 0.2f,
                InMemoryCropSize = new Size(30, 20),
                InMemoryImageToCropRectOffset = Point.Empty,
            }, false);
            Assert.True(small.WantPng);
            Assert.Equal(0, ((Bitmap)small.Image).GetPixel(25, 18).A);
            Assert.Equal(255, ((Bitmap)small.Image).GetPixel(5, 5).A);
        }
    }
}
