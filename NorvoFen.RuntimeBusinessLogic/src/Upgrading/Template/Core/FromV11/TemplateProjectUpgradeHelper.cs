/*
 * Holds upgrade steps for template projects. The string helpers rewrite template markup with
 * regular expressions and return null or empty input unchanged. The XML steps load the project's
 * XmlFilePath, edit it in memory, save it back and then call Reload, so the loaded project
 * reflects the file. RenameAreas hands its rewrite to the FromV10 helper's file iteration.
 * CheckWarnNonUtf8 only reports and changes no file.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using ZetaLongPaths;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.RuntimeBusinessLogic.Upgrading.Web;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Grouping.ExportImport;

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Template.Core.FromV11 {
    internal sealed class TemplateProjectUpgradeHelper {
        /// <summary>
        /// Detects the encoding of every file in the templates folder, with no filter by extension,
        /// and logs one warning per file not detected as UTF-8. With a null infoSink the detection
        /// still runs, but nothing is logged.
        /// </summary>
        internal void CheckWarnNonUtf8(IUpgradeInfoSink infoSink, IRuntimeBusinessLogicHost host, TemplateProject templateProject)
        {
            ZlpDirectoryInfo templatesFolder = templateProject.Settings.TemplatesFolder;
            ZlpFileInfo[] htmlFiles = templatesFolder.GetFiles();

            foreach (ZlpFileInfo fileInfo in htmlFiles)
            {
                Encoding detectedEncoding = UnicodeString.DetectHtmlEncoding(fileInfo);

                if (infoSink != null && !Equals(detectedEncoding, Encoding.UTF8))
                {
                    infoSink.LogWarning(String.Format(TemplateUpgradingResources.WrongEncoding,
                        fileInfo.Name, detectedEncoding.EncodingName));
                }
            }
        }

        internal static string RemoveNoScript(string content)
        {
            if (String.IsNullOrEmpty(content))
            {
                return content;
            }

            // Lazy matching with Singleline removes each noscript block separately, even across
            // line breaks. Example: '<p>a</p><noscript>' followed by a line break and
            // '<img/></noscript>' becomes '<p>a</p>'.
            content = Regex.Replace(content, "<noscript[^>]*>.*?</noscript>", String.Empty,
                RegexOptions.IgnoreCase | RegexOptions.Singleline);

            return content;
        }

        internal static string ChangeNewsArea(string content)
        {
            if (String.IsNullOrEmpty(content))
            {
                return content;
            }

            // Any whitespace between the tokens, including line breaks, is accepted, and the
            // replacement writes single spaces. Example: 'If newsitem.IsActive and
            // newsitem.StyleName = "News" Then' becomes a test of AreaName against "2 - News".
            content = Regex.Replace(content, @"if\s+newsitem\.IsActive\s+and\s+newsitem\.StyleName\s+=\s+""News""\s+then",
                "if newsitem.IsActive and newsitem.AreaName = \"2 - News\" then",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);

            content = Regex.Replace(content, @"if\s+item\.IsActive\s+and\s+item\.StyleName\s+=\s+""News""\s+then",
                "if item.IsActive and item.AreaName = \"2 - News\" then",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);

            return content;
        }

        public static void RenameAreas(TemplateProject templateProject)
        {
            FromV10.TemplateProjectUpgradeHelper.IterateTemplateHtmlFiles(templateProject, fileContent =>
            {
                // Drops one digit and ' - ' from the start of an area-name value, so value="2 -
                // News" /> becomes value="News" />. Values with two leading digits, or with spaces
                // in the rest of the name, do not match and stay unchanged.
                string replacedValue = Regex.Replace(fileContent,
                    "(<zp:param name=\"area-name\" value=\")\\d - (\\w+\" />)", "$1$2",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline);

                return replacedValue;
            });
        }

        /// <summary>
        /// The file is loaded and saved once per grid name, so each pass sees the earlier
        /// deletions. Only grids whose type is Area are removed, and Reload runs once at the end.
        /// </summary>
        public static void DeleteAreaGrids(TemplateProject templateProject, params string[] gridNames)
        {
            foreach (string gridName in gridNames)
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(templateProject.XmlFilePath);

                XmlNodeList nodesToDelete = xmlDoc.SelectNodes(String.Format(
                    "/template/grids/grid[@name='{0}' and @type='Area']", gridName));

                if (nodesToDelete != null) {
                    foreach (XmlNode nodeToDelete in nodesToDelete) {
                        if (nodeToDelete.ParentNode != null) {
                            nodeToDelete.ParentNode.RemoveChild(nodeToDelete);
                        }
                    }

                    xmlDoc.Save(templateProject.XmlFilePath);
                }
            }
            
            templateProject.Reload();
        }

        /// <summary>
        /// Rewrites legacy font tag markup found in any node value, such as CDATA content, into
        /// plain HTML. The heading tag becomes an element named by #data(name_level) with its
        /// alignment as inline style, and the caption tag becomes a span with class
        /// bildunterschrift. String.Replace is ordinal and case-sensitive, so only exact spellings
        /// change.
        /// </summary>
        public static void ReplaceLegacyFontTagTemplates(TemplateProject templateProject)
        {
            XmlDocument xmlDocumentTpl = new XmlDocument();
            xmlDocumentTpl.Load(templateProject.XmlFilePath);

            XmlDocumentExtensions.IterateThroughAllNodes(xmlDocumentTpl, node =>
            {
                if (!string.IsNullOrEmpty(node.Value))
                    {
                    node.Value = node.Value.Replace("<zp:tag name=\"font_Überschrift\">#data(name)</zp:tag>",
                        "<#data(name_level) style=\"text-align:#data(name_align)\">#data(name)</#data(name_level)>");

                    node.Value = node.Value.Replace("<zp:tag name=\"font_Überschrift\">#data(name)</zp:tag>",
                    "<#data(name_level) style=\"text-align:#data(name_align)\">#data(name)</#data(name_level)>");

                    node.Value = node.Value.Replace("<zp:tag name=\"font_Bildunterschrift\">#data(Titel)</zp:tag>",
                        "<span class=\"bildunterschrift\">#data(Titel)</span>");
                }
            });

            xmlDocumentTpl.Save(templateProject.XmlFilePath);
            templateProject.Reload();
        }
    }
}
