/*
 * Adds GetNativeLayoutName to WebProject, which returns the layout name recorded in the layout's
 * template XML and falls back to the layout folder name. It yields null for a null, unloaded or
 * widget project. It yields the folder name when no layout is defined or the layout is missing.
 * Otherwise it reads the first template file found and extracts the layout value from it.
 */
#region -using directives--------------------------------------------------------
using System;
using System.Collections.Generic;
using System.Xml;
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common;
#endregion ---------------------------------------------------------------------

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12
{
    static class NativeLayoutNameHelper
    {

        public static string GetNativeLayoutName(this WebProject project)
        {
            if (project == null || !project.IsLoaded || project.IsWidgetWebProject)
            {
                return null;
            }
            // This check comes before any file access, so getLayoutTemplateXmlContent only runs
            // for an existing layout.
            if (!project.SettingsLayout.IsLayoutDefined || !project.SettingsLayout.ExistsLayout)
            {
                return project.SettingsLayout.LayoutFolderName;
            }

            var templateContent = getLayoutTemplateXmlContent(project);
            string layoutName;
            if (coreProcessTemplateContent(templateContent, out layoutName))
            {
                return layoutName;
            }
            return project.SettingsLayout.LayoutFolderName;
        }

        private static bool coreProcessTemplateContent(string rawTemplateXml, out string layoutName)
        {
            if (string.IsNullOrEmpty(rawTemplateXml))
            {
                layoutName = null;
                return false;
            }

            var doc = new XmlDocument();
            doc.XmlResolver = null;
            // LoadXml throws on malformed content, and the exception is not caught here, so it
            // reaches the caller of GetNativeLayoutName.
            doc.LoadXml(rawTemplateXml);

            var node = doc.SelectSingleNode("/template/texts/text[@name='layout']/value");
            if (node == null || string.IsNullOrWhiteSpace(node.InnerText))
            {
                layoutName = null;
                return false;
            }
            // The value is trimmed, so "  Golf  " becomes "Golf". Whitespace-only values were
            // already rejected above.
            layoutName = node.InnerText.Trim();
            return !string.IsNullOrEmpty(layoutName);
        }

        private static string getLayoutTemplateXmlContent(WebProject project)
        {
            var collectedFiles = new List<ZlpFileInfo>();
            // *.zptpl files are added before template.xml, so when both kinds exist a .zptpl file
            // is the one read.
            collectedFiles.AddRange(ZlpIOHelper.GetFiles(project.SettingsLayout.LayoutFolderPath, "*.zptpl"));
            collectedFiles.AddRange(ZlpIOHelper.GetFiles(project.SettingsLayout.LayoutFolderPath, "template.xml"));
            if (collectedFiles.Count > 0)
            {
                return collectedFiles[0].ReadAllText();
            }
            return null;
        }

    }
}
