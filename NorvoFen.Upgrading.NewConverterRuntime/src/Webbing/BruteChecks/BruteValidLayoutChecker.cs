/*
 * Checks a web project's layout against the global layouts folder. Projects whose DatabaseVersion
 * setting is 199 or more skip the check. The layout folder name comes from the project's settings
 * XML, and the real check is delegated to a standard layout-template checker built for the
 * project's base folder.
 */
using Ralvenor.VoyagerLibrary.Common;
using ZetaLongPaths;
using NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web.Core.ToV125;
using System.Xml;

namespace NorvoFen.Upgrading.NewConverterRuntime.Webbing.BruteChecks
{
    public sealed class BruteValidLayoutChecker
    {
        readonly ZlpDirectoryInfo _globalLayoutsFolder;
        readonly string _webProjectFileOrFolderPath;

        public BruteValidLayoutChecker(ZlpDirectoryInfo globalLayoutsFolder, string webProjectFileOrFolderPath)
        {
            _globalLayoutsFolder = globalLayoutsFolder;
            _webProjectFileOrFolderPath = webProjectFileOrFolderPath;
        }

        public void Check(bool disableCheckForAllowedLayout)
        {
            var p = new WebProjectDynamicSettingsHelper(_webProjectFileOrFolderPath);
            if (ConvertHelper.ToInt32(p.GetValue("DatabaseVersion")) >= 199)
            {
                return;
            }

            // This is null when no settings XML or no folder-name attribute exists, and the
            // checker receives it as it is.
            string layoutFolderName = getLayoutFolderName();
            var checker = new LayoutTemplateStandardChecker(_globalLayoutsFolder, WebProjectDatabaseInformationFactory.MakeValidWebProjectBaseFolderPath(new ZlpFileOrDirectoryInfo(_webProjectFileOrFolderPath)), layoutFolderName);
            checker.Check(disableCheckForAllowedLayout);
        }

        /// <summary>
        /// Uses its own settings helper, so the Settings table is read again for this instance. It
        /// prefers layoutSettings and falls back to WebSettingsXml when that value is null or
        /// empty. Inside the XML, the settings element's layoutFolderName attribute is tried before
        /// the general element's DesktopLayoutFolderName attribute.
        /// </summary>
        private string getLayoutFolderName()
        {
            var p = new WebProjectDynamicSettingsHelper(_webProjectFileOrFolderPath);
            
            //neu: Web-Projekt
            var layoutSettingsXml = p.GetValue("layoutSettings");
            if (string.IsNullOrEmpty(layoutSettingsXml))
            {
                //alt: Web.producer auf base
                layoutSettingsXml = p.GetValue("WebSettingsXml");
            }
            if (string.IsNullOrEmpty(layoutSettingsXml))
            {
                return null;
            }

            var doc = new XmlDocument();
            // A null resolver keeps LoadXml from resolving external resources such as a referenced
            // DTD.
            doc.XmlResolver = null;
            doc.LoadXml(layoutSettingsXml);
            var layoutFolderNameNode = doc.SelectSingleNode("/settings/@layoutFolderName") //neu
                ?? doc.SelectSingleNode("/settings/general/@DesktopLayoutFolderName"); //alt
            if (layoutFolderNameNode == null)
            {
                return null;
            }
            return layoutFolderNameNode.InnerText;
        }
    }
}
