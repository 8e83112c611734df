/*
 * Extension methods on TemplateProject that list the files in its stock images folder as
 * LayoutStockImage objects and find one of them by relative path.
 */
using System.Collections.Generic;
using System.Linq;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Stocks;

namespace NorvoFen.RuntimeBusinessLogic.Template.Core
{
    public static class TemplateStockImageExtensions
    {
        /// <summary>
        /// Builds the full list again on every call and compares paths ordinal and
        /// case-insensitively, so "Img\Logo.PNG" matches "img\logo.png"; returns null when nothing
        /// matches.
        /// </summary>
        public static LayoutStockImage GetStockImageByRelativeFilePath(this TemplateProject templateProject,
                                                                       string relativeFilePath,
                                                                       bool bypassCache = false)
        {
            IEnumerable<LayoutStockImage> result = templateProject.GetStockImages();

            if (null == result) return null;

            return result.FirstOrDefault(stockImage =>
                string.Compare(
                    stockImage.RelativeFilePath,
                    relativeFilePath,
                    System.StringComparison.OrdinalIgnoreCase) == 0
            );
        }

        public static IEnumerable<LayoutStockImage> GetStockImages(this TemplateProject templateProject)
        {
            ZlpFileInfo[] files = templateProject.StockImagesFolderPath.GetFiles();
            // ToList fixes the file list at the time of the call instead of re-reading the folder
            // on each enumeration.
            return files.Select(filePath => new LayoutStockImage(filePath)).ToList();
        }
    }
}
