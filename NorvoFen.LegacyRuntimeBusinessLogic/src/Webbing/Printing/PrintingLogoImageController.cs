/*
 * Turns the settings layout's logo item into an absolute path inside the layout's stock images
 * folder. It returns null when there is no logo item, when the stored value is empty or not a
 * string, or when no file exists at the resolved path.
 */
using System;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Configuration;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Stocks;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Tools;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Printing
{
    static class PrintingLogoImageController
    {
        public static string GetLogoImageFilePath(WebProject project)
        {
            Layout layout = project.SettingsLayout.Layout;

            var logoConfigItem = LayoutReadWriteImageHelper.DetectLogoItem(layout, "logo", false);
            if (logoConfigItem == null)
                return null;

            // The "as string" cast turns a non-string value into null, which then takes the same
            // early return as an empty path.
            string relativeFilePath = layout.UserItemDefinitions[logoConfigItem].Value as string;
            if (String.IsNullOrEmpty(relativeFilePath))
                return null;

            // The stored value is relative, so the file name that LayoutStockImageHelper parses
            // from it is joined to the full path of the stock images folder.
            string filePath = ZlpPathHelper.Combine(layout.StockImagesFolderPath.FullName, LayoutStockImageHelper.ParseFileNameFromRelativeFilePath(relativeFilePath));
            if (ZlpIOHelper.FileExists(filePath) == false)
                return null;

            return filePath;
        }
    }
}
