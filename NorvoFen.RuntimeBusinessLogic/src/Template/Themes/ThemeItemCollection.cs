/*
 * A list of theme items with lookup, filtering and upsert by unique ID; ID matching ignores case.
 */
using System;
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Template.Themes
{
	public class ThemeItemCollection : List<ThemeItem>
	{
		#region Constructor
		public ThemeItemCollection() { }

		public ThemeItemCollection(IEnumerable<ThemeItem> collection) : base(collection) { }
		#endregion

		public ThemeItem GetByUniqueID(String uniqueID)
		{
			if (String.IsNullOrEmpty(uniqueID))
				return null;

			foreach (ThemeItem themeItem in this)
			{
				if (String.Compare(themeItem.UniqueID, uniqueID, true) == 0)
				{
					return themeItem;
				}
			}
			return null;
		}

		public ThemeItemCollection GetAllItemsWithType(ThemeItemType type)
		{
			// Returns a new collection, but the item objects are shared with this one.
			return new ThemeItemCollection(FindAll(delegate(ThemeItem x) { return x.Type == type; }));
		}

		/// <summary>
		/// When an item with the same ID exists, only its Value is overwritten and the passed
		/// object is not stored; otherwise the passed object is appended.
		/// </summary>
		public void SetOrAdd(ThemeItem themeItem)
		{
			foreach (ThemeItem item in this)
			{
				if (String.Compare(item.UniqueID, themeItem.UniqueID, true) == 0)
				{
					item.Value = themeItem.Value;
					return;
				}
			}
			base.Add(themeItem);
		}
	}
}
