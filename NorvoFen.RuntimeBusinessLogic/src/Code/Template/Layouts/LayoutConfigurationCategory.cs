/*
 * Holds one layout configuration category read from XML. Load takes the name attribute and an
 * optional description, then builds one LayoutConfigurationGroup per group child, each given this
 * category as its owner. Lookups either flatten every group's items through AllItems or walk the
 * groups in load order, and both compare names case-insensitively.
 */
using System.Collections.Generic;
using System.Xml;
using Ralvenor.EnterpriseLibrary.Common;

namespace NorvoFen.RuntimeBusinessLogic.Code.Template.Layouts
{
	/// <summary>
	/// Carries a layout item together with settable editor, value and converter types; the item is
	/// fixed at construction, while the three types start null and can be set afterwards.
	/// </summary>
	public class ResolveEditorTypeEventArgs : System.EventArgs
	{
		private readonly LayoutConfigurationItem _layoutItem;
		private System.Type _editorType;
		private System.Type _type;
		private System.Type _typeConverter;

		public ResolveEditorTypeEventArgs(LayoutConfigurationItem layoutItem)
		{
			_layoutItem = layoutItem;
		}


		public LayoutConfigurationItem LayoutItem
		{
			get { return _layoutItem; }
		}

		public System.Type EditorType
		{
			get { return _editorType; }
			set { _editorType = value; }
		}

		public System.Type Type
		{
			get { return _type; }
			set { _type = value; }
		}

		public System.Type TypeConverter
		{
			get { return _typeConverter; }
			set { _typeConverter = value; }
		}
	}

	public class LayoutConfigurationCategory
	{
		private readonly LayoutConfiguration _configuration;
		private string _name;
		private string _description;
		private readonly List<LayoutConfigurationGroup> _groups = new List<LayoutConfigurationGroup>();

		public LayoutConfigurationCategory(LayoutConfiguration configuration)
		{
			_configuration = configuration;
		}

		/// <summary>
		/// Searches the flattened AllItems copy for the first item whose UniqueID equals uniqueID
		/// ignoring case, returning null when none matches or the category has no groups.
		/// </summary>
		public LayoutConfigurationItem GetItemByUniqueID(string uniqueID)
		{
			var items = new List<LayoutConfigurationItem>(AllItems);
			return items.Find((LayoutConfigurationItem i) =>
			                  	{
			                  		if (string.Compare(i.UniqueID, uniqueID, true) == 0)
			                  			return true;

			                  		return false;
			                  	});
		}
		
		/// <summary>
		/// Gets the item by group name and name.
		/// </summary>
		/// <param name="groupName">Name of the group.</param>
		/// <param name="name">The name.</param>
		/// <returns></returns>
		public LayoutConfigurationItem GetItemByGroupNameAndName(string groupName, string name)
		{
			// Groups are visited in load order, and a later group with the same name is still
			// searched if an earlier one lacks the item, so the first case-insensitive match on
			// both names wins.
			foreach (LayoutConfigurationGroup group in _groups)
			{
				if (string.Compare(group.Name, groupName, true) == 0)
					foreach (LayoutConfigurationItem item in group.Items)
						if (string.Compare(item.Name, name, true) == 0)
							return item;
			}
			return null;
		}


		public LayoutConfiguration Configuration
		{
			get { return _configuration; }
		}

		public LayoutConfigurationGroup[] Groups
		{
			// Returns a new array on each call, so callers cannot add or remove groups through it.
			get { return _groups.ToArray(); }
		}

		public LayoutConfigurationItem[] AllItems
		{
			get
			{
				var allItems = new List<LayoutConfigurationItem>();
				foreach (LayoutConfigurationGroup group in _groups)
				{
					LayoutConfigurationItem[] items = group.Items;
					// Groups whose Items is null or empty add nothing; the result is a fresh array
					// in group order, e.g. groups with 2, null and 3 items give 5 items.
					if (items != null && items.Length > 0)
						allItems.AddRange(items);
				}
				return allItems.ToArray();
			}
		}

		public string Name
		{
			get { return _name; }
		}

		public string Description
		{
			get { return _description; }
		}

		public LayoutConfigurationCategoryDesignerGridProvider PropertyGridProvider
		{
			get { return new LayoutConfigurationCategoryDesignerGridProvider(this); }
		}

		public Layout Layout
		{
			get { return _configuration.Layout; }
		}

		internal void Load(XmlNode categoryNode)
		{
			XmlHelper.ReadAttribute(out _name, categoryNode.Attributes["name"]);

			XmlNode descriptionNode = categoryNode.SelectSingleNode("description");
			if (descriptionNode == null)
				_description = null;
			else
				_description = descriptionNode.InnerText;

			// Clearing first makes a second Load replace the groups rather than append to them.
			_groups.Clear();

			XmlNodeList groupNodes = categoryNode.SelectNodes("group");
			if (groupNodes != null)
			{
				foreach (XmlNode groupNode in groupNodes)
				{
					var group = new LayoutConfigurationGroup(this);
					group.Load(groupNode);
					_groups.Add(group);
				}
			}
		}
	}
}
