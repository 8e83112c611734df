/*
 * Holds one category element of a layout configuration. It reads its name, unique ID, visibility
 * and ordered groups from XML, writes them back, and answers item lookups by collecting items from
 * its groups. The owning LayoutConfiguration creates each category, calls Load while loading and
 * calls Store while saving. Each group receives its position index when it is loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.Collections;
using Ralvenor.VoyagerLibrary.Tools;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Configuration
{
	[System.Diagnostics.DebuggerDisplay("{Name}")]
	public class LayoutConfigurationCategory
	{
		private readonly LayoutConfiguration _configuration;
		private readonly List<LayoutConfigurationGroup> _groups = new List<LayoutConfigurationGroup>();
		private string _name;
		/// <summary>
		/// Stays Full when the node has no attribute collection; otherwise Load reads it, passing
		/// All as the fallback.
		/// </summary>
		private LayoutElementVisibility _visibility = LayoutElementVisibility.Full;
		private string _uniqueID;

		public LayoutConfigurationCategory(LayoutConfiguration configuration)
		{
			_configuration = configuration;
		}

		public LayoutConfiguration Configuration
		{
			get { return _configuration; }
		}

		public LayoutElementVisibility Visibility
		{
			get { return _visibility; }
		}

		public string Name
		{
			get { return _name; }
		}

		public string UniqueID
		{
			get { return _uniqueID; }
		}

		public Layout Layout
		{
			get { return _configuration.Layout; }
		}

		public int GroupCount
		{
			get { return _groups.Count; }
		}

		/// <summary>
		/// Searches all visibilities without resolving links and returns the first unique ID match
		/// ignoring case, or null.
		/// </summary>
		public LayoutConfigurationItem GetItemByUniqueID(string uniqueID)
		{
			var items = new List<LayoutConfigurationItem>(GetAllItems(LayoutElementVisibility.All, false));
			return items.Find(i => string.Compare(i.UniqueID, uniqueID, StringComparison.OrdinalIgnoreCase) == 0);
		}

		/// <summary>
		/// Group and item names match ignoring case. If a matching group lacks the item, later
		/// groups with the same name are still searched, and null is returned when nothing matches.
		/// </summary>
		public LayoutConfigurationItem GetItemByGroupNameAndName(string groupName, string name, LayoutElementVisibility visibility)
		{
			foreach(LayoutConfigurationGroup group in _groups)
			{
				if(string.Compare(group.Name, groupName, StringComparison.OrdinalIgnoreCase) == 0)
				{
					foreach(LayoutConfigurationItem item in group.GetItems(visibility, false))
					{
						if(string.Compare(item.Name, name, StringComparison.OrdinalIgnoreCase) == 0)
						{
							return item;
						}
					}
				}
			}
			return null;
		}

		public override string ToString()
		{
			return Name;
		}

		public bool HasItemsWithVisibility(LayoutElementVisibility visibility)
		{
			return _groups.Any(group => group.HasItemsWithVisibility(visibility));
		}

		/// <summary>
		/// Joins each group's items in group order; a group that returns null or an empty array
		/// adds nothing.
		/// </summary>
		public LayoutConfigurationItem[] GetAllItems(LayoutElementVisibility visibility, bool resolveLinks)
		{
			List<LayoutConfigurationItem> ret = new List<LayoutConfigurationItem>();

			foreach(LayoutConfigurationGroup group in _groups)
			{
				LayoutConfigurationItem[] items = group.GetItems(visibility, resolveLinks);
				if(items != null && items.Length > 0)
					ret.AddRange(items);
			}
			return ret.ToArray();
		}

		public LayoutConfigurationCategoryDesignerGridProvider GetPropertyGridProvider(LayoutElementVisibility visibility, string filter, bool hasUnicodeFont)
		{
			return new LayoutConfigurationCategoryDesignerGridProvider(this, visibility, filter, hasUnicodeFont);
		}

		internal void Load(XmlNode categoryNode)
		{
			if(categoryNode.Attributes != null)
			{
				XmlHelper.ReadAttribute(out _name, categoryNode.Attributes["name"]);
				XmlHelper.ReadAttribute(out _uniqueID, categoryNode.Attributes["uniqueID"]);
				// All is passed as the fallback for a missing visibility attribute.
				XmlHelper.ReadAttribute(out _visibility, categoryNode.Attributes["visibility"], LayoutElementVisibility.All);
			}

			_groups.Clear();
			XmlNodeList groupsXml = categoryNode.SelectNodes("group");
			if(groupsXml != null)
			{
				// Gives each group its zero-based position among the group elements, in document
				// order.
				int counter = 0;
				foreach(XmlNode groupNode in groupsXml)
				{
					var group = new LayoutConfigurationGroup(this, counter);
					group.Load(groupNode);
					_groups.Add(group);
					counter++;
				}
			}
		}

		/// <summary>
		/// Writes an attribute only when it differs from what Load uses in its absence: an empty
		/// name or ID and All visibility are left out, so loading again gives All visibility.
		/// </summary>
		internal void Store(XmlElement categoryNode)
		{
			if(categoryNode.OwnerDocument != null)
			{
				if(!string.IsNullOrEmpty(_name))
				{
					XmlAttribute attribute = categoryNode.OwnerDocument.CreateAttribute("name");
					attribute.InnerText = _name;
					categoryNode.Attributes.Append(attribute);
				}

				if(!string.IsNullOrEmpty(_uniqueID))
				{
					XmlAttribute attribute = categoryNode.OwnerDocument.CreateAttribute("uniqueID");
					attribute.InnerText = _uniqueID;
					categoryNode.Attributes.Append(attribute);
				}

				if(_visibility != LayoutElementVisibility.All)
				{
					XmlAttribute attribute = categoryNode.OwnerDocument.CreateAttribute("visibility");
					attribute.InnerText = _visibility.ToString();
					categoryNode.Attributes.Append(attribute);
				}
			}

			foreach(LayoutConfigurationGroup group in _groups)
			{
				// Groups are written only when the element has an owner document, because the new
				// elements are created from it.
				if(categoryNode.OwnerDocument != null)
				{
					XmlElement groupNode = categoryNode.OwnerDocument.CreateElement("group");
					categoryNode.AppendChild(groupNode);
					group.Store(groupNode);
				}
			}
		}
	}
}
