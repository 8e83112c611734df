/*
 * Holds a web project's root style categories and converts them to and from an XML string made of
 * a rootCategories element containing rootCategory elements.
 */
using System.Collections.Generic;
using System.Xml;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles
{
    public class WebStyleRootCategoryCollection : List<WebStyleRootCategory>
    {
        public void LoadFromXml(WebProject webProject, string xml)
        {
            // Null or empty input leaves the list unchanged; loaded categories are appended to any
            // existing ones, not swapped in for them.
            if (string.IsNullOrEmpty(xml) == false)
            {
                var doc = new XmlDocument();
                doc.LoadXml(xml);

                XmlNodeList nodes = doc.SelectNodes("/rootCategories/rootCategory");

                if (nodes != null)
                {
                    foreach (XmlNode node in nodes)
                    {
                        var rootCategory = new WebStyleRootCategory(webProject);
                        rootCategory.LoadFromXml(node);
                        Add(rootCategory);
                    }

                    // Orders by OrderPosition, then by UIName ignoring case: positions 2 'Text', 1
                    // 'Zeta' and 1 'alpha' sort as alpha, Zeta, Text.
                    Sort();
                }
            }
        }

        public string StoreToXml()
        {
            // An empty list is stored as null, not as an empty root element.
            if (Count <= 0)
            {
                return null;
            }

            var doc = new XmlDocument();
            XmlElement rootNode = doc.CreateElement("rootCategories");
            doc.AppendChild(rootNode);

            foreach (WebStyleRootCategory styleRootCategory in this)
            {
                XmlElement element = doc.CreateElement("rootCategory");
                rootNode.AppendChild(element);
                styleRootCategory.StoreToXml(element);
            }

            return doc.OuterXml;
        }

        public WebStyleRootCategory GetByInternalName(string internalName)
        {
            if (string.IsNullOrEmpty(internalName))
            {
                return null;
            }

            foreach(WebStyleRootCategory item in this)
            {
                // Returns the first match ignoring case; a null or empty name returns null without
                // searching.
                if (string.Compare(item.InternalName, internalName, System.StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    return item;
                }
            }

            return null;
        }
    }
}
