using System;
using System.IO;
using NorvoFen.RuntimeBase.Code.Collections;

namespace NorvoFen.RuntimeBusinessLogic.Code.Sys
{
    /// <summary>
    /// Provides methods and properties to work with images.
    /// </summary>
    public static class ProducerImageHelper
    {
        private static readonly object _typeLock = new object();
        /// <summary>
        /// Volatile so the double-checked lazy init in imageTypesMap publishes the fully filled
        /// map.
        /// </summary>
        private static volatile StringStringDictionary internalImageTypesMap = null;

        /// <summary>
        /// Gets the best web type for the specified <paramref name="extension"/>.
        /// </summary>
        /// <param name="extension">The file extension to get it's best file extension for
        /// web usage.</param>
        /// <returns>A file extension for web usage that names a file type 
        /// that is best for the given <paramref name="extension"/>.</returns>
        public static string GetBestWebTypeForFileType(string extension)
        {
            const string defaultType = "png";

            // Matching is case-insensitive and ignores leading and trailing dots. For example,
            // ".JPEG" becomes "jpeg", which maps to ".jpg".
            extension = extension.Trim('.').ToLowerInvariant();

            if (imageTypesMap.ContainsKey(extension))
            {
                extension = imageTypesMap[extension];
            }
            else
            {
                // Unknown extensions fall back to png.
                extension = defaultType;
            }

            if (string.IsNullOrEmpty(extension))
            {
                extension = defaultType;
            }

            return "." + extension;
        }

        /// <summary>
        /// Returns a value indicating whether the given file <paramref name="extension"/>
        /// refers to an image type supported by the Producer.
        /// </summary>
        /// <param name="extension">The file extension to check.</param>
        /// <returns>true if the file type refers to a supported image file; otherwise false.</returns>
        public static bool IsValidImageFileType(string extension)
        {
            if (string.IsNullOrEmpty(extension))
            {
                return false;
            }

            extension = extension.Trim('.').ToLowerInvariant();
            return imageTypesMap.ContainsKey(extension);
        }

        /// <summary>
        /// Returns a value indicating whether the specified folder <paramref name="folderPath"/>
        /// contains any image files supported by the Producer.
        /// </summary>
        /// <param name="folderPath">The folder to check for image files.</param>
        /// <returns>true if there are supported image files in the <paramref name="folderPath"/> 
        /// otherwise false.</returns>
        public static bool AreSupportedImageFilesInFolder(DirectoryInfo folderPath)
        {
            // The filter joins the patterns with ";", for example "*.bmp;*.gif".
            foreach (string pattern in ImageFileTypesFilter.Split(';'))
            {
                FileInfo[] foundFiles = folderPath.GetFiles(pattern);
                if (foundFiles != null && foundFiles.Length > 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the file filter specifying all supported image file types.
        /// </summary>
        public static string ImageFileTypesFilter
        {
            get
            {
                string result = string.Empty;

                // Order follows the dictionary's key enumeration, not insertion order.
                foreach (var ext in imageTypesMap.Keys)
                {
                    if (!string.IsNullOrEmpty(result))
                    {
                        result += ";";
                    }

                    result += "*." + ext;
                }

                return result;
            }
        }

        private static StringStringDictionary imageTypesMap
        {
            get
            {
                if (internalImageTypesMap == null)
                {
                    lock (_typeLock)
                    {
                        if (internalImageTypesMap == null)
                        {
                            // The map is filled before it is published, so other threads never
                            // see a partial map.
                            StringStringDictionary map = new StringStringDictionary();
                            // Keys are the supported input types; values are the web types they
                            // convert to. Formats a browser may not show map to png.
                            map["bmp"] = "png";
                            map["gif"] = "gif";
                            map["jpg"] = "jpg";
                            map["jpeg"] = "jpg";
                            map["png"] = "png";
                            map["tiff"] = "png";
                            map["tif"] = "png";
                            map["emf"] = "png";
                            map["wmf"] = "png";
                            map["ico"] = "png";
                            internalImageTypesMap = map;
                        }
                    }
                }

                return internalImageTypesMap;
            }
        }
    }
}
