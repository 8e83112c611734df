/*
 * Maps stock-image URLs of the form "../_media/stock-images/<name>" to files in a layout's stock
 * images folder.
 */
using System;
using ZetaLongPaths;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Stocks
{
    public static class LayoutStockImageHelper
    {
        public const String RelativeFilePrefix = "../_media/stock-images/";

        /// <summary>
        /// A null URL gives null; otherwise the parsed file name is joined onto the layout's
        /// StockImagesFolderPath.
        /// </summary>
        public static ZlpFileInfo MakeFilePathFromRelativeUrl(Layout layout, String imageUrl)
        {
            if (imageUrl != null)
            {
                return new ZlpFileInfo(ZlpPathHelper.Combine(layout.StockImagesFolderPath.FullName,
                   ParseFileNameFromRelativeFilePath(imageUrl)));
            }
            return null;
        }

        /// <summary>
        /// An absolute path yields its file name. A relative path must start with the prefix,
        /// ignoring case: "../_media/stock-images/a.jpg" gives "a.jpg". Null, empty or unprefixed
        /// input gives null.
        /// </summary>
        public static String ParseFileNameFromRelativeFilePath(String relativeFilePath)
        {
            if (String.IsNullOrEmpty(relativeFilePath))
                return null;
            if (ZlpPathHelper.IsAbsolutePath(relativeFilePath))
            {
                return ZlpPathHelper.GetFileNameFromFilePath(relativeFilePath);
            }

            if (!relativeFilePath.StartsWith(RelativeFilePrefix, StringComparison.InvariantCultureIgnoreCase))
                return null;
            return relativeFilePath.Substring(RelativeFilePrefix.Length);
        }
    }
}
