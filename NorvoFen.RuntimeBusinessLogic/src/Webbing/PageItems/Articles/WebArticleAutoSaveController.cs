/*
 * Keeps an unsaved draft of one WebArticle in the project's per-user dynamic settings and puts it
 * back later. Save turns the article's properties, name, excerpt and element values into an XML
 * string and stores it under a key built from the article's ID and style name. Restore reads that
 * string and copies the stored fields back onto the same article, while CanRestore and Clear test
 * for the entry or remove it. Save and Clear call Flush right after their assignment. Because the
 * key includes StyleName, a style change between Save and Restore makes the later calls look under
 * a different key.
 */
using System;
using System.Globalization;
using System.Text;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles {
    public class WebArticleAutoSaveController {
        private readonly WebArticle _article;

        /// <summary>
        /// Every method reaches the settings through the stored article, so a null article is
        /// rejected here rather than failing later.
        /// </summary>
        public WebArticleAutoSaveController(WebArticle article) {
            if (article == null) {
                throw new ArgumentNullException("article");
            }
            this._article = article;
        }

        public void Save() {
            string xml = serializeArticleToXml(this._article);
            // Overwrites any earlier draft under the same key, so one draft is kept per article ID
            // and style name.
            this._article.WebProject.SettingsDynamicUser[getKey(this._article)] = xml;
            this._article.WebProject.SettingsDynamicUser.Flush();
        }

        public void Clear() {
            // Storing null hides the draft from CanRestore, since null is not a string, and
            // Restore skips it too.
            this._article.WebProject.SettingsDynamicUser[getKey(this._article)] = null;
            this._article.WebProject.SettingsDynamicUser.Flush();
        }

        private static string serializeArticleToXml(WebArticle article) {
            XmlDocument doc = XmlHelper.CreateDocument(Encoding.UTF8);
            XmlElement node = doc.CreateElement("article");
            doc.AppendChild(node);
            // Dates, flags and numbers are written with the invariant culture, which
            // restoreArticleFromXml also uses to parse them, so a draft saved under one UI culture
            // reads back the same under another.
            addAttribute(node, "activeBegin", article.ActiveBegin.ToString(CultureInfo.InvariantCulture));
            addAttribute(node, "activeEnd", article.ActiveEnd.ToString(CultureInfo.InvariantCulture));
            addAttribute(node, "alwaysBuild", article.AlwaysBuild.ToString(CultureInfo.InvariantCulture));
            addAttribute(node, "areaName", article.AreaName);
            addAttribute(node, "isActive", article.IsActive.ToString(CultureInfo.InvariantCulture));
            addAttribute(node, "dontCache", article.DontCache.ToString(CultureInfo.InvariantCulture));
            addAttribute(node, "objectID", article.ObjectID);
            addAttribute(node, "rssFlag", article.RssFlag.ToString(CultureInfo.InvariantCulture));
            // Appending string.Empty turns a null Type or MetaInfo into an empty string instead of
            // passing null; for an enum value the concatenation yields its name.
            addAttribute(node, "type", article.Type + string.Empty);
            addAttribute(node, "styleName", article.StyleName);
            addAttribute(node, "metaInfo", article.MetaInfo + string.Empty);

            addAttribute(node, "orderPosition", article.OrderPosition.ToString(CultureInfo.InvariantCulture));
            
            // Name and excerpt go into child elements rather than attributes; a null or empty name
            // becomes an empty element, which reads back as an empty string, not null.
            addChildNode(node, "name", article.Name);
            addChildNode(node, "excerpt", article.Excerpt);
         
            addAttribute(node, "itemTemplateName", article.ItemTemplateName);

            // Each element value becomes a value child whose name attribute holds the key and
            // whose text holds the value's ToString result, with a null value stored as empty
            // text; on restore every value comes back as a string.
            foreach (var element in article.Values) {
                XmlElement elementNode = addChildNode(node, "value", element.Value == null ? string.Empty : element.Value.ToString());
                addAttribute(elementNode, "name", element.Key.ToString());
             
            }

            return doc.OuterXml;
        }

        public void Restore() {
            // The as-cast yields null for a missing entry or a non-string object, and the empty
            // check then skips restoring.
            string autoSaveInfo = this._article.WebProject.SettingsDynamicUser[getKey(this._article)] as string;
            if (string.IsNullOrEmpty(autoSaveInfo) == false) {
                restoreArticleFromXml(autoSaveInfo, this._article);
            }
        }

        private static void restoreArticleFromXml(string xml, WebArticle pageItem) {
            XmlDocument doc = new XmlDocument();
            // LoadXml throws XmlException if the stored text is not well-formed XML, and nothing
            // here catches it.
            doc.LoadXml(xml);
            // Selects the root element written by serializeArticleToXml; a document with any other
            // root leaves the article untouched.
            XmlNode articleNode = doc.SelectSingleNode("article");
            if (articleNode != null) {

        
                pageItem.Name = readChildNode(articleNode, "name");
                // A missing attribute reads as null and is passed on to ConvertHelper as null.
                pageItem.ActiveBegin = ConvertHelper.ToDateTime(readAttribute(articleNode, "activeBegin"), CultureInfo.InvariantCulture);
                pageItem.ActiveEnd = ConvertHelper.ToDateTime(readAttribute(articleNode, "activeEnd"), CultureInfo.InvariantCulture);
                pageItem.AlwaysBuild = ConvertHelper.ToBoolean(readAttribute(articleNode, "alwaysBuild"), CultureInfo.InvariantCulture);
                pageItem.AreaName = readAttribute(articleNode, "areaName");
                pageItem.IsActive = ConvertHelper.ToBoolean(readAttribute(articleNode, "isActive"), CultureInfo.InvariantCulture);
                pageItem.DontCache = ConvertHelper.ToBoolean(readAttribute(articleNode, "dontCache"), CultureInfo.InvariantCulture);
                pageItem.ObjectID = readAttribute(articleNode, "objectID");
                pageItem.RssFlag = ConvertHelper.ToBoolean(readAttribute(articleNode, "rssFlag"), CultureInfo.InvariantCulture);

                pageItem.StyleName = readAttribute(articleNode, "styleName");
                pageItem.MetaInfo = ConvertHelper.ToEnum<PageItemMetaInfo>(readAttribute(articleNode, "metaInfo"));

                pageItem.OrderPosition = ConvertHelper.ToInt32(readAttribute(articleNode, "orderPosition"), CultureInfo.InvariantCulture);
                // A stored draft without an excerpt element reads null here.
                pageItem.Excerpt = readChildNode(articleNode, "excerpt");
                pageItem.ItemTemplateName = readAttribute(articleNode, "itemTemplateName");

                XmlNodeList elementNodes = articleNode.SelectNodes("value");
                if (elementNodes != null) {
                    foreach (XmlNode elementNode in elementNodes) {
                        string name = readAttribute(elementNode, "name");
                        string value = elementNode.InnerText;
                        // Assigns by name, so stored values replace same-named entries, while
                        // entries absent from the draft keep their current values.
                        pageItem.Values[name] = value;
                    }
                }
            }
        }

        public bool CanRestore() {
            // True for any stored string, even an empty one, although Restore ignores empty
            // strings.
            return this._article.WebProject.SettingsDynamicUser[getKey(this._article)] is string;
        }

        private string getKey(WebPageItem article) {
            // StyleName must be non-null or ToLowerInvariant throws; example: ID 42 with style
            // "Main" gives "article-autosave-42.main".
            return string.Format("article-autosave-{0}.{1}", article.ID, article.StyleName.ToLowerInvariant());
        }

        #region Helper
        private static void addAttribute(XmlNode node, string name, string value) {
            // OwnerDocument is null only for an XmlDocument itself, so passing the document
            // instead of one of its nodes throws here; the other three helpers open with the same
            // guard.
            if (node.OwnerDocument == null) {
                throw new ArgumentOutOfRangeException("node");
            }

            XmlAttribute attribute = node.OwnerDocument.CreateAttribute(name);
            attribute.Value = value;
            if (node.Attributes != null) {
                node.Attributes.Append(attribute);
            }
        }

        private static XmlElement addChildNode(XmlNode node, string name, string value) {
            if (node.OwnerDocument == null) {
                throw new ArgumentOutOfRangeException("node");
            }

            XmlElement childNode = node.OwnerDocument.CreateElement(name);
            // Leaving the text unset for null or empty values keeps the element empty, so
            // readChildNode later returns an empty string for it.
            if (string.IsNullOrEmpty(value) == false) {
                childNode.InnerText = value;
            }
            node.AppendChild(childNode);
            return childNode;
        }

        private static string readAttribute(XmlNode node, string name) {
            if (node.OwnerDocument == null) {
                throw new ArgumentOutOfRangeException("node");
            }

            if (node.Attributes == null) {
                return null;
            }

            // Returns null when the attribute is absent, so callers can tell a missing attribute
            // from an empty one.
            XmlNode namedItem = node.Attributes.GetNamedItem(name);
            if (namedItem != null) {
                return namedItem.Value;
            }
            return null;
        }

        private static string readChildNode(XmlNode node, string name) {
            if (node.OwnerDocument == null) {
                throw new ArgumentOutOfRangeException("node");
            }

            // Takes the text of the first direct child with exactly this name; later children with
            // the same name are ignored.
            foreach (XmlNode childNode in node.ChildNodes) {
                if (childNode.Name == name) {
                    return childNode.InnerText;
                }
            }
            return null;
        }
        #endregion
    }
}
