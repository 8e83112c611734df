/*
 * Holds the root style categories of a web project and converts the whole list to and from an XML
 * string: a rootCategories element with one rootCategory element per item.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles {
    public class WebStyleRootCategoryCollection : List<WebStyleRootCategory> {
        public void LoadFromXml(WebProject webProject, string xml) {
            // Null or empty XML leaves the list unchanged; parsed categories are appended to any
            // existing items rather than replacing them.
            if (!string.IsNullOrEmpty(xml)) {
                var document = new XmlDocument();
                document.LoadXml(xml);
                XmlNodeList nodeList = document.SelectNodes("/rootCategories/rootCategory");
                if (nodeList != null) {
                    foreach (XmlNode node in nodeList) {
                        var rootCategory = new WebStyleRootCategory(webProject);
                        rootCategory.LoadFromXml(node);
                        Add(rootCategory);
                    }
                    // Sorts the whole list, existing items included, by order position and then UI
                    // name.
                    Sort();
                }
            }
        }

        public string StoreToXml() {
            // An empty list is stored as null, which LoadFromXml treats as nothing to load.
            if (Count > 0) {
                var document = new XmlDocument();
                XmlElement rootCategories = document.CreateElement("rootCategories");
                document.AppendChild(rootCategories);
                foreach(WebStyleRootCategory category in this){
                    XmlElement rootCategory = document.CreateElement("rootCategory");
                    rootCategories.AppendChild(rootCategory);
                    category.StoreToXml(rootCategory);
                }
                return document.OuterXml;
            }
            return null;
        }

        public WebStyleRootCategory GetByInternalName(string internalName) {
            if (string.IsNullOrEmpty(internalName)) {
                return null;
            }
            foreach(WebStyleRootCategory category in this){
                // Returns the first match, comparing names case-insensitively under the invariant
                // culture; a null or empty name returns null before the search.
                if (String.Compare(category.InternalName, internalName, StringComparison.InvariantCultureIgnoreCase) == 0) {
                    return category;
                }
            }
            return null;
        }
    }
}
