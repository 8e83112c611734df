using System.Drawing;
using System.Linq;
using NorvoFen.ImageEditing.Core.ImageOperations;
using NorvoFen.ImageEditing.Core.Store;
using Xunit;

namespace NorvoFen.Tests.ImageEditing
{
    public class ImageOperationTests
    {
        /// <summary>
        /// Each family is created by its stored name, applied and recorded with ApplyAndStore.
        /// </summary>
        [Theory]
        [InlineData("crop", 20, 10)]
        [InlineData("cropzoom", 20, 15)]
        [InlineData("contrast", 64, 48)]
        [InlineData("brightness", 64, 48)]
        [InlineData("filter", 64, 48)]
        [InlineData("frame", 64, 48)]
        [InlineData("resize", 20, 15)]
        [InlineData("rotate", 48, 64)]
        [InlineData("sharpen", 64, 48)]
        public void ApplyAndStoreChangesTheImageAndRecordsIt(string name, int width, int height)
        {
            using var image = TestImage.Load();
            var before = TestImage.Pixels(image);
            var controller = new StoreController();
            var operation = ImageOperationFactory.Create(name, controller);
            const ImageOperationApplyStoreBehaviour both = ImageOperationApplyStoreBehaviour.ApplyAndStore;

            var result = operation switch
            {
                CropImageOperation crop => crop.Crop(image, new Rectangle(5, 5, 20, 10), CropImageOperation.CropType.Rectangle, both),
                CropZoomImageOperation cropZoom => cropZoom.CropZoom(out _, image, 0.5f, new Size(20, 15), Point.Empty, both, false),
                ContrastImageOperation contrast => contrast.SetContrast(image, 150, both),
                BrightnessImageOperation brightness => brightness.SetBrightness(image, 20, both),
                FilterImageOperation filter => filter.Apply(image, FilterImageOperation.AllAvailableFilters.First(f => f.InternalName == "sepia"), both, false),
                // Frames draw into the image they are given, so they get a copy.
                FrameImageOperation frame => frame.Combine(out _, (Image)image.Clone(), FrameImageOperation.AllAvailableFrames.First(f => f.InternalName == "frame_alphaborders"), both),
                ResizeImageOperation resize => resize.Resize(image, 20, 15, both, false),
                RotateImageOperation rotate => rotate.Rotate(image, 90, both),
                SharpenImageOperation sharpen => sharpen.Sharpen(image, 80, both),
                _ => null,
            };

            Assert.Equal(new Size(width, height), result.Size);
            if (result.Size == image.Size)
                Assert.NotEqual(before, TestImage.Pixels(result));
            Assert.Equal(before, TestImage.Pixels(image));
            var stored = Assert.Single(controller.GetAllStoredImageOperations());
            Assert.Same(operation, stored.Operation);
            Assert.Same(stored, operation.LastStoredOperation);
            Assert.Equal("64", stored.GetInfo("img-width"));
        }

        [Fact]
        public void RecordOnlyOperationsLeaveTheImageAlone()
        {
            using var image = TestImage.Load();
            var controller = new StoreController();

            var focus = (FocusPointImageOperation)ImageOperationFactory.Create("focuspoint", controller);
            Assert.Same(image, focus.SetFocusPoint(image, new PointF(30.7f, 70f), ImageOperationApplyStoreBehaviour.ApplyAndStore));
            Assert.Equal(new Point(30, 70), FocusPointImageOperation.ReadInMemoryFocusPointPercentage(controller.FindInformation(typeof(FocusPointImageOperation))));

            foreach (var name in new[] { "shadow", "text" })
                Assert.Same(image, ImageOperationFactory.Create(name, controller).Replay(image, false, new ImageOperationStoreInformation()));
        }

        [Fact]
        public void ApplyStoreBehavioursDecideWhatIsAppliedAndWhatIsKept()
        {
            using var image = TestImage.Load();
            var controller = new StoreController();
            var brightness = new BrightnessImageOperation(controller);

            using (var applied = brightness.SetBrightness(image, 20, ImageOperationApplyStoreBehaviour.NeverStore))
                Assert.NotSame(image, applied);
            Assert.Empty(controller.GetAllStoredImageOperations());

            Assert.Same(image, brightness.SetBrightness(image, 20, ImageOperationApplyStoreBehaviour.StoreAndDoNotApply));
            Assert.Single(controller.GetAllStoredImageOperations());

            // The reset behaviours drop what was stored before: RemoveAndStoreAll only records,
            // ApplyStoreReset also applies.
            Assert.Same(image, new ResizeImageOperation(controller).Resize(image, 20, 15, ImageOperationApplyStoreBehaviour.RemoveAndStoreAll, false));
            Assert.Equal("resize", Assert.Single(controller.GetAllStoredImageOperations()).Operation.InternalName);

            using (var zoomed = new CropZoomImageOperation(controller).CropZoom(out _, image, 0.5f, new Size(20, 15), Point.Empty, ImageOperationApplyStoreBehaviour.ApplyStoreReset, false))
                Assert.Equal(new Size(20, 15), zoomed.Size);
            Assert.Equal("cropzoom", Assert.Single(controller.GetAllStoredImageOperations()).Operation.InternalName);
        }

        [Fact]
        public void EllipseCropSmoothingAndBadAnglesTakeTheirOwnPaths()
        {
            using var image = TestImage.Load();
            var controller = new StoreController();

            using var ellipse = (Bitmap)new CropImageOperation(controller).Crop(image, new Rectangle(10, 8, 40, 30), CropImageOperation.CropType.Ellipse, ImageOperationApplyStoreBehaviour.ApplyOnly);
            Assert.Equal(new Size(40, 30), ellipse.Size);
            Assert.Equal(0, ellipse.GetPixel(0, 0).A);
            Assert.Equal(255, ellipse.GetPixel(20, 15).A);

            // Negative factors blur: the checkered blue channel evens out.
            using var smooth = (Bitmap)new SharpenImageOperation(controller).Sharpen(image, -6, ImageOperationApplyStoreBehaviour.ApplyOnly);
            var sharpBlue = System.Math.Abs(((Bitmap)image).GetPixel(20, 20).B - ((Bitmap)image).GetPixel(21, 20).B);
            Assert.True(System.Math.Abs(smooth.GetPixel(20, 20).B - smooth.GetPixel(21, 20).B) < sharpBlue / 4);

            // An angle that is no multiple of 90 is recorded before it throws.
            Assert.ThrowsAny<System.Exception>(() => new RotateImageOperation(controller).Rotate(image, 45, ImageOperationApplyStoreBehaviour.ApplyAndStore));
            Assert.Equal(45, RotateImageOperation.ReadDegrees(controller.FindInformation(typeof(RotateImageOperation))));
        }
    }
}
