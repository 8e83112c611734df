// Stand-in for the maker's Ralvenor.EnterpriseLibrary (ImageHelper): loading, saving and colour parsing with System.Drawing.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Ralvenor.EnterpriseLibrary.Common.IO;

namespace Ralvenor.EnterpriseLibrary.Tools
{
    public static class ImageHelper
    {
        /// <summary>
        /// Loads the image from memory, so the file is not kept locked while the image lives.
        /// </summary>
        public static Image LoadImage(string filePath)
        {
            return Image.FromStream(new MemoryStream(File.ReadAllBytes(PathHelper.normalize(filePath))));
        }

        public static Image LoadImage(FileInfo filePath)
        {
            return LoadImage(filePath.FullName);
        }

        /// <summary>
        /// Saves in the format that the file's extension names.
        /// </summary>
        public static void SaveImage(Image image, string filePath)
        {
            image.Save(PathHelper.normalize(filePath), GetImageFormatFromFileExtension(Path.GetExtension(filePath)));
        }

        /// <summary>
        /// Saves in the format that the file's extension names, with the encoder parameters given
        /// (for example the JPEG quality).
        /// </summary>
        public static void SaveImage(Image image, string filePath, EncoderParameters parameters)
        {
            var format = GetImageFormatFromFileExtension(Path.GetExtension(filePath));
            var codec = ImageCodecInfo.GetImageEncoders().FirstOrDefault(c => c.FormatID == format.Guid);
            if (codec == null)
            {
                image.Save(PathHelper.normalize(filePath), format);
            }
            else
            {
                image.Save(PathHelper.normalize(filePath), codec, parameters);
            }
        }

        /// <summary>
        /// The image format for an extension such as ".jpg" or "png"; unknown extensions give PNG.
        /// </summary>
        public static ImageFormat GetImageFormatFromFileExtension(string extension)
        {
            switch ((extension ?? string.Empty).TrimStart('.').ToLowerInvariant())
            {
                case "jpg":
                case "jpeg":
                case "jpe":
                    return ImageFormat.Jpeg;
                case "gif":
                    return ImageFormat.Gif;
                case "bmp":
                    return ImageFormat.Bmp;
                case "tif":
                case "tiff":
                    return ImageFormat.Tiff;
                case "ico":
                    return ImageFormat.Icon;
                default:
                    return ImageFormat.Png;
            }
        }

        /// <summary>
        /// Reads an HTML colour ("#RRGGBB", "#RGB" or a colour name); null when the text is not
        /// one.
        /// </summary>
        public static Color? ConvertHtmlColorToColor(string htmlColor)
        {
            if (string.IsNullOrEmpty(htmlColor))
            {
                return null;
            }
            try
            {
                var color = ColorTranslator.FromHtml(htmlColor.Trim());
                return color.IsEmpty ? null : color;
            }
            catch (Exception x) when (x is ArgumentException || x is FormatException)
            {
                return null;
            }
        }
    }
}
