// Stand-in for the maker's Ralvenor.VoyagerLibrary: tells animated GIF files (more than one frame).
namespace Ralvenor.VoyagerLibrary.Tools.Imaging
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;

    public static class GifHelper
    {
        public static bool IsAnimatedGif(string filePath)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath) ||
                !Path.GetExtension(filePath).Equals(".gif", StringComparison.OrdinalIgnoreCase)) return false;
            try
            {
                using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var image = Image.FromStream(stream, false, false))
                {
                    return image.GetFrameCount(FrameDimension.Time) > 1;
                }
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        public static bool IsAnimatedGif(this FileInfo file) => IsAnimatedGif(file?.FullName);
    }
}
