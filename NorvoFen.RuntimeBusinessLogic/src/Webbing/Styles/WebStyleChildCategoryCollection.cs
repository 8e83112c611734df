/*
 * List of a web style's child categories. It loads from and stores to childCategory XML elements
 * and finds entries by internal name.
 */
using System.Collections.Generic;
using System.Xml;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles
{
    public class WebStyleChildCategoryCollection : List<WebStyleChildCategory>
    {
        public void LoadFromXml(XmlNode childCategoriesNode)
        {
            if (childCategoriesNode != null)
            {
                // Only direct childCategory children are selected, and each one is read through
                // WebStyleChildCategory.LoadFromXml.
                var nl=childCategoriesNode.SelectNodes("childCategory");
                if (nl != null)
                {
                    foreach (XmlNode childNode in nl)
                    {
                        var cchild = new WebStyleChildCategory();
                        cchild.LoadFromXml(childNode);

                        Add(cchild);
                    }

                    // Sorts by order position, then by UI name ignoring case. Entries already in
                    // the list before the load are kept and sorted along with the new ones.
                    Sort();
                }
            }
        }

        public void StoreToXml(XmlElement childCategoriesNode)
        {
            if (Count > 0)
            {
                foreach (var childCategory in this)
                {
                    // Elements are created in the owner document of the target node. A node
                    // without one gets no elements.
                    if (childCategoriesNode.OwnerDocument != null)
                    {
                        var element = childCategoriesNode.OwnerDocument.CreateElement("childCategory");
                        childCategoriesNode.AppendChild(element);

                        childCategory.StoreToXml(element);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first entry whose internal name matches, ignoring case. It returns null for
        /// a null or empty name or when nothing matches.
        /// </summary>
        public WebStyleChildCategory GetByInternalName(string internalName)
        {
            if (string.IsNullOrEmpty(internalName))
            {
                return null;
            }

            foreach (var item in this)
            {
                if (string.Compare(item.InternalName, internalName, System.StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    return item;
                }
            }

            return null;
        }
    }
}
