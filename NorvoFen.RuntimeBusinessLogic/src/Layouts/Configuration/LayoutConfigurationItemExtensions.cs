using System.Collections.Generic;
using System.Linq;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Configuration
{
	/// <summary>
	/// Provides extension methods to the <see cref="LayoutConfigurationItem" /> objects.
	/// </summary>
	public static
		class LayoutConfigurationItemExtensions
	{
		/// <summary>
		/// Gets a pre-calculated visibility for the given configuration item. If any of item, group or category has the visibility
		/// "none", none is returned. Otherwise the item's visibility is returned.
		/// </summary>
		/// <returns> The visibility to use for this layout configuration. </returns>
		public static LayoutElementVisibility GetCalculatedVisibility(this LayoutConfigurationItem item)
		{
			var possibleVisibilities = new List<LayoutElementVisibility>();

			// A null item counts as hidden.
			if (item == null) return LayoutElementVisibility.None;
			possibleVisibilities.Add(item.Visibility);

			var group = item.Group;
			if (group != null)
			{
				possibleVisibilities.Add(group.Visibility);

				var category = group.Category;
				if (category != null)
				{
					possibleVisibilities.Add(category.Visibility);
				}
			}

			return decide(possibleVisibilities);
		}

		private static LayoutElementVisibility decide(ICollection<LayoutElementVisibility> possibleVisibilities)
		{
			// With no None present, the item's own visibility is used and the visibilities of
			// group and category are ignored. The list always holds the item first.
			if (possibleVisibilities.Any(p => p == LayoutElementVisibility.None) == false) return possibleVisibilities.First();
			return LayoutElementVisibility.None;
		}
	}
}
