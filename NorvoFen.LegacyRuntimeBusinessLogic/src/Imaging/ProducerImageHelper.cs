/*
 * Maps image file extensions to an extension suited to web output, reads an image file's pixel
 * size, and converts images to and from byte arrays. The extension map is built on first use and
 * then shared by all callers; the other methods keep no state.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using NorvoFen.CommonInterfaces;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Imaging
{
    public static class ProducerImageHelper
    {
        private static readonly object TypeLock = new object();
        /// <summary>
        /// Volatile, so a thread that skips the lock still sees the fully built dictionary; it
        /// stays null until the first read of imageTypesMap.
        /// </summary>
        private static volatile NorvoFen.CommonInterfaces.StringStringDictionary _imageTypesMap;

        private static NorvoFen.CommonInterfaces.StringStringDictionary imageTypesMap
        {
            get
            {
                if (_imageTypesMap == null)
                {
                    lock (TypeLock)
                    {
                        if (_imageTypesMap == null)
                        {
                            // Entries go into a local dictionary first, and the field is set only
                            // after the last entry, so no reader ever sees a half-filled map.
                            var d = new NorvoFen.CommonInterfaces.StringStringDictionary();

                            d["bmp"] = "png";
                            d["gif"] = "gif";
                            d["jpg"] = "jpg";
                            d["jpeg"] = "jpg";
                            d["png"] = "png";
                            d["tiff"] = "png";
                            d["tif"] = "png";
                            d["emf"] = "png";
                            d["wmf"] = "png";
                            d["ico"] = "png";

                            _imageTypesMap = d;
                        }
                    }
                }

                return _imageTypesMap;
            }
        }

        public static string GetBestWebTypeForFileType(string extension)
        {
            if (extension == null)
            {
                throw new ArgumentNullException("extension");
            }

            // Strips leading and trailing dots and lowercases the text. For example, ".TIF"
            // becomes "tif", which maps to "png" and returns ".png"; ".jpeg" returns ".jpg"; an
            // unlisted type such as "svg" falls back to ".png".
            extension = extension.Trim('.').ToLowerInvariant();

            extension = imageTypesMap.ContainsKey(extension) ? imageTypesMap[extension] : "png";

            if (string.IsNullOrEmpty(extension))
            {
                extension = "png";
            }

            return "." + extension;
        }

        public static Size GetImageDimensions(string filePath)
        {
            using (FileStream fileStream = new FileStream(
                ZetaLongPaths.ZlpIOHelper.CreateFileHandle(
                    filePath,
                    ZetaLongPaths.Native.CreationDisposition.OpenExisting,
                    ZetaLongPaths.Native.FileAccess.GenericRead,
                    ZetaLongPaths.Native.FileShare.Read),
                System.IO.FileAccess.Read))
            {
                // Image data validation is turned off, so the size can be read without checking
                // the whole image.
                using (Image image = Image.FromStream(fileStream, false, false))
                {
                    return image.Size;
                }
            }
        }

        public static byte[] SaveToBytes(Image image, ImageFormat imageFormat = null)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                // A null format means PNG.
                image.Save(memoryStream, imageFormat ?? ImageFormat.Png);

                // ToArray copies only the bytes that were written, not the stream's spare buffer
                // capacity.
                byte[] bytesToReturn = memoryStream.ToArray();

                return bytesToReturn;
            }
        }

        public static Image LoadFromBytes(byte[] bytes)
        {
            if (bytes == null || bytes.Length <= 0)
            {
                // Null or empty input returns null instead of throwing.
                return null;
            }

            // The stream is not disposed because the returned Image keeps reading from it.
            MemoryStream ms = new MemoryStream(bytes);

            return Image.FromStream(ms);
        }
    }
}
