/*
 * Keeps an unsaved snapshot of one article's editable fields as XML in the project's per-user
 * dynamic settings, and can write it back into the article. Save serializes with addAttribute and
 * addChildNode, and Restore parses with readAttribute and readChildNode, so both sides must agree
 * on every element and attribute name. The settings key comes from the article's ID and
 * lower-cased style name, and getKey throws for an empty article. CanRestore and Clear check
 * IsEmpty before building the key, but Save and Restore do not. Writes are flushed at once.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Editing;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Core
{
    public class WebArticleAutoSaveController
    {
        /// <summary>
        /// The only state, fixed at construction; every call reads and writes this one article's
        /// snapshot entry.
        /// </summary>
        private readonly WebArticle _article;

        public WebArticleAutoSaveController(WebArticle article)
        {
            if (article == null)
            {
                throw new ArgumentNullException("article");
            }
            _article = article;
        }

        /// <summary>
        /// Overwrites any earlier snapshot for the same key, so only the latest save can be
        /// restored.
        /// </summary>
        public void Save()
        {
            var xml = serializeArticleToXml(_article);
            _article.WebProject.SettingsDynamicUser[getKey(_article)] = xml;
            _article.WebProject.SettingsDynamicUser.Flush();
        }

        /// <summary>
        /// Without the IsEmpty guard getKey would throw; setting the entry to null also makes
        /// CanRestore's String test fail afterwards.
        /// </summary>
        public void Clear()
        {
            if (!_article.IsEmpty)
            {
                _article.WebProject.SettingsDynamicUser[getKey(_article)] = null;
                _article.WebProject.SettingsDynamicUser.Flush();
            }
        }

        /// <summary>
        /// Scalars use the invariant culture so Restore, which also parses with it, reads the same
        /// text whatever the user's culture is.
        /// </summary>
        private static String serializeArticleToXml(WebArticle article)
        {
            var xml = XmlHelper.CreateDocument(Encoding.UTF8);

            var nodeArticle = xml.CreateElement("article");
            xml.AppendChild(nodeArticle);

            addAttribute(nodeArticle, "activeBegin", article.ActiveBegin.ToString(CultureInfo.InvariantCulture));
            addAttribute(nodeArticle, "activeEnd", article.ActiveEnd.ToString(CultureInfo.InvariantCulture));
            addAttribute(nodeArticle, "alwaysBuild", article.AlwaysBuild.ToString(CultureInfo.InvariantCulture));
            addAttribute(nodeArticle, "areaName", article.AreaName);
            addAttribute(nodeArticle, "isActive", article.IsActive.ToString(CultureInfo.InvariantCulture));
            addAttribute(nodeArticle, "objectID", article.ObjectID);
            addAttribute(nodeArticle, "rssFlag", article.RssFlag.ToString(CultureInfo.InvariantCulture));
            addAttribute(nodeArticle, "styleName", article.StyleName);
            addAttribute(nodeArticle, "editorType", article.EditorType.ToString());
            addAttribute(nodeArticle, "orderPosition", article.OrderPosition.ToString(CultureInfo.InvariantCulture));
            // Name and excerpt go into child elements, not attributes, and Restore reads them back
            // with readChildNode.
            addChildNode(nodeArticle, "name", article.Name);
            addChildNode(nodeArticle, "excerpt", article.Excerpt);
            addAttribute(nodeArticle, "itemTemplateName", article.ItemTemplateName);

            addAttribute(nodeArticle, "editingMode", article.EditingMode.ToString());

            foreach (var x in article.Values)
            {
                // A null value is written as an empty element, so it restores as an empty string,
                // not null. Every value comes back as a string, whatever its type was when saved.
                var nodeValue = addChildNode(nodeArticle, "value", x.Value?.ToString() ?? String.Empty);
                addAttribute(nodeValue, "name", x.Key);
            }

            foreach (var x in article.DynamicSettings)
            {
                var nodeItem = addChildNode(nodeArticle, "dynamicSetting", x.Value ?? String.Empty);
                addAttribute(nodeItem, "name", x.Key);
            }

            return xml.OuterXml;
        }

        /// <summary>
        /// A missing entry or an empty string leaves the article unchanged. An empty article makes
        /// getKey throw here.
        /// </summary>
        public void Restore()
        {
            var xml = _article.WebProject.SettingsDynamicUser[getKey(_article)] as String;
            if (!String.IsNullOrEmpty(xml))
            {
                restoreArticleFromXml(xml, _article);
            }
        }

        private static void restoreArticleFromXml(String xml, WebArticle pageItem)
        {
            var document = new XmlDocument();
            // With no resolver, LoadXml does not fetch external DTDs or entities named in the
            // stored text.
            document.XmlResolver = null;
            document.LoadXml(xml);

            // Looks for an article element directly under the document. If there is none, nothing
            // is changed.
            var nodeArticle = document.SelectSingleNode("article");
            if (nodeArticle != null)
            {
                pageItem.Name = readChildNode(nodeArticle, "name");

                pageItem.ActiveBegin = ConvertHelper.ToDateTime(readAttribute(nodeArticle, "activeBegin"),
                    CultureInfo.InvariantCulture);
                pageItem.ActiveEnd = ConvertHelper.ToDateTime(readAttribute(nodeArticle, "activeEnd"),
                    CultureInfo.InvariantCulture);
                pageItem.AlwaysBuild = ConvertHelper.ToBoolean(readAttribute(nodeArticle, "alwaysBuild"),
                    CultureInfo.InvariantCulture);
                pageItem.AreaName = readAttribute(nodeArticle, "areaName");
                pageItem.IsActive = ConvertHelper.ToBoolean(readAttribute(nodeArticle, "isActive"),
                    CultureInfo.InvariantCulture);
                pageItem.ObjectID = readAttribute(nodeArticle, "objectID");
                pageItem.RssFlag = ConvertHelper.ToBoolean(readAttribute(nodeArticle, "rssFlag"),
                    CultureInfo.InvariantCulture);
                pageItem.StyleName = readAttribute(nodeArticle, "styleName");
                pageItem.EditorType =
                    ConvertHelper.ToEnum<ArticleEditorType>(readAttribute(nodeArticle, "editorType"));
                pageItem.OrderPosition = ConvertHelper.ToInt32(readAttribute(nodeArticle, "orderPosition"),
                    CultureInfo.InvariantCulture);

                pageItem.Excerpt = readChildNode(nodeArticle, "excerpt");

                pageItem.ItemTemplateName = readAttribute(nodeArticle, "itemTemplateName");
                pageItem.EditingMode =
                    ConvertHelper.ToEnum<EditingMode>(readAttribute(nodeArticle, "editingMode"));

                // Stored entries are merged into the existing dictionaries: saved keys are
                // overwritten, and keys absent from the snapshot keep their current values.
                var nodeValues = nodeArticle.SelectNodes("value");
                if (nodeValues != null)
                {
                    foreach (XmlNode nodeValue in nodeValues)
                    {
                        var key = readAttribute(nodeValue, "name");
                        var value = nodeValue.InnerText;
                        pageItem.Values[key] = value;
                    }
                }

                var nodeDynamicSettings = nodeArticle.SelectNodes("dynamicSetting");
                if (nodeDynamicSettings != null)
                {
                    foreach (XmlNode nodeDynamicSetting in nodeDynamicSettings)
                    {
                        var key = readAttribute(nodeDynamicSetting, "name");
                        var value = nodeDynamicSetting.InnerText;
                        pageItem.DynamicSettings[key] = value;
                    }
                }
            }
        }

        /// <summary>
        /// IsEmpty is tested first so getKey cannot throw. An empty string still counts as
        /// restorable here, although Restore would skip it.
        /// </summary>
        public Boolean CanRestore()
        {
            return !_article.IsEmpty &&
                   _article.WebProject.SettingsDynamicUser[getKey(_article)] is String;
        }

        /// <summary>
        /// For example, ID 42 with style "Blog" gives the key "article-autosave-42.blog", so each
        /// article and style pair has its own snapshot.
        /// </summary>
        private static String getKey(WebArticle article)
        {
            if (article.IsEmpty)
            {
                throw new Exception("Kann leeren Artikel nicht automatisch speichern.");
            }
            return String.Format("article-autosave-{0}.{1}", article.ID, article.StyleName.ToLowerInvariant());
        }

        /// <summary>
        /// The node must belong to a document, because the attribute is created through its
        /// OwnerDocument.
        /// </summary>
        private static void addAttribute(XmlNode node, String name, String value)
        {
            if (node.OwnerDocument == null)
            {
                throw new ArgumentOutOfRangeException("node");
            }
            var attribute = node.OwnerDocument.CreateAttribute(name);
            attribute.Value = value;
            node.Attributes?.Append(attribute);
        }

        private static XmlElement addChildNode(XmlNode node, String name, String value)
        {
            if (node.OwnerDocument == null)
            {
                throw new ArgumentOutOfRangeException("node");
            }
            var childNode = node.OwnerDocument.CreateElement(name);
            // A null or empty value leaves the element without text. Reading it back through
            // InnerText yields an empty string.
            if (!String.IsNullOrEmpty(value))
            {
                childNode.InnerText = value;
            }
            node.AppendChild(childNode);
            return childNode;
        }

        private static String readAttribute(XmlNode node, String name)
        {
            if (node.OwnerDocument == null)
            {
                throw new ArgumentOutOfRangeException("node");
            }
            // A missing attribute yields null, which is what the converters in
            // restoreArticleFromXml receive.
            var attribute = node.Attributes?.GetNamedItem(name);
            return attribute == null ? null : attribute.Value;
        }

        private static String readChildNode(XmlNode node, String name)
        {
            if (node.OwnerDocument == null)
            {
                throw new ArgumentOutOfRangeException("node");
            }
            // Only direct children are searched. The first one with a matching name wins, and null
            // is returned if none match.
            return node.ChildNodes.Cast<XmlNode>()
                .Where(childNode => childNode.Name == name)
                .Select(childNode => childNode.InnerText)
                .FirstOrDefault();
        }
    }
}
