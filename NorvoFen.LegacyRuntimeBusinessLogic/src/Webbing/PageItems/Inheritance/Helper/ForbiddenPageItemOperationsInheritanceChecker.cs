/*
 * Static rules deciding whether a page item may be pasted or have its active state toggled, based
 * on its inheritance-from-parent flag; a null item is always refused.
 */
#region

using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;

#endregion

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper
{
    /// <summary>
    /// Überprüft bestimmte Operationen auf Verbotenheit aufgrund von Vererbungsangelegenheiten.
    /// </summary>
    public class ForbiddenPageItemOperationsInheritanceChecker
    {
        /// <summary>
        /// Items that do not inherit from a parent may be pasted onto any page, even a null one.
        /// Inheriting items may only be pasted onto the page they already belong to, and are
        /// refused for a null destination.
        /// </summary>
        public static bool AllowPastePageItem(WebPageItem pageItem, WebPage destinationPage)
        {
            if (pageItem == null)
            {
                return false;
            }
            if (!pageItem.UseInheritanceFromParent)
            {
                return true;
            }
            if (destinationPage == null)
            {
                return false;
            }
            return destinationPage.ID == pageItem.PageID;
        }

        /// <summary>
        /// Only items that do not inherit from a parent may be switched between active and
        /// inactive.
        /// </summary>
        public static bool AllowTogglePageItemActiveState(WebPageItem pageItem)
        {
            if (pageItem == null)
            {
                return false;
            }
            return !pageItem.UseInheritanceFromParent;
        }
    }
}
