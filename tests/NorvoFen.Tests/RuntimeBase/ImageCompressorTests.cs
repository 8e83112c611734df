using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using NorvoFen.RuntimeBase.Images.Compression;
using Xunit;

namespace NorvoFen.Tests.RuntimeBase
{
    public class ImageCompressorTests
    {
        // The tools folder that the publish settings point at: stubs/ImageCompressionTools (Debian's jpegtran, gifsicle, pngcrush).
        private static DirectoryInfo toolsFolder()
        {
            for (var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); folder != null; folder = folder.Parent)
            {
                var tools = new DirectoryInfo(Path.Combine(folder.FullName, "stubs", "ImageCompressionTools"));
                if (tools.Exists)
                    return tools;
            }
            throw new DirectoryNotFoundException("stubs/ImageCompressionTools");
        }

        private static FileInfo draw(string folder, string name, ImageFormat format)
        {
            var path = Path.Combine(folder, name);
            using (var bitmap = new Bitmap(320, 240))
            using (var graphics = Graphics.FromImage(bitmap))
            using (var brush = new LinearGradientBrush(new Rectangle(0, 0, 320, 240), Color.SteelBlue, Color.Orange, 30f))
            {
                graphics.FillRectangle(brush, 0, 0, 320, 240);
                graphics.FillEllipse(Brushes.White, 60, 40, 200, 160);
                bitmap.Save(path, format);
            }
            return new FileInfo(path);
        }

        [Fact]
        public void PublishedImagesAreCompressedByTheToolsAndUnchangedOnesAreSkippedNextTime()
        {
            var tools = toolsFolder();
            Environment.SetEnvironmentVariable("PATH", tools.FullName + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            var jpeg = draw(folder, "photo.jpg", ImageFormat.Jpeg);
            var png = draw(folder, "logo.png", ImageFormat.Png);
            var gif = draw(folder, "icon.gif", ImageFormat.Gif);
            var notAPng = new FileInfo(Path.Combine(folder, "notes.png"));
            File.WriteAllText(notAPng.FullName, "not an image");
            var sizes = new[] { jpeg, png, gif }.Select(f => f.Length).ToArray();
            var processed = 0;

            var input = new ImageCompressorInput
            {
                ImageFilePaths = new[] { jpeg, png, gif, notAPng }.ToList(),
                ToolsFolderPath = tools,
                CacheFolderPath = new DirectoryInfo(Path.Combine(folder, "receipts")),
                OneImageProcessedLog = n => processed = n,
            };
            var result = ImageCompressor.CompressImages(input);

            Assert.True(result.DidCompress);
            Assert.Equal(4, result.ProcessedImageCount);
            Assert.Equal(4, processed);
            Assert.True(result.PercentageOptimized > 0);
            jpeg.Refresh();
            png.Refresh();
            Assert.True(jpeg.Length < sizes[0], $"jpegtran: {sizes[0]} -> {jpeg.Length}");
            Assert.True(png.Length < sizes[1], $"pngcrush: {sizes[1]} -> {png.Length}");
            foreach (var file in new[] { jpeg, png, gif })
                using (var image = Image.FromFile(file.FullName))
                    Assert.Equal(new Size(320, 240), image.Size);
            Assert.Equal("not an image", File.ReadAllText(notAPng.FullName));

            var again = ImageCompressor.CompressImages(input);
            Assert.False(again.DidCompress);
            Assert.Equal(4, again.ProcessedImageCount);
        }
    }
}
