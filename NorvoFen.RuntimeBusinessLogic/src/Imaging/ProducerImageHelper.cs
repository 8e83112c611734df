/*
 * Maps image file extensions to a file type suited for web output, and reads, saves and loads
 * System.Drawing images. The extension map is built lazily once, using double-checked locking on a
 * volatile field, so threads that arrive at the same time all share one dictionary.
 * GetBestWebTypeForFileType normalises the extension before looking it up and falls back to PNG.
 * The other helpers open a file through a long-path handle to read its size, or convert between an
 * Image and a byte array.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using ZetaLongPaths;
using ZetaLongPaths.Native;
using NorvoFen.CommonInterfaces;

namespace NorvoFen.RuntimeBusinessLogic.Imaging
{
    public static class ProducerImageHelper
    {
        #region Private Fields

        /// <summary>
        /// Volatile so that a thread passing the outer null check sees the dictionary only after it
        /// has been fully built and assigned under the lock.
        /// </summary>
        private static volatile StringStringDictionary _imageTypesMap;
        private static readonly object TypeLock = new object();

        #endregion

        #region Property imageTypesMap

        private static StringStringDictionary imageTypesMap
        {
            get
            {
                if (_imageTypesMap == null)
                {
                    lock (TypeLock)
                    {
                        if (_imageTypesMap == null)
                        {
                            // The map is filled in a local and published only at the end, so no
                            // reader can see a half-filled dictionary. Bitmap, TIFF, metafile and
                            // icon inputs map to png, and jpeg is folded into jpg.
                            StringStringDictionary extendedDictionary = new StringStringDictionary();
                            extendedDictionary["bmp"] = "png";
                            extendedDictionary["gif"] = "gif";
                            extendedDictionary["jpg"] = "jpg";
                            extendedDictionary["jpeg"] = "jpg";
                            extendedDictionary["png"] = "png";
                            extendedDictionary["tiff"] = "png";
                            extendedDictionary["tif"] = "png";
                            extendedDictionary["emf"] = "png";
                            extendedDictionary["wmf"] = "png";
                            extendedDictionary["ico"] = "png";
                            _imageTypesMap = extendedDictionary;
                        }
                    }
                }
                
                return _imageTypesMap;
            }
        }

        #endregion

        public static string GetBestWebTypeForFileType(string extension)
        {
            if (extension == null)
            {
                throw new ArgumentNullException("extension");
            }
            
            // Leading and trailing dots are removed and the text is lower-cased. For example
            // ".JPEG" becomes "jpeg", maps to "jpg" and is returned as ".jpg". An unmapped "webp"
            // gives ".png".
            extension = extension.Trim(new[] { '.' }).ToLowerInvariant();
            
            extension = imageTypesMap.ContainsKey(extension) ? imageTypesMap[extension] : "png";
            // Covers a map entry whose value is empty. An empty input trims to "", is not in the
            // map and also ends as ".png".
            if (string.IsNullOrEmpty(extension))
            {
                extension = "png";
            }
            
            return "." + extension;
        }

        public static Size GetImageDimensions(string filePath)
        {
            // The file is opened as an existing file with read access and shared reads, through
            // the long-path native handle wrapped in a read-only FileStream. Disposing the stream
            // closes that handle.
            using (var stream = new FileStream(
                ZlpIOHelper.CreateFileHandle(
                    filePath,
                    CreationDisposition.OpenExisting,
                    ZetaLongPaths.Native.FileAccess.GenericRead,
                    ZetaLongPaths.Native.FileShare.Read),
                System.IO.FileAccess.Read))
            {
                // Image data validation is switched off. Size is a struct, so the returned value
                // stays valid after the image and stream are disposed.
                using (Image image = Image.FromStream(stream, false, false))
                {
                    return image.Size;
                }
            }
        }

        public static byte[] SaveToBytes(Image image, ImageFormat imageFormat = null)
        {
            using (var memoryStream = new MemoryStream())
            {
                // A null format saves as PNG.
                image.Save(memoryStream, imageFormat ?? ImageFormat.Png);
                return memoryStream.ToArray();
            }
        }

        public static Image LoadFromBytes(byte[] bytes)
        {
            if (bytes != null && bytes.Length > 0)
            {
                // The stream is not disposed because Image.FromStream needs its source stream for
                // the lifetime of the image. The caller owns the returned Image. Null or empty
                // input returns null instead of throwing.
                var memoryStream = new MemoryStream(bytes);
                return Image.FromStream(memoryStream);
            }

            return null;
        }
    }
}
