/*
 * Represents a named group of layout configuration items within a category, and reads or writes
 * that group as an XML group node. Load takes the name and visibility from attributes and rebuilds
 * the item list from child "item" elements. Store writes the attributes back only when they carry
 * information, then adds one "item" element per item. Visibility filtering keeps an item when its
 * flags share any bit with the requested flags. GroupNameWithOrder prefixes the name with
 * zero-width characters, and TrimGroupIndent strips them again.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Configuration
{
	[DebuggerDisplay("{Name}")]
	public class LayoutConfigurationGroup
	{
		const char OrderChar = '\u200b'; //ZWS
		readonly List<LayoutConfigurationItem> _items = new List<LayoutConfigurationItem>();
		readonly LayoutConfigurationCategory _category;
		readonly int _index;
		string _name;
		LayoutElementVisibility _visibility = LayoutElementVisibility.Full;

		public LayoutConfigurationGroup (LayoutConfigurationCategory category, int index)
		{
			_category = category;
			_index = index;
		}

		public LayoutConfigurationCategory Category
		{
			get { return _category; }
		}

		public LayoutElementVisibility Visibility
		{
			get { return _visibility; }
		}

		public string Name
		{
			get { return _name; }
		}

		public string GroupNameWithOrder
		{
			get
			{
				// Earlier groups get longer prefixes, for example with GroupCount 3, index 0 gets
				// three characters and index 2 gets one.
				int order = _category.GroupCount - _index;
				var orderIndent = new string (OrderChar, order);
				return orderIndent + Name;
			}
		}

		public bool HasItemsWithVisibility (LayoutElementVisibility visibility)
		{
			// Returns false when the group has no items.
			return _items.Any (item => ((item.Visibility & visibility) != 0));
		}

		public LayoutConfigurationItem[] GetItems (LayoutElementVisibility visibility, bool resolveLinks)
		{
			var l = new List<LayoutConfigurationItem>();

			foreach (var item in _items)
				if ((item.Visibility & visibility) != 0)
					l.Add (resolveLinks ? item.EffectiveItem : item);

			return l.ToArray();
		}

		internal void Load (XmlNode groupNode)
		{
			if (groupNode.Attributes != null)
			{
				XmlHelper.ReadAttribute (out _name, groupNode.Attributes["name"]);
				// The category's visibility is passed here, and Store omits the attribute when the
				// group's visibility equals it.
				XmlHelper.ReadAttribute (out _visibility, groupNode.Attributes["visibility"], _category.Visibility);
			}

			// Clearing first makes a repeated Load replace the items instead of appending to them.
			_items.Clear();

			var itemNodes = groupNode.SelectNodes ("item");
			if (itemNodes != null)
			{
				foreach (XmlNode itemNode in itemNodes)
				{
					var item = new LayoutConfigurationItem (_category.Layout, this);
					item.Load (itemNode, null, false);
					_items.Add (item);
				}
			}
		}

		internal void Store (XmlElement groupNode)
		{
			if (groupNode.OwnerDocument != null)
			{
				if (!string.IsNullOrEmpty (_name))
				{
					var nameAttr = groupNode.OwnerDocument.CreateAttribute ("name");
					nameAttr.InnerText = _name;
					groupNode.Attributes.Append (nameAttr);
				}

				if (_visibility != _category.Visibility)
				{
					var visAttr = groupNode.OwnerDocument.CreateAttribute ("visibility");
					visAttr.InnerText = _visibility.ToString();
					groupNode.Attributes.Append (visAttr);
				}
			}

			foreach (var item in _items)
			{
				// Without an owner document no item elements can be created, so nothing is
				// written.
				if (groupNode.OwnerDocument != null)
				{
					var itemNode = groupNode.OwnerDocument.CreateElement ("item");
					groupNode.AppendChild (itemNode);
					item.Store (itemNode);
				}
			}
		}

		internal void AddItem (LayoutConfigurationItem item)
		{
			_items.Add (item);
		}

		public static string TrimGroupIndent (string groupName)
		{
			// Null or empty names are returned unchanged.
			if (!string.IsNullOrEmpty (groupName))
				return groupName.TrimStart (OrderChar);

			return groupName;
		}
	}
}
