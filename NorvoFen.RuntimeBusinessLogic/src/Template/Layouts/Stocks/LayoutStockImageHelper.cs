using ZetaLongPaths;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.Stocks
{
    /// <summary>
    /// Helper methods for dealing with stock images in layout
    /// </summary>
    public static class LayoutStockImageHelper
    {
        /// <summary>
        /// Prefix to provide relative path to stock image in layout
        /// </summary>
        public const string RelativeFilePrefix = "../_media/stock-images/";

        /// <summary>
        /// Get path to stock image on the disk given its relative URL
        /// </summary>
        /// <param name="layout">The layout</param>
        /// <param name="imageUrl">The relative URL</param>
        public static ZlpFileInfo MakeFilePathFromRelativeUrl(Layout layout, string imageUrl)
        {
            // A null URL gives null; a URL without the stock prefix gives a path to the folder
            // itself, because the parsed name is null.
            if (imageUrl != null)
            {
                return new ZlpFileInfo(
                    ZlpPathHelper.Combine(layout.StockImagesFolderPath.FullName, ParseFileNameFromRelativeFilePath(imageUrl)));
            }

            return null;
        }

        /// <summary>
        /// Parse stock image file name from its relative URL
        /// </summary>
        /// <param name="relativeFilePath">URL of stock image</param>
        public static string ParseFileNameFromRelativeFilePath(string relativeFilePath)
        {
            // Only the stock prefix form or an absolute path gives a name; anything else returns
            // null.
            if (string.IsNullOrEmpty(relativeFilePath))
            {
                return null;
            }

            // if layout provided an absolute file path, is it?
            if (ZlpPathHelper.IsAbsolutePath(relativeFilePath))
            {
                // this is actually a file path, use it as a file name
                return ZlpPathHelper.GetFileNameFromFilePath(relativeFilePath);
            }

            if (!relativeFilePath.StartsWith(RelativeFilePrefix, System.StringComparison.InvariantCultureIgnoreCase))
            {
                return null;
            }

            // The prefix match ignores case, so "../_MEDIA/stock-images/3.jpg" gives "3.jpg".
            return relativeFilePath.Substring(RelativeFilePrefix.Length);
        }
    }
}
