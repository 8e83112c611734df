/*
 * Holds one named category of a layout configuration as an ordered list of groups, read from and
 * written back to a category XML element. Load replaces the groups with one for each "group" child
 * element. Store writes the name attribute and one group element per group in list order. The
 * lookups compare names and IDs without regard to case.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts
{
    using Ralvenor.EnterpriseLibrary.Common;

    public class LayoutConfigurationCategory
    {
        private readonly List<LayoutConfigurationGroup> _groups = new List<LayoutConfigurationGroup>();
        private readonly LayoutConfiguration _configuration;
        private readonly bool _isManufacturerInstallation;
        private string _name;

        public LayoutConfigurationCategory(LayoutConfiguration configuration, bool isManufacturerInstallation)
        {
            _configuration = configuration;
            _isManufacturerInstallation = isManufacturerInstallation;
        }

        /// <summary>
        /// Searches a flattened copy of all group items and returns the first whose UniqueID
        /// matches ignoring case, or null when none does.
        /// </summary>
        public LayoutConfigurationItem GetItemByUniqueID(string uniqueID)
        {
            var items = new List<LayoutConfigurationItem>(AllItems);

            return items.Find((i) =>
                {
                    if (string.Compare(i.UniqueID, uniqueID, true) == 0)
                        return true;

                    return false;
                });
        }
        public LayoutConfigurationItem GetItemByGroupNameAndName(string groupName, string name)
        {
            // Groups are matched by name ignoring case. If a matching group lacks the item, the
            // search goes on through later groups with the same name before returning null.
            foreach (LayoutConfigurationGroup group in _groups)
            {
                if (string.Compare(group.Name, groupName, true) == 0)
                {
                    foreach (LayoutConfigurationItem item in group.Items)
                    {
                        if (string.Compare(item.Name, name, true) == 0)
                            return item;
                    }
                }
            }

            return null;
        }

        public override string ToString()
        {
            return Name;
        }

        public LayoutConfiguration Configuration
        {
            get { return _configuration; }
        }
        /// <summary>
        /// Builds a new array on every call, with items in group order; groups whose Items are null
        /// or empty add nothing.
        /// </summary>
        public LayoutConfigurationItem[] AllItems
        {
            get
            {
                var list = new List<LayoutConfigurationItem>();
                LayoutConfigurationItem[] items;

                foreach (LayoutConfigurationGroup group in _groups)
                {
                    items = group.Items;

                    if (items != null && items.Length > 0)
                        list.AddRange(items);
                }

                return list.ToArray();
            }
        }
        public string Name
        {
            get { return _name; }
        }
        public LayoutConfigurationCategoryDesignerGridProvider PropertyGridProvider
        {
            // A new provider is created on each access.
            get
            {
                return new LayoutConfigurationCategoryDesignerGridProvider(
                    this, _isManufacturerInstallation);
            }
        }
        public Layout Layout
        {
            get { return _configuration.Layout; }
        }

        internal void Load(XmlNode categoryNode)
        {
            XmlHelper.ReadAttribute(out _name, categoryNode.Attributes["name"]);

            // Clearing first means a repeated Load replaces the groups rather than appending
            // duplicates.
            _groups.Clear();

            XmlNodeList groupNodes = categoryNode.SelectNodes("group");

            if (groupNodes != null)
                foreach (XmlNode groupNode in groupNodes)
                {
                    var group = new LayoutConfigurationGroup(this);
                    group.Load(groupNode);
                    _groups.Add(group);
                }
        }

        /// <summary>
        /// The name is written as an attribute, and each group then gets a new "group" child
        /// element. Each element is attached to the category node before group.Store fills it.
        /// </summary>
        internal void Store(XmlElement categoryNode)
        {
            XmlAttribute newAttribute = categoryNode.OwnerDocument.CreateAttribute("name");
            newAttribute.InnerText = _name;
            categoryNode.Attributes.Append(newAttribute);

            foreach (LayoutConfigurationGroup group in _groups)
            {
                XmlElement newChild = categoryNode.OwnerDocument.CreateElement("group");
                categoryNode.AppendChild(newChild);
                group.Store(newChild);
            }
        }
    }
}
