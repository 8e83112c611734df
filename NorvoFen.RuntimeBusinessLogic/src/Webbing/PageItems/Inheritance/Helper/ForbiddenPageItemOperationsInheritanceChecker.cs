/*
 * Decides which page-item operations inheritance permits: an item that inherits from its parent
 * may not have its active state toggled and may only be pasted back onto its own page. Both checks
 * are static and answer false for a null item.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper
{
    public class ForbiddenPageItemOperationsInheritanceChecker
    {
        public static bool AllowTogglePageItemActiveState(
             WebPageItem pageItem)
        {
            // Toggling is refused for null items and for items with UseInheritanceFromParent set.
            return pageItem != null && 
                !pageItem.UseInheritanceFromParent;
        }

        public static bool AllowPastePageItem(
            WebPageItem pageItem, WebPage destinationPage)
        {
            if (pageItem == null)
            {
                return false;
            }

            // Items that do not inherit from a parent may be pasted onto any page, including a
            // null destination.
            if (!pageItem.UseInheritanceFromParent)
            {
                return true;
            }

            if (destinationPage == null)
            {
                return false;
            }
            // An inheriting item may only be pasted onto the page it already belongs to.
            return destinationPage.ID == pageItem.PageID;
        }
    }
}
