// Stand-in for the maker's Ralvenor.VoyagerLibrary: the image helpers under their older namespace (they hand on to Tools.Imaging.ImageHelper).
namespace Ralvenor.VoyagerLibrary.Tools
{
    using System.Drawing;
    using System.Drawing.Imaging;

    public static class ImageHelper
    {
        public static Image LoadImage(string filePath) => Imaging.ImageHelper.LoadImage(filePath);

        public static void SaveImage(Image image, string filePath) => Imaging.ImageHelper.SaveImage(image, filePath);

        public static void SaveImage(Image image, string filePath, EncoderParameters parameters) => Imaging.ImageHelper.SaveImage(image, filePath, parameters);

        public static ImageFormat GetImageFormatFromFileExtension(string extension) => Imaging.ImageHelper.GetImageFormatFromFileExtension(extension);
    }
}
