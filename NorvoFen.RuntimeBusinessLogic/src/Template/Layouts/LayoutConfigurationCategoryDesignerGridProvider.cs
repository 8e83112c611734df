/*
 * Presents one layout configuration category as a property bag for a property grid, with one
 * PropertySpec per configuration item. Each spec is tagged with a unique ID attribute, and reads
 * and writes go to the layout's user item definitions. In manufacturer mode, items linked to a
 * theme item are shown with a "●" after the name and the theme item ID after the description.
 * undecorateName removes the marker so that name lookups still match. Values are translated
 * between stored values and list entry names in both directions, and OnSetValue changes only
 * memory until Store is called.
 */
using System.Collections.Generic;
using System.ComponentModel;
using NorvoFen.RuntimeBase.Sys.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts
{
	public class LayoutConfigurationCategoryDesignerGridProvider : PropertyBag
	{
		#region construktor

		/// <summary>
		/// If the category's AllItems is null, the bag stays empty. isManufacturerConfiguration
		/// only affects how names and descriptions are shown.
		/// </summary>
		public LayoutConfigurationCategoryDesignerGridProvider(LayoutConfigurationCategory category,
			bool isManufacturerConfiguration)
		{
			_category = category;
			LayoutConfigurationItem[] items = category.AllItems;

			if (items != null)
			{
				foreach (var item in items)
				{
					// The default value is passed through the list-entry translation, so the grid
					// shows the entry name rather than the stored value.
					var spec = new PropertySpec(
						checkDecorateName(item, isManufacturerConfiguration, item.Name),
						item.Type,
						item.GroupName,
						checkDecorateDescription(item, isManufacturerConfiguration, item.Description),
						item.TranslateListEntryFromValueToName(item.DefaultValue),
						item.EditorType,
						item.TypeConverter);

					// Any attributes the spec already has are kept, and the unique ID attribute is
					// added after them. OnGetValue and OnSetValue use that ID to find the
					// configuration item, whatever the displayed name is.
					List<System.Attribute> attribs = (spec.Attributes == null
					                                  	? new List<System.Attribute>()
					                                  	: new List<System.Attribute>(spec.Attributes));

					attribs.Add(new LayoutConfigurationItemUniqueIDAttribute(item.UniqueID));
					spec.Attributes = attribs.ToArray();

					// Add it to the collection.
					Properties.Add(spec);
				}
			}
		}

		#endregion

		#region check decorating names

		private static string checkDecorateDescription(LayoutConfigurationItem layoutItem, bool isManufacturerConfiguration,
			string description)
		{
			// Theme-linked items in manufacturer mode get the ID in brackets. For example,
			// description "Width of frame" with theme item ID "T1" becomes "Width of frame (T1)".
			if (string.IsNullOrEmpty(layoutItem.ThemeItemUniqueID) || (!isManufacturerConfiguration))
			{
				return description;
			}
			return (string.Format("{0} ({1})", description, layoutItem.ThemeItemUniqueID)).Trim();
		}

		private static string checkDecorateName(LayoutConfigurationItem layoutItem, bool isManufacturerConfiguration,
			string name)
		{
			// With the same conditions as for the description, name "Width" becomes "Width ●".
			if (string.IsNullOrEmpty(layoutItem.ThemeItemUniqueID) || (!isManufacturerConfiguration))
			{
				return name;
			}
			return (string.Format("{0} ●", name)).Trim();
		}

		/// <summary>
		/// This strips the marker and any leading or trailing spaces, so "Width ●" becomes "Width"
		/// again for the group-and-name lookup.
		/// </summary>
		private static string undecorateName(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return name;
			}
			return name.Trim('●', ' ');
		}

		/// <summary>
		/// Persists the user item definitions of the whole layout, not just this category,
		/// including values set through OnSetValue.
		/// </summary>
		public void Store()
		{
			_category.Configuration.Layout.UserItemDefinitions.Store();
		}

		#endregion

		#region members

		private readonly LayoutConfigurationCategory _category;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public LayoutConfigurationCategory Category
		{
			get { return _category; }
		}

		public Layout Layout
		{
			get { return _category.Layout; }
		}

		#endregion

		#region operations and writeback

		/// <summary>
		/// Uses two lookups. The user item definition, found by group and undecorated name, holds
		/// the value. The configuration item, found by unique ID, translates that value into its
		/// list entry name for display.
		/// </summary>
		protected override void OnGetValue(PropertySpecEventArgs e)
		{
			base.OnGetValue(e);

			LayoutUserItemDefinition def = GetUserItemByPropertySpec(e.Property);
			LayoutConfigurationItemUniqueIDAttribute attribute =
				LayoutConfigurationItemUniqueIDAttribute.GetAttribute(
					new AttributeCollection(e.Property.Attributes));

			LayoutConfigurationItem item = Layout.Configuration.GetItemByUniqueID(attribute.UniqueID);
			e.Value = item.TranslateListEntryFromValueToName(def.Value);
		}

		/// <summary>
		/// This is the reverse of OnGetValue. The displayed name is translated back to a stored
		/// value before it is assigned.
		/// </summary>
		protected override void OnSetValue(PropertySpecEventArgs e)
		{
			base.OnSetValue(e);

			// Get et UniqueID for userItem to store the value at
			LayoutConfigurationItemUniqueIDAttribute attribute =
				LayoutConfigurationItemUniqueIDAttribute.GetAttribute(
					new AttributeCollection(e.Property.Attributes));

			LayoutConfigurationItem item = Layout.Configuration.GetItemByUniqueID(attribute.UniqueID);

			// Get UserItemDefinition for storing the value		
			LayoutUserItemDefinition def = GetUserItemByPropertySpec(e.Property);

			// Store the value
			def.Value = item.TranslateListEntryFromNameToValue(e.Value);
			// Called after the assignment so that anything notified already sees the new value.
			// Nothing is persisted here.
			_category.Configuration.Layout.UserItemDefinitions.NotifyValueChanged();
		}

		/// <summary>
		/// The spec's Category holds the item's group name. The name has to be undecorated first,
		/// or theme-linked items in manufacturer mode would not be found.
		/// </summary>
		private LayoutUserItemDefinition GetUserItemByPropertySpec(PropertySpec spec)
		{
			LayoutConfigurationItem item = _category.GetItemByGroupNameAndName(spec.Category, undecorateName(spec.Name));
			LayoutUserItemDefinition def = _category.Configuration.Layout.UserItemDefinitions[item];
			return def;
		}

		#endregion
	}
}
