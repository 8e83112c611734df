using System.Xml;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.Configuration
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    /// <summary> Represents a category grouping configuration groups. </summary>
    [DebuggerDisplay("{Name}")]
    public class LayoutConfigurationCategory
    {
        private readonly List<LayoutConfigurationGroup> _groups = new List<LayoutConfigurationGroup>();
        private readonly LayoutConfiguration _configuration;
        private string _name;
        private string _uniqueID;

        /// <summary>
        /// This default holds only for categories built in code; Load replaces it with All when the
        /// attribute is missing.
        /// </summary>
        private LayoutElementVisibility _visibility = LayoutElementVisibility.Full;

        /// <summary> Initializes a new instance of the <see cref="LayoutConfigurationCategory"/> class. </summary>
        /// <param name="configuration"> The configuration to which this category belongs. </param>
        public LayoutConfigurationCategory(LayoutConfiguration configuration)
        {
            _configuration = configuration;
        }

        /// <summary> Gets the configuration to which this category belongs. </summary>
        public LayoutConfiguration Configuration
        {
            get
            {
                return _configuration;
            }
        }

        /// <summary> gets the visibility of the category (simple mode, full mode etc.) </summary>
        public LayoutElementVisibility Visibility
        {
            get
            {
                return _visibility;
            }
        }

        /// <summary> gets the name of the category. </summary>
        public string Name
        {
            get
            {
                return _name;
            }
        }

        /// <summary> gets the unique Id of the category. </summary>
        public string UniqueID
        {
            get { return _uniqueID; }
        }

        /// <summary> Gets the layout object to which this configuration belongs. </summary>
        public Layout Layout
        {
            get
            {
                return _configuration.Layout;
            }
        }

        /// <summary> gets the groupCount property. </summary>
        public int GroupCount
        {
            get
            {
                return _groups.Count;
            }
        }

        /// <summary> gets the Item having the corresponding unique id </summary>
        /// <param name="uniqueID"> The unique i d. </param>
        /// <returns> Th item having the corresponding unique id </returns>
        public LayoutConfigurationItem GetItemByUniqueID(string uniqueID)
        {
            var items = new List<LayoutConfigurationItem>(this.GetAllItems(LayoutElementVisibility.All, false));

            {
                // Only this category is searched, case-insensitively across all visibilities; null
                // when nothing matches.
                return items.Find(i => string.Compare(i.UniqueID, uniqueID, System.StringComparison.OrdinalIgnoreCase) == 0);
            }
        }

        /// <summary> Gets the configuration item having the corresponding group/name. </summary>
        /// <param name="groupName"> The group name to search inside. </param>
        /// <param name="name"> The name to search. </param>
        /// <param name="visibility"> The visibility of the item. </param>
        /// <returns> The configuration item. </returns>
        public LayoutConfigurationItem GetItemByGroupNameAndName(string groupName, string name, LayoutElementVisibility visibility)
        {
            foreach (var group in _groups)
            {
                // Group and item names are compared ignoring case; the first match in group order
                // wins, and links are not resolved.
                if (string.Compare(group.Name, groupName, System.StringComparison.OrdinalIgnoreCase) == 0)
                {
                    foreach (LayoutConfigurationItem item in group.GetItems(visibility, false))
                    {
                        if (string.Compare(item.Name, name, System.StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            return item;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary> gets the <see cref="string"/> representing the instance. </summary>
        public override string ToString()
        {
            return Name;
        }

        /// <summary> if the item (or group) is visible in the requested mode. </summary>
        /// <param name="visibility"> The visibility requested. </param>
        /// <returns> The has items with visibility. </returns>
        public bool HasItemsWithVisibility(LayoutElementVisibility visibility)
        {
            return _groups.Any(group => group.HasItemsWithVisibility(visibility));
        }

        /// <summary> gets the allItems property. </summary>
        /// <param name="visibility"> The visibility. </param>
        /// <param name="resolveLinks"> The resolve links. </param>
        public LayoutConfigurationItem[] GetAllItems(LayoutElementVisibility visibility, bool resolveLinks)
        {
            var list = new List<LayoutConfigurationItem>();

            // iterates all the groups
            foreach (var group in _groups)
            {
                // filters the items by visibility
                LayoutConfigurationItem[] configurationItems = group.GetItems(visibility, resolveLinks);
                if (configurationItems != null && configurationItems.Length > 0)
                {
                    list.AddRange(configurationItems);
                }
            }
            return list.ToArray();
        }

        /// <summary> Gets the property grid provider for dynamic property grid. </summary>
        /// <param name="visibility"> The visibility of the properties we want to be displayed (full mode/simple mode). </param>
        /// <param name="filter"> The filter (for searching). </param>
        /// <param name="hasUnicodeFont"> whether the grid uses a Unicode font. </param>
        /// <returns> the property grid provider to use in the grid view. </returns>
        public LayoutConfigurationCategoryDesignerGridProvider GetPropertyGridProvider(LayoutElementVisibility visibility, string filter, bool hasUnicodeFont)
        {
            return new LayoutConfigurationCategoryDesignerGridProvider(this, visibility, filter, hasUnicodeFont);
        }

        internal void Load(XmlNode categoryNode)
        {
            if (categoryNode.Attributes != null)
            {
                XmlHelper.ReadAttribute(out _name, categoryNode.Attributes["name"]);
                XmlHelper.ReadAttribute(out _uniqueID, categoryNode.Attributes["uniqueID"]);
                // A missing visibility attribute reads as All, matching Store, which omits the
                // attribute for All.
                XmlHelper.ReadAttribute(out _visibility, categoryNode.Attributes["visibility"], LayoutElementVisibility.All);
            }

            _groups.Clear();

            {
                // caută grupuri
                XmlNodeList groupNodeList = categoryNode.SelectNodes("group");
                if (groupNodeList != null)
                {
                    // Each group gets its position in document order as its index.
                    int i = 0;
                    foreach (XmlNode groupNode in groupNodeList)
                    {
                        // The group is created with its index before Load runs, so the index is
                        // set before any of the group's own data is read.
                        var group = new LayoutConfigurationGroup(this, i);
                        group.Load(groupNode);

                        _groups.Add(group);

                        i++;
                    }
                }
            }
        }

        internal void Store(XmlElement categoryNode)
        {
            if(categoryNode.OwnerDocument != null)
            {
                if (!string.IsNullOrEmpty(_name))
                {
                    XmlAttribute attribute = categoryNode.OwnerDocument.CreateAttribute("name");
                    attribute.InnerText = _name;
                    categoryNode.Attributes.Append(attribute);
                }

                if (!string.IsNullOrEmpty(_uniqueID))
                {
                    XmlAttribute attribute = categoryNode.OwnerDocument.CreateAttribute("uniqueID");
                    attribute.InnerText = _uniqueID;
                    categoryNode.Attributes.Append(attribute);
                }

                // All is left out because Load treats a missing attribute as All; any other value
                // is written with the enum's ToString.
                if (_visibility != LayoutElementVisibility.All)
                {
                    XmlAttribute attribute = categoryNode.OwnerDocument.CreateAttribute("visibility");
                    attribute.InnerText = _visibility.ToString();
                    categoryNode.Attributes.Append(attribute);
                }
            }

            foreach (var group in _groups)
            {
                if (categoryNode.OwnerDocument != null)
                {
                    // Groups are written in list order, keeping the indexes assigned on load
                    // stable across a round trip.
                    var groupNode = categoryNode.OwnerDocument.CreateElement("group");
                    categoryNode.AppendChild(groupNode);

                    group.Store(groupNode);
                }
            }
        }
    }
}
