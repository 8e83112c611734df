using System.Drawing;
using NorvoFen.ImageEffects;
using Xunit;

namespace NorvoFen.Tests.ImageEditing
{
    public class VintageJsTests
    {
        [Fact]
        public void EachPresetTonesACopyAndNoneKeepsThePixels()
        {
            using var image = TestImage.Load();
            var before = TestImage.Pixels(image);
            Assert.Equal(new[] { "None", "Zeta 01", "Basic Vintage", "Sepia", "Greenish", "Reddish" }, System.Array.ConvertAll(VintageJsPresets.All, p => p.Name));

            foreach (var preset in VintageJsPresets.All)
            {
                using var result = new VintageJs().Calculate(new VintageJsInput { Image = image, Effect = preset }, false).Image;

                Assert.NotSame(image, result);
                Assert.Equal(image.Size, result.Size);
                if (preset == VintageJsPresets.None)
                    Assert.Equal(before, TestImage.Pixels(result));
                else
                    Assert.NotEqual(before, TestImage.Pixels(result));
            }

            Assert.Equal(before, TestImage.Pixels(image));
        }

        [Fact]
        public void SepiaTonesGreyAndVignetteDarkensTheCorners()
        {
            using var grey = new Bitmap(40, 40);
            using (var g = Graphics.FromImage(grey))
                g.Clear(Color.FromArgb(128, 128, 128));

            using var sepia = (Bitmap)new VintageJs().Calculate(new VintageJsInput { Image = grey, Effect = VintageJsPresets.Sepia }, false).Image;
            var centre = sepia.GetPixel(20, 20);
            Assert.True(centre.R > centre.G && centre.G > centre.B);

            using var reddish = (Bitmap)new VintageJs().Calculate(new VintageJsInput { Image = grey, Effect = VintageJsPresets.Reddish }, false).Image;
            Assert.True(reddish.GetPixel(0, 0).R < reddish.GetPixel(20, 20).R);
            Assert.True(reddish.GetPixel(20, 20).R > reddish.GetPixel(20, 20).B);
        }
    }
}
