/*
 * Keeps a per-user auto-save copy of an article in its web project's SettingsDynamicUser store.
 * Save serialises the article's properties, values and dynamic settings to an XML string and
 * stores it with a timestamp under keys built from the article's ID and lowercased style name,
 * then flushes. GetRestoreInfo reports whether a copy exists and when it was saved. Restore loads
 * the XML back onto the same article. Clear removes both entries. The key helpers throw for an
 * empty article, so Save and Restore need a non-empty article, while Clear and GetRestoreInfo
 * check IsEmpty first.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Editing;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core
{
    public class WebArticleAutoSaveController
    {
        private readonly WebArticle _article;

        public WebArticleAutoSaveController(WebArticle article)
        {
            _article = article ?? throw new ArgumentNullException(nameof(article));
        }

        /// <summary>
        /// Overwrites any earlier snapshot for the same article and style. Flush is called after
        /// both keys are set, so content and date are written together.
        /// </summary>
        public void Save()
        {
            var xml = serializeArticleToXml(_article);
            _article.WebProject.SettingsDynamicUser[getKeyContent(_article)] = xml;
            // The timestamp is stored as a DateTime in local time, not as text.
            _article.WebProject.SettingsDynamicUser[getKeySaveDate(_article)] = DateTime.Now;
            _article.WebProject.SettingsDynamicUser.Flush();
        }

        /// <summary>
        /// Setting both keys to null makes GetRestoreInfo report nothing to restore. An empty
        /// article is skipped because building its keys would throw.
        /// </summary>
        public void Clear()
        {
            if (!_article.IsEmpty)
            {
                _article.WebProject.SettingsDynamicUser[getKeyContent(_article)] = null;
                _article.WebProject.SettingsDynamicUser[getKeySaveDate(_article)] = null;
                _article.WebProject.SettingsDynamicUser.Flush();
            }
        }

        /// <summary>
        /// Builds a document with one root "article" element. Scalar properties become attributes,
        /// name and excerpt become child elements, and each value and dynamic setting becomes a
        /// repeated child element named by a "name" attribute.
        /// </summary>
        private static string serializeArticleToXml(WebArticle article)
        {
            var document = XmlHelper.CreateDocument(Encoding.UTF8);
            var node = document.CreateElement("article");
            document.AppendChild(node);

            // Dates, booleans and numbers use the invariant culture, so restoring on a machine
            // with another culture parses them the same way.
            addAttribute(node, "activeBegin", article.ActiveBegin.ToString(CultureInfo.InvariantCulture));
            addAttribute(node, "activeEnd", article.ActiveEnd.ToString(CultureInfo.InvariantCulture));
            addAttribute(node, "alwaysBuild", article.AlwaysBuild.ToString(CultureInfo.InvariantCulture));
            addAttribute(node, "areaName", article.AreaName);
            addAttribute(node, "isActive", article.IsActive.ToString(CultureInfo.InvariantCulture));
            addAttribute(node, "objectID", article.ObjectID);
            addAttribute(node, "rssFlag", article.RssFlag.ToString(CultureInfo.InvariantCulture));
            addAttribute(node, "styleName", article.StyleName);
            addAttribute(node, "editorType", article.EditorType.ToString());
            addAttribute(node, "orderPosition", article.OrderPosition.ToString(CultureInfo.InvariantCulture));

            // A null or empty name or excerpt still produces an element, just with no text.
            addChildNode(node, "name", article.Name);
            addChildNode(node, "excerpt", article.Excerpt);

            addAttribute(node, "itemTemplateName", article.ItemTemplateName);
            addAttribute(node, "editingMode", article.EditingMode.ToString());

            foreach (var value in article.Values)
            {
                // Values are saved as their ToString() text, so after Restore every value comes
                // back as a string, whatever its original type.
                var childNode = addChildNode(node, "value", value.Value?.ToString() ?? string.Empty);
                addAttribute(childNode, "name", value.Key);
            }

            foreach (var dynamicSetting in article.DynamicSettings)
            {
                var childNode = addChildNode(node, "dynamicSetting", dynamicSetting.Value ?? string.Empty);
                addAttribute(childNode, "name", dynamicSetting.Key);
            }

            return document.OuterXml;
        }

        /// <summary>
        /// Does nothing when no content is stored or the stored text is empty.
        /// </summary>
        public void Restore()
        {
            var autoSaveContent = _article.WebProject.SettingsDynamicUser[getKeyContent(_article)] as string;
            if (!string.IsNullOrEmpty(autoSaveContent))
            {
                restoreArticleFromXml(autoSaveContent, _article);
            }
        }

        private static void restoreArticleFromXml(string xml, WebArticle article)
        {
            var document = new XmlDocument();
            // LoadXml throws an XmlException if the stored text is not well-formed XML.
            document.LoadXml(xml);
            // This matches the root element only when it is named "article"; any other root leaves
            // the article unchanged.
            var node = document.SelectSingleNode("article");
            if (node != null)
            {
                // readChildNode returns null only when the element is missing. A saved empty name
                // or excerpt restores as an empty string, and an empty excerpt then replaces the
                // current one.
                article.Name = readChildNode(node, "name");
                article.ActiveBegin = ConvertHelper.ToDateTime(readAttribute(node, "activeBegin"),
                    CultureInfo.InvariantCulture);
                article.ActiveEnd = ConvertHelper.ToDateTime(readAttribute(node, "activeEnd"),
                    CultureInfo.InvariantCulture);
                article.AlwaysBuild =
                    ConvertHelper.ToBoolean(readAttribute(node, "alwaysBuild"), CultureInfo.InvariantCulture);
                article.AreaName = readAttribute(node, "areaName");
                article.IsActive = ConvertHelper.ToBoolean(readAttribute(node, "isActive"), CultureInfo.InvariantCulture);
                article.ObjectID = readAttribute(node, "objectID");
                article.RssFlag = ConvertHelper.ToBoolean(readAttribute(node, "rssFlag"), CultureInfo.InvariantCulture);
                article.StyleName = readAttribute(node, "styleName");
                article.EditorType = ConvertHelper.ToEnum<ArticleEditorType>(readAttribute(node, "editorType"));
                article.OrderPosition = ConvertHelper.ToInt32(readAttribute(node, "orderPosition"),
                    CultureInfo.InvariantCulture);
                // Content without an "excerpt" element keeps the article's current excerpt.
                article.Excerpt = readChildNode(node, "excerpt") ?? article.Excerpt;
                article.ItemTemplateName = readAttribute(node, "itemTemplateName");
                article.EditingMode = ConvertHelper.ToEnum<EditingMode>(readAttribute(node, "editingMode"));

                // Saved entries overwrite matching keys in Values and DynamicSettings. Keys added
                // since the save are not removed.
                var values = node.SelectNodes("value");
                if (values != null)
                {
                    foreach (XmlNode value in values)
                    {
                        var name = readAttribute(value, "name");
                        var content = value.InnerText;
                        article.Values[name] = content;
                    }
                }

                var dynamicSettings = node.SelectNodes("dynamicSetting");

                if (dynamicSettings != null)
                {
                    foreach (XmlNode dynamicSetting in dynamicSettings)
                    {
                        var name = readAttribute(dynamicSetting, "name");
                        var content = dynamicSetting.InnerText;
                        article.DynamicSettings[name] = content;
                    }
                }
            }
        }

        /// <summary>
        /// The IsEmpty check comes first, so an empty article returns CanRestore false without
        /// reaching the throwing key helper. A cleared entry is null, which fails the string test.
        /// </summary>
        public RestoreInformation GetRestoreInfo()
        {
            var info = new RestoreInformation
            {
                CanRestore = !_article.IsEmpty && _article.WebProject.SettingsDynamicUser[getKeyContent(_article)] is string
            };
            if (info.CanRestore)
            {
                // SaveDate is filled only when the stored date is returned as text and parses with
                // the current culture. Otherwise it stays null while CanRestore remains true.
                var rawInfo = (_article.WebProject.SettingsDynamicUser[getKeySaveDate(_article)] as string) ??
                              string.Empty;
                info.SaveDate = DateTime.TryParse(rawInfo, out var dateTime) ? dateTime : null;
            }

            return info;
        }

        public sealed class RestoreInformation
        {
            public bool CanRestore { get; set; }

            public DateTime? SaveDate { get; set; }
        }

        /// <summary>
        /// For an article with ID 42 and style "NewsItem", the key is
        /// "article-autosave-content-42.newsitem", so each style of one article has its own
        /// snapshot.
        /// </summary>
        private static string getKeyContent(WebArticle article)
        {
            if (article.IsEmpty)
            {
                throw new ZpRuntimeBusinessLogicException("Kann leeren Artikel nicht automatisch speichern.");
            }

            return $"article-autosave-content-{article.ID}.{article.StyleName.ToLowerInvariant()}";
        }

        private static string getKeySaveDate(WebArticle article)
        {
            if (article.IsEmpty)
            {
                throw new ZpRuntimeBusinessLogicException("Kann leeren Artikel nicht automatisch speichern.");
            }

            return $"article-autosave-date-{article.ID}.{article.StyleName.ToLowerInvariant()}";
        }

        /// <summary>
        /// Throws for a node with no owner document, which includes an XmlDocument itself. The
        /// element is created from the owner document so it belongs to the same tree.
        /// </summary>
        private static void addAttribute(XmlNode node, string name, string value)
        {
            if (node.OwnerDocument == null)
            {
                throw new ArgumentOutOfRangeException(nameof(node));
            }

            XmlAttribute attribute = node.OwnerDocument.CreateAttribute(name);
            attribute.Value = value;
            // Attributes is null for non-element nodes, in which case the attribute is silently
            // not added.
            node.Attributes?.Append(attribute);
        }

        private static XmlElement addChildNode(XmlNode node, string name, string value)
        {
            if (node.OwnerDocument == null)
            {
                throw new ArgumentOutOfRangeException(nameof(node));
            }

            XmlElement xmlElement = node.OwnerDocument.CreateElement(name);
            if (!string.IsNullOrEmpty(value))
            {
                xmlElement.InnerText = value;
            }

            node.AppendChild(xmlElement);
            return xmlElement;
        }

        private static string? readAttribute(XmlNode node, string name)
        {
            if (node.OwnerDocument == null)
            {
                throw new ArgumentOutOfRangeException(nameof(node));
            }

            var foundAttribute = node.Attributes?.GetNamedItem(name);
            return foundAttribute?.Value;
        }

        /// <summary>
        /// Searches only direct children and returns the text of the first one whose name matches,
        /// or null if none matches.
        /// </summary>
        private static string readChildNode(XmlNode node, string name)
        {
            if (node.OwnerDocument == null)
            {
                throw new ArgumentOutOfRangeException(nameof(node));
            }

            return node.ChildNodes.Cast<XmlNode>()
                .Where(childNode => childNode.Name == name)
                .Select(childNode => childNode.InnerText)
                .FirstOrDefault();
        }
    }
}
