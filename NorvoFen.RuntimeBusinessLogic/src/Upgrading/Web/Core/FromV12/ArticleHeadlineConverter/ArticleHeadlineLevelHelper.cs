/*
 * Works out which HTML headline tag, h1 to h4, a web project's layout uses for headlines during
 * the upgrade. GetHLevel first looks at the local layout folder, when the project has one, and
 * then at the folders of its linked template projects. From either source only the first file
 * found is read, parsed as XML and searched for the headline font tag, whose text is scanned for a
 * tag such as <h3>. When neither source yields a level, "h2" is returned.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using ZetaLongPaths;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings;

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV12.ArticleHeadlineConverter
{
	using WebProject = NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject;
    internal static class ArticleHeadlineLevelHelper
    {
        #region methods

        public static string GetHLevel(WebProject project)
        {
            string level;
            // A level found in the local layout wins. A local layout that yields nothing falls
            // through to the template projects.
            if (coreGetHLevelFromLocalLayout(project, out level))
            {
                return level;
            }
            if (coreGetHLevelFromLocalTemplate(project, out level))
            {
                return level;
            }

            return DefaultHLevel;
        }

        private static bool coreGetHLevelFromLocalLayout(WebProject project, out string level)
        {
            if (LocalLayoutHelper.IsLocalLayout(project))
            {
                string fileRawContent = getLayoutTemplateXmlContent(project);
                return coreProcessTemplateContent(fileRawContent, out level);
            }

            level = null;
            return false;
        }

        /// <summary>
        /// Returns false with a null level in three cases: the content is empty, the headline tag
        /// is missing or blank, or the tag's text holds no &lt;h1&gt; to &lt;h4&gt;. Malformed XML
        /// makes LoadXml throw an XmlException, which is not caught here and so passes out of
        /// GetHLevel.
        /// </summary>
        private static bool coreProcessTemplateContent(string rawTemplateXml, out string level)
        {
            if (string.IsNullOrEmpty(rawTemplateXml))
            {
                level = null;
                return false;
            }

            var doc = new XmlDocument();
            // With no resolver, loading does not fetch external DTDs or entities that the XML
            // refers to.
            doc.XmlResolver = null;
            doc.LoadXml(rawTemplateXml);
            var xmlNodeFontHeadline = doc.SelectSingleNode(XPathToFontHeadline);

            if (xmlNodeFontHeadline==null || string.IsNullOrWhiteSpace(xmlNodeFontHeadline.InnerText))
            {
                level = null;
                return false;
            }

            // Only the first match counts. IgnoreCase lets '<H3>' match as well, while <h5> and
            // <h6> never match.
            Match mtch = Regex.Match(xmlNodeFontHeadline.InnerText, @"<(h[1-4])>", RegexOptions.IgnoreCase);
            if (!mtch.Success)
            {
                level = null;
                return false;
            }

            var groups = ProducerStringHelper.GetEffectiveMatchGroups(mtch);
            level = groups[1].Value;

            return !string.IsNullOrEmpty(level);
        }

        private static bool coreGetHLevelFromLocalTemplate(WebProject project, out string level)
        {
            string fileRawContent = getTemplateTemplateXmlContent(project);
            return coreProcessTemplateContent(fileRawContent, out level);
        }

        private static string getLayoutTemplateXmlContent(WebProject project)
        {
            var fileList = new List<ZlpFileInfo>();
            // *.zptpl files are added before template.xml, so a .zptpl file is the one read when
            // both exist. Among several .zptpl files, the first is whichever GetFiles returns
            // first.
            fileList.AddRange(ZlpIOHelper.GetFiles(project.SettingsLayout.LayoutFolderPath, "*.zptpl"));
            fileList.AddRange(ZlpIOHelper.GetFiles(project.SettingsLayout.LayoutFolderPath, "template.xml"));

            if (fileList.Count > 0)
            {
                // NOTE: every file is good for us (hopefully)
                ZlpFileInfo file = fileList[0];
                return file.ReadAllText();
            }

            return null;
        }

        private static string getTemplateTemplateXmlContent(WebProject project)
        {
            var fileList = new List<ZlpFileInfo>();

            // The primary template project's files come first, followed by those of each linked
            // template project in turn. The primary template's first file is therefore the one
            // read whenever it has any.
            WebSettingsTemplateLink primaryLink = project.SettingsTemplateLink.PrimaryTemplateLink;
            string templateProjectFolderPath = primaryLink.GetTemplateProject().ProjectFolderPath.FullName;
            fileList.AddRange(ZlpIOHelper.GetFiles(templateProjectFolderPath, "*.zptpl"));
            fileList.AddRange(ZlpIOHelper.GetFiles(templateProjectFolderPath, "template.xml"));

            foreach (WebSettingsTemplateLink templateLink in project.SettingsTemplateLink.TemplateLinks)
            {
                templateProjectFolderPath = templateLink.GetTemplateProject().ProjectFolderPath.FullName;
                fileList.AddRange(ZlpIOHelper.GetFiles(templateProjectFolderPath, "*.zptpl"));
                fileList.AddRange(ZlpIOHelper.GetFiles(templateProjectFolderPath, "template.xml"));
            }

            if (fileList.Count>0)
            {
                // NOTE: every file is good for us (hopefully)
                ZlpFileInfo file = fileList[0];
                return file.ReadAllText();
            }

            return null;
        }

        #endregion

        #region fields & consts

        private const string DefaultHLevel = "h2";
        private const string XPathToFontHeadline = "/template/tags/tag[@name='font_Überschrift']";

        #endregion
    }
}
