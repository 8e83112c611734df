/*
 * Holds a named list of layout configuration items that belong to one category, and moves that
 * list to and from XML. Load takes the group name from the "name" attribute and rebuilds the list
 * from the "item" child nodes. Store writes the name back as an attribute and adds one "item"
 * child element for each item, in list order.
 */
using System.Xml;
using Ralvenor.EnterpriseLibrary.Common;
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts
{
	public class LayoutConfigurationGroup
	{
		#region Members

		/// <summary>
		/// Items are kept in document order. Each item is created with this group as its parent.
		/// </summary>
		private readonly List<LayoutConfigurationItem> _items = new List<LayoutConfigurationItem>();
	    private readonly LayoutConfigurationCategory _category;
		#endregion Members

		#region Properties

		/// <summary>
		/// ToArray returns a new array, so callers cannot add or remove items this way. They can
		/// still change the items themselves.
		/// </summary>
		public LayoutConfigurationItem[] Items
		{
			get { return _items.ToArray(); }
		}

		private string _name;

		public LayoutConfigurationCategory Category
		{
			get { return _category; }
		}

		public string Name
		{
			get { return _name;}
		}
		#endregion Properties

		#region Constructors

		public LayoutConfigurationGroup(LayoutConfigurationCategory category)
		{
			_category = category;
		}

		#endregion Constructors

		#region internal methods

		/// <summary>
		/// The list is cleared before reading, so calling Load again replaces the items instead of
		/// adding to them. A node with no "item" children leaves the group empty.
		/// </summary>
		internal void Load(XmlNode groupNode)
		{
			XmlHelper.ReadAttribute(out _name, groupNode.Attributes["name"]);

			_items.Clear();
			XmlNodeList itemNodes = groupNode.SelectNodes("item");
			if (itemNodes != null)
				foreach (XmlNode itemNode in itemNodes)
				{
                    LayoutConfigurationItem item = new LayoutConfigurationItem(this);
					item.Load(itemNode);
					_items.Add(item);
				}
		}

		/// <summary>
		/// Each item element is attached to the group element before item.Store fills it in.
		/// </summary>
		internal void Store(XmlElement groupNode)
		{
			XmlAttribute nameAttr = groupNode.OwnerDocument.CreateAttribute("name");
			nameAttr.InnerText = _name;
			groupNode.Attributes.Append(nameAttr);

			foreach (LayoutConfigurationItem item in _items)
			{
				XmlElement itemNode = groupNode.OwnerDocument.CreateElement("item");
				groupNode.AppendChild(itemNode);

				item.Store(itemNode);
			}
		}

		#endregion internal methods
	}
}
