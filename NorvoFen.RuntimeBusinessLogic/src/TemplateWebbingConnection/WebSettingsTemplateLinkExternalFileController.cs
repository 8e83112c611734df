/*
 * Reads and writes a project's template links in template-links.xml at the project root. Reading
 * turns each templateLink element into a WebSettingsTemplateLink through LoadValues. Writing
 * replaces the file with a templateLinks root that holds one element per link, filled by
 * StoreValues. The overloads without a path resolve it from the project settings each time they
 * run.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;
using System.Xml;
using ZetaLongPaths;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection
{
    internal sealed class WebSettingsTemplateLinkExternalFileController
    {
        private readonly WebProject _webProject;

        public WebSettingsTemplateLinkExternalFileController(WebProject webProject)
        {
            _webProject = webProject;
        }

        public static string ExternalFileName
        {
            get { return @"template-links.xml"; }
        }

        public bool HasExternalFile
        {
            get
            {
                return ZlpIOHelper.FileExists(ExternalFilePath);
            }
        }

        public string ExternalFilePath
        {
            // Joins the project root from the general settings with the fixed file name.
            get { return ZlpPathHelper.Combine(_webProject.SettingsGeneral.TryGetProjectRoot().FullName, ExternalFileName); }
        }

        public WebSettingsTemplateLink[] ReadFromExternalFile()
        {
            return ReadFromExternalFile(ZlpPathHelper.Combine(_webProject.SettingsGeneral.TryGetProjectRoot().FullName, ExternalFileName));
        }

        /// <summary>
        /// A missing file yields an empty array rather than an error. Links come back in document
        /// order, each bound to this controller's project.
        /// </summary>
        public WebSettingsTemplateLink[] ReadFromExternalFile(string filePath)
        {
            var result = new List<WebSettingsTemplateLink>();
            if (ZlpIOHelper.FileExists(filePath))
            {
                var xmlDoc = XmlHelper.CreateDocument();
                // With no resolver, loading does not fetch external resources named in the file.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(filePath);
                var templateLinkNodes = xmlDoc.SelectNodes("/templateLinks/templateLink");
                if (templateLinkNodes != null)
                {
                    foreach (XmlNode templateLinkNode in templateLinkNodes)
                    {
                        var templateLink = new WebSettingsTemplateLink(_webProject);
                        templateLink.LoadValues(templateLinkNode);
                        result.Add(templateLink);
                    }
                }
            }
            return result.ToArray();
        }

        public void WriteToExternalFile(WebSettingsTemplateLink[] templateLinks)
        {
            WriteToExternalFile(templateLinks, ZlpPathHelper.Combine(_webProject.SettingsGeneral.TryGetProjectRoot().FullName, ExternalFileName));
        }

        /// <summary>
        /// Any existing file is deleted first and the folder is created if absent, so the new
        /// document replaces the old one. A null array writes just an empty templateLinks root.
        /// </summary>
        public void WriteToExternalFile(WebSettingsTemplateLink[] templateLinks, string filePath)
        {
            if (ZlpIOHelper.FileExists(filePath))
            {
                ZlpIOHelper.DeleteFile(filePath);
            }
            if (!ZlpIOHelper.DirectoryExists(ZlpPathHelper.GetDirectoryPathNameFromFilePath(filePath)))
            {
                ZlpIOHelper.CreateDirectory(ZlpPathHelper.GetDirectoryPathNameFromFilePath(filePath));
            }
            var xmlDoc = XmlHelper.CreateDocument(Encoding.UTF8);
            var rootNode = xmlDoc.CreateElement(@"templateLinks");
            xmlDoc.AppendChild(rootNode);
            if (templateLinks != null)
            {
                foreach (var templateLink in templateLinks)
                {
                    var templateLinkNode = xmlDoc.CreateElement(@"templateLink");
                    rootNode.AppendChild(templateLinkNode);
                    // Each element is attached to the root before the link writes its values into
                    // it.
                    templateLink.StoreValues(templateLinkNode);
                }
            }
            xmlDoc.Save(filePath);
        }
    }
}
