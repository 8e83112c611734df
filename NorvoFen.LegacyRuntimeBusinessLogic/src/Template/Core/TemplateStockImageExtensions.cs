/*
 * Extension methods that list a template project's stock images and find one of them by its
 * relative path. Each call rereads the stock images folder from disk and wraps each file in a new
 * LayoutStockImage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Stocks;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Core
{
    public static class TemplateStockImageExtensions
    {
        public static LayoutStockImage GetStockImageByRelativeFilePath(this TemplateProject templateProject,
                                                                       string relativeFilePath, bool bypassCache = false)
        {
            IEnumerable<LayoutStockImage> stockImages = GetStockImages(templateProject);
            if (stockImages == null)
                return null;
            // The match is ordinal and case-insensitive, so "Img/A.png" finds "img/a.png"; the
            // first match wins, and null is returned when nothing matches.
            return
                stockImages.FirstOrDefault(
                    stockImage =>
                    string.Compare(stockImage.RelativeFilePath, relativeFilePath, StringComparison.OrdinalIgnoreCase) == 0);
        }

        public static IEnumerable<LayoutStockImage> GetStockImages(this TemplateProject templateProject)
        {
            ZlpFileInfo[] files = templateProject.StockImagesFolderPath.GetFiles();
            return files.Select(filePath => new LayoutStockImage(filePath)).ToList();
        }
    }
}
