/*
 * Lists every configuration item of a layout that passes the visibility filter, each paired with
 * its user definition. The list is built once, in the constructor, after pending user-item changes
 * are applied, and isn't rebuilt afterwards. Lookup by unique ID scans the items in order and
 * ignores case, so "header" finds "Header".
 */
using System;
using System.Collections.Generic;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Configuration;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting
{
	public class LayoutScriptInformationCollection : List<LayoutScriptInformation>
	{
		private readonly Layout _layout;
		private readonly LayoutElementVisibility _visibility;

		public LayoutScriptInformationCollection(Layout layout, LayoutElementVisibility visibility)
		{
			_layout = layout;
			_visibility = visibility;

			// A null layout leaves the collection empty, so every lookup returns null.
			if (_layout != null)
			{
				_layout.ApplyChangesToUserItemDefinitions();
				var userItemDefinitions = _layout.UserItemDefinitions;
				foreach (var item in _layout.Configuration.GetAllItems(visibility, false))
				{
					Add(new LayoutScriptInformation
						{
							LayoutConfigItem = item,
							LayoutUserItem = userItemDefinitions[item]
						});
				}
			}
		}

		public LayoutScriptInformation GetItemByUniqueID(string itemUniqueID)
		{
			// A null or empty ID returns null without scanning; otherwise the first match wins
			// when IDs repeat.
			if (!string.IsNullOrEmpty(itemUniqueID))
			{
				foreach (var item in this)
				{
					if (string.Compare(item.LayoutConfigItem.UniqueID, itemUniqueID, StringComparison.OrdinalIgnoreCase) == 0)
						return item;
				}
			}

			return null;
		}
	}
}
