/*
 * Exposes the items of one layout configuration category as editable rows of a property grid. The
 * constructor builds one PropertySpec per item that passes the visibility and name filter, and
 * tags each spec with the item's unique ID. OnGetValue and OnSetValue then map each row back to
 * its configuration item and the layout's user item definition, and translate between stored
 * values and list-entry names in both directions. Store saves the edited definitions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using NorvoFen.LegacyRuntimeBase.Sys.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.UserItems;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Configuration
{
	public class LayoutConfigurationCategoryDesignerGridProvider : PropertyBag
	{
		/// <summary>
		/// Category whose items become grid rows; through its Configuration it also reaches the
		/// layout's user item definitions that get, set and Store work on.
		/// </summary>
		private readonly LayoutConfigurationCategory _category;

		//============================================================
		//	Constructor
		//============================================================
		public LayoutConfigurationCategoryDesignerGridProvider(LayoutConfigurationCategory category, LayoutElementVisibility visibility, string filter, bool hasUnicodeFont)
		{
			this._category = category;

			// A null or empty filter keeps every item; otherwise only items whose name contains
			// the filter, ignoring case, are kept, e.g. "font" matches "HeaderFont".
			LayoutConfigurationItem[] tmp = category.GetAllItems(visibility, true)
				.Where(item => string.IsNullOrEmpty(filter) || item.Name.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0).ToArray();
			if (tmp != null)
			{
				foreach (LayoutConfigurationItem item in tmp)
				{
					// The default value is given as its list-entry name, the same form OnGetValue
					// returns, so the grid compares like with like; GroupName becomes the spec's
					// category, which GetUserItemByPropertySpec later reads back.
					PropertySpec property = new PropertySpec(item.Name, item.Type, item.GroupName,
						item.Description, item.TranslateListEntryFromValueToName(item.DefaultValue), item.EditorType, item.TypeConverter, item.UniqueID);

					List<Attribute> attributeList;
					// Keeps any attributes the spec already carries, so the unique-ID attribute is
					// added to them instead of replacing them.
					if (property.Attributes != null && property.Attributes.Length > 0)
					{
						attributeList = new List<Attribute>(property.Attributes);
					}
					else
					{
						attributeList = new List<Attribute>();
					}
					// This attribute is what OnGetValue and OnSetValue read back to find the
					// configuration item for a row.
					attributeList.Add(new LayoutConfigurationItemUniqueIDAttribute(item.UniqueID));

					property.Attributes = attributeList.ToArray();
		
					this.Properties.Add(property);
				}
			}
		}

		//============================================================
		//	Store
		//============================================================
		public void Store()
		{
			// Saves the user item definitions of the whole layout, including every value
			// OnSetValue has written into them.
			_category.Configuration.Layout.UserItemDefinitions.Store();
		}

		//============================================================
		//	Category
		//============================================================
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public LayoutConfigurationCategory Category
		{
			get
			{
				return _category;
			}
		}

		//============================================================
		//	Layout
		//============================================================
		public Layout Layout
		{
			get
			{
				return _category.Layout;
			}
		}

		//============================================================
		//	OnGetValue
		//============================================================
		protected override void OnGetValue(PropertySpecEventArgs e)
		{
			base.OnGetValue (e);

			// Both lookups are used without checks, so every row must map to an existing user item
			// definition and to a configuration item with the tagged unique ID.
			LayoutUserItemDefinition userItemDefinition = GetUserItemByPropertySpec(e.Property);
			LayoutConfigurationItemUniqueIDAttribute propUniqueIDAttrib = LayoutConfigurationItemUniqueIDAttribute.GetAttribute(new AttributeCollection(e.Property.Attributes));
			LayoutConfigurationItem configurationItem = Layout.Configuration.GetItemByUniqueID(propUniqueIDAttrib.UniqueID);

			// The raw stored value is turned into its list-entry name for display.
			e.Value = configurationItem.TranslateListEntryFromValueToName(userItemDefinition.Value);
		}

		//============================================================
		//	OnSetValue
		//============================================================
		protected override void OnSetValue(PropertySpecEventArgs e)
		{
			base.OnSetValue (e);

			LayoutConfigurationItemUniqueIDAttribute propUniqueIDAttrib = LayoutConfigurationItemUniqueIDAttribute.GetAttribute(new AttributeCollection(e.Property.Attributes));
			LayoutConfigurationItem configurationItem = Layout.Configuration.GetItemByUniqueID(propUniqueIDAttrib.UniqueID);

			LayoutUserItemDefinition userItemDefinition = GetUserItemByPropertySpec(e.Property);
			// The old value is taken before the overwrite so that NotifyValueChanged receives both
			// the old and the new value.
			object oldValue = userItemDefinition.Value;
			// The reverse translation turns the displayed name back into the raw value that the
			// definition stores.
			userItemDefinition.Value = configurationItem.TranslateListEntryFromNameToValue(e.Value);

			_category.Configuration.Layout.UserItemDefinitions.NotifyValueChanged(userItemDefinition, oldValue);
		}

		//============================================================
		//	GetUserItemByPropertySpec
		//============================================================
		private LayoutUserItemDefinition GetUserItemByPropertySpec(PropertySpec spec)
		{
			// Looks up by group name and name, using All visibility so that the row is found
			// whatever visibility filter was used to build the grid.
			LayoutConfigurationItem configItem = _category.GetItemByGroupNameAndName(spec.Category, spec.Name, LayoutElementVisibility.All);
			LayoutUserItemDefinition userItem = _category.Configuration.Layout.UserItemDefinitions[configItem];

			return userItem;
		}
	}
}
