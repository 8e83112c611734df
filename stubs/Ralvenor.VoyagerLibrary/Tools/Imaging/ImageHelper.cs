// Stand-in for the maker's Ralvenor.VoyagerLibrary: loading, saving and measuring image files with System.Drawing.
namespace Ralvenor.VoyagerLibrary.Tools.Imaging
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;

    public static class ImageHelper
    {
        /// <summary>Loads the image into memory, so the file isn't kept open or locked.</summary>
        public static Image LoadImage(string filePath)
        {
            using (var stream = new MemoryStream(File.ReadAllBytes(filePath)))
            using (var image = Image.FromStream(stream))
            {
                return new Bitmap(image);
            }
        }

        public static Image LoadImage(FileInfo file) => LoadImage(file.FullName);

        /// <summary>Saves the image in the format that the file's extension names.</summary>
        public static void SaveImage(Image image, string filePath)
        {
            var folder = Path.GetDirectoryName(Path.GetFullPath(filePath));
            if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);
            image.Save(filePath, GetImageFormatFromFileExtension(Path.GetExtension(filePath)));
        }

        public static void SaveImage(Image image, FileInfo file) => SaveImage(image, file.FullName);

        /// <summary>Saves with encoder parameters (e.g. the JPEG quality) for the format that the file's extension names.</summary>
        public static void SaveImage(Image image, string filePath, EncoderParameters parameters)
        {
            var format = GetImageFormatFromFileExtension(Path.GetExtension(filePath));
            ImageCodecInfo codec = null;
            foreach (var c in ImageCodecInfo.GetImageEncoders()) if (c.FormatID == format.Guid) codec = c;
            if (codec == null || parameters == null)
            {
                SaveImage(image, filePath);
                return;
            }
            var folder = Path.GetDirectoryName(Path.GetFullPath(filePath));
            if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);
            image.Save(filePath, codec, parameters);
        }

        /// <summary>The pixel size of the image file (empty when it can't be read).</summary>
        public static Size GetImageDimensions(string filePath)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath)) return Size.Empty;
            try
            {
                using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var image = Image.FromStream(stream, false, false))
                {
                    return image.Size;
                }
            }
            catch (ArgumentException)
            {
                return Size.Empty;
            }
        }

        public static Size GetImageDimensions(FileInfo file) => GetImageDimensions(file?.FullName);

        /// <summary>".png" gives Png, ".gif" Gif, ".bmp" Bmp, ".tif"/".tiff" Tiff, ".ico" Icon; anything else Jpeg.</summary>
        public static ImageFormat GetImageFormatFromFileExtension(string extension)
        {
            switch ((extension ?? string.Empty).TrimStart('.').ToLowerInvariant())
            {
                case "png": return ImageFormat.Png;
                case "gif": return ImageFormat.Gif;
                case "bmp": return ImageFormat.Bmp;
                case "tif":
                case "tiff": return ImageFormat.Tiff;
                case "ico": return ImageFormat.Icon;
                default: return ImageFormat.Jpeg;
            }
        }
    }
}
