/*
 * Keeps an unsaved copy of a WebArticle in the project's per-user dynamic settings so it can be
 * brought back later. Save turns the article's dates, flags, names, style, meta info, order
 * position, template name and Values entries into an XML string with one article root element, and
 * stores it under a key built from the article's ID and lower-cased style name. Restore reads that
 * string back and copies the fields onto the same article instance, and Clear stores null under
 * the key. Save and Clear each call Flush right after writing the entry.
 */
using System;
using System.Globalization;
using System.Text;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;


namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles
{
    public class WebArticleAutoSaveController
    {
        #region Private Fields (1) 

        /// <summary>
        /// The article that every method reads or writes; its WebProject supplies the settings
        /// store, and its ID and StyleName form the key.
        /// </summary>
        private readonly WebArticle _article;

        #endregion Private Fields 

        #region Constructors (1) 


        public WebArticleAutoSaveController(WebArticle article)
        {
            if (article == null)
            {
                throw new ArgumentNullException("article");
            }
            _article = article;
        }

        #endregion Constructors 

        #region Public Methods (3) 

        /// <summary>
        /// Overwrites any earlier autosave for the same key. Flush runs after the assignment so the
        /// stored value includes the XML just built.
        /// </summary>
        public void Save()
        {
            var xml = serializeArticleToXml(_article);
            _article.WebProject.SettingsDynamicUser[getKey(_article)] = xml;
            _article.WebProject.SettingsDynamicUser.Flush();
        }


        /// <summary>
        /// Storing null makes CanRestore return false afterwards, because null is not a string.
        /// </summary>
        public void Clear()
        {
            _article.WebProject.SettingsDynamicUser[getKey(_article)] = null;
            _article.WebProject.SettingsDynamicUser.Flush();
        }


        /// <summary>
        /// Does nothing when the key holds no string or holds an empty string. Because getKey reads
        /// StyleName, a restore that changes StyleName makes later calls use a different key.
        /// </summary>
        public void Restore()
        {
            var xml = _article.WebProject.SettingsDynamicUser[getKey(_article)] as string;
            if (!String.IsNullOrEmpty(xml))
            {
                restoreArticleFromXml(xml, _article);
            }
        }

        #endregion Public Methods 

        #region Public Properties (1) 


        /// <summary>
        /// Returns true for any string value, including an empty one, which Restore then skips.
        /// </summary>
        public bool CanRestore()
        {
            return (_article.WebProject.SettingsDynamicUser[getKey(_article)] is string);
        }

        #endregion Public Properties 

        #region Private Methods (10) 

        /// <summary>
        /// An article with ID 42 and StyleName "Main" gives "article-autosave-42.main". A null
        /// StyleName throws here, so every public method needs it set.
        /// </summary>
        private string getKey(WebPageItem article)
        {
            return String.Format("article-autosave-{0}.{1}", article.ID, article.StyleName.ToLowerInvariant());
        }


        #region serialize / restore internals

        /// <summary>
        /// Numbers, dates and booleans are written with the invariant culture, so
        /// restoreArticleFromXml can read them back with the same culture whatever the user's
        /// locale. Name and Excerpt become child elements, and the other scalar fields become
        /// attributes.
        /// </summary>
        private static string serializeArticleToXml(WebArticle article)
        {
            var doc = XmlHelper.CreateDocument(Encoding.UTF8);
            var articleNode = doc.CreateElement("article");
            doc.AppendChild(articleNode);

            addAttribute(articleNode, "activeBegin", article.ActiveBegin.ToString(CultureInfo.InvariantCulture));
            addAttribute(articleNode, "activeEnd", article.ActiveEnd.ToString(CultureInfo.InvariantCulture));
            addAttribute(articleNode, "alwaysBuild", article.AlwaysBuild.ToString(CultureInfo.InvariantCulture));
            addAttribute(articleNode, "areaName", article.AreaName);           
            addAttribute(articleNode, "isActive", article.IsActive.ToString(CultureInfo.InvariantCulture));
            addAttribute(articleNode, "dontCache", article.DontCache.ToString(CultureInfo.InvariantCulture));
            addAttribute(articleNode, "objectID", article.ObjectID);            
            addAttribute(articleNode, "rssFlag", article.RssFlag.ToString(CultureInfo.InvariantCulture));            
            addAttribute(articleNode, "type", article.Type.ToString());            
            addAttribute(articleNode, "styleName", article.StyleName);
            addAttribute(articleNode, "metaInfo", article.MetaInfo.ToString());            
            addAttribute(articleNode, "orderPosition", article.OrderPosition.ToString(CultureInfo.InvariantCulture));
            addChildNode(articleNode, "name", article.Name);            
            addChildNode(articleNode, "excerpt", article.Excerpt);
            addAttribute(articleNode, "itemTemplateName", article.ItemTemplateName);
            
            // Each entry becomes a value element with a name attribute. A null value is written as
            // an empty element and comes back as an empty string, not null.
            foreach (var kvPair in article.Values)
            {
                var valueElement = addChildNode(articleNode, "value", (kvPair.Value == null ? String.Empty : kvPair.Value.ToString()));
                addAttribute(valueElement, "name", kvPair.Key.ToString());
            }

            return doc.OuterXml;
        }

        /// <summary>
        /// XML whose root is not an article element changes nothing. A missing name or excerpt
        /// element yields null, and an empty one yields an empty string.
        /// </summary>
        private static void restoreArticleFromXml(string xml, WebArticle pageItem)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);

            var articleNode = doc.SelectSingleNode("article");
            if (articleNode != null)
            {
                pageItem.Name = readChildNode(articleNode, "name");
                pageItem.ActiveBegin = ConvertHelper.ToDateTime(readAttribute(articleNode, "activeBegin"), CultureInfo.InvariantCulture);
                pageItem.ActiveEnd = ConvertHelper.ToDateTime(readAttribute(articleNode, "activeEnd"), CultureInfo.InvariantCulture);
                pageItem.AlwaysBuild = ConvertHelper.ToBoolean(readAttribute(articleNode, "alwaysBuild"), CultureInfo.InvariantCulture);
                pageItem.AreaName = readAttribute(articleNode, "areaName");
                pageItem.IsActive = ConvertHelper.ToBoolean(readAttribute(articleNode, "isActive"), CultureInfo.InvariantCulture);
                pageItem.DontCache = ConvertHelper.ToBoolean(readAttribute(articleNode, "dontCache"), CultureInfo.InvariantCulture);
                pageItem.ObjectID = readAttribute(articleNode, "objectID");
                pageItem.RssFlag = ConvertHelper.ToBoolean(readAttribute(articleNode, "rssFlag"), CultureInfo.InvariantCulture);
                pageItem.StyleName = readAttribute(articleNode, "styleName");
                pageItem.MetaInfo = ConvertHelper.ToEnum<Common.PageItemMetaInfo>(readAttribute(articleNode, "metaInfo"));
                pageItem.OrderPosition = ConvertHelper.ToInt32(readAttribute(articleNode, "orderPosition"), CultureInfo.InvariantCulture);
                pageItem.Excerpt =readChildNode(articleNode, "excerpt");
                pageItem.ItemTemplateName = readAttribute(articleNode, "itemTemplateName");

                // Only keys present in the XML are assigned, so Values entries that were added
                // after the save keep their current values.
                var values = articleNode.SelectNodes("value");
                if (values != null)
                {
                    foreach (XmlNode node in values)
                    {
                        var key = readAttribute(node, "name");
                        var value = node.InnerText;
                        pageItem.Values[key] = value;
                    }
                }
            }
        }

        /// <summary>
        /// Throws when the node belongs to no document. Nodes without an attribute collection,
        /// which are non-element nodes, silently get no attribute.
        /// </summary>
        private static void addAttribute(XmlNode node, string name, string value)
        {
            if (node.OwnerDocument == null)
            {
                throw new ArgumentOutOfRangeException("node");
            }
            var att = node.OwnerDocument.CreateAttribute(name);
            att.Value = value;

            if (node.Attributes != null)
            {
                node.Attributes.Append(att);
            }
        }


        /// <summary>
        /// Null or empty text leaves the element empty, but the element is still appended and
        /// returned so callers can add attributes to it.
        /// </summary>
        private static XmlElement addChildNode(XmlNode node, string name, string value)
        {
            if (node.OwnerDocument == null)
            {
                throw new ArgumentOutOfRangeException("node");
            }
            var resultNode = node.OwnerDocument.CreateElement(name);
            if (!String.IsNullOrEmpty(value))
            {
                resultNode.InnerText = value;
            }
            node.AppendChild(resultNode);
            return resultNode;
        }


        /// <summary>
        /// Returns null both when the node has no attributes and when the named attribute is
        /// absent, so callers cannot tell these cases apart.
        /// </summary>
        private static string readAttribute(XmlNode node, string name)
        {
            if (node.OwnerDocument == null)
            {
                throw new ArgumentOutOfRangeException("node");
            }
            if (node.Attributes == null)
            {
                return null;
            }
            var att = node.Attributes.GetNamedItem(name);
            if (att != null)
            {
                return att.Value;
            }

            return null;
        }


        /// <summary>
        /// Returns the text of the first direct child whose name matches exactly and
        /// case-sensitively; deeper descendants are not searched.
        /// </summary>
        private static string readChildNode(XmlNode node, string name)
        {
            if (node.OwnerDocument == null)
            {
                throw new ArgumentOutOfRangeException("node");
            }
            foreach (XmlNode n in node.ChildNodes)
            {
                if (n.Name == name)
                {
                    return n.InnerText;
                }
            }
            return null;
        }
        #endregion
        #endregion Private Methods 
    }
}
