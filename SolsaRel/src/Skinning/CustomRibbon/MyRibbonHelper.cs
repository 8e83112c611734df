/*
 * Extension methods that restyle a MyRibbonControl and colour its dropdown items. The ribbon
 * overload walks every page, group and item link, makes each linked item a large button whose text
 * wraps in all four appearance states, and hooks each container item. The container overload sets
 * the item's fore colour to the skin hover colour when it gathers its items and back to the normal
 * colour when it closes up.
 */
using System;

using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;

namespace SolsaRel.Skinning.CustomRibbon
{
	public static class MyRibbonHelper
	{
		
		public static void AttachColorHelperToDropDownButton(this MyRibbonControl ribbon)
		{
			foreach (RibbonPage page in ribbon.Pages)
			{
				foreach (RibbonPageGroup group in page.Groups)
				{
					foreach (BarItemLink link in group.ItemLinks)
					{
						BarItem item = link.Item;
						BarLinkContainerItem containerItem = item as BarLinkContainerItem;
						if (containerItem != null)
						{
							// Container items get the colour hooks as well as the layout changes
							// below; links inside the container are not visited.
							AttachColorHelperToDropDownButton(containerItem);
						}
						adjustItem(item);
					}
				}
			}
		}


		private static void adjustItem(BarItem item)
		{
			item.RibbonStyle = RibbonItemStyles.Large;
			adjustAppearances(item.ItemAppearance.Disabled);
			adjustAppearances(item.ItemAppearance.Normal);
			adjustAppearances(item.ItemAppearance.Hovered);
			adjustAppearances(item.ItemAppearance.Pressed);
		}


		private static void adjustAppearances(AppearanceObject app)
		{
			app.TextOptions.WordWrap = WordWrap.Wrap;
			// UseTextOptions must be set, or the WordWrap value is not applied over the default
			// text options.
			app.Options.UseTextOptions = true;
		}


		public static void AttachColorHelperToDropDownButton(this BarLinkContainerItem barLinkContainerItem)
		{
			if (barLinkContainerItem == null)
				throw new ArgumentNullException("barLinkContainerItem");

			// Each call adds another pair of handlers, so calling this twice on the same item
			// subscribes twice.
			barLinkContainerItem.GetItemData +=
				(param0, param1) => barLinkContainerItem.Appearance.ForeColor
					= SkinHelper.MainFormRibbonContentHoverTextColor;

			barLinkContainerItem.CloseUp +=
				(param0, param1) => barLinkContainerItem.Appearance.ForeColor
					= SkinHelper.MainFormRibbonContentNormalTextColor;
		}

	}

}
