/*
 * Finds a page's new-style header article and checks whether an existing header is a given page
 * item or inherits from it through a chain of page items. The converter uses the first method to
 * decide whether a root page already has a new header.
 */
using System;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV12.HeaderConverter
{
  internal static class HeaderHelper
  {
    public static WebPageItem GetNewHeaderArticleOnPage(NorvoFen.RuntimeBusinessLogic.Webbing.Pages.WebPage page)
    {
      var project = page.WebProject;
      var pageItems = project.PageManager.GetPageItems(page, NorvoFen.RuntimeBusinessLogic.Webbing.Pages.PageActiveMode.All);
      var headerArticleStyle = project.StyleManager.GetArticleStyleByMetaInfo(PageItemMetaInfo.SlidingPageHeader, NorvoFen.RuntimeBusinessLogic.Webbing.Styles.WebStyleLookupKind.Bubble);
      // Matches style names against the sliding page header article style, ignoring case. It
      // returns null when no item on the page, active or not, has that style.
      return pageItems.FirstOrDefault(pi => string.Equals(pi.StyleName, headerArticleStyle.Name, StringComparison.InvariantCultureIgnoreCase));
    }

    public static bool IsSameArticleOrInheritingFrom(int possiblePageItemIDInheritedFrom, WebPageItem existingHeader)
    {
      if (possiblePageItemIDInheritedFrom == existingHeader.ID)
        return true;
      var inheritedParentPageItemID = NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper.PageItemInheritanceHelper.GetEffectiveInheritedFromPageItemID(existingHeader);
      // Follows the inherited-from chain. For example, if header 5 inherits from 3 and 3 from 1,
      // asking for 1 returns true on the second step. The walk ends at an ID of zero or below,
      // when it returns to the header's own ID, or at an item that reports itself as its own
      // parent.
      while (inheritedParentPageItemID != existingHeader.ID && inheritedParentPageItemID > 0)
      {
        if (inheritedParentPageItemID == possiblePageItemIDInheritedFrom)
          return true;
        var headerPageItem = existingHeader.WebProject.PageItemManager.GetPageItemByID(inheritedParentPageItemID);
        var beforeInheritedParent = inheritedParentPageItemID;
        inheritedParentPageItemID = NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper.PageItemInheritanceHelper.GetEffectiveInheritedFromPageItemID(headerPageItem);
        var afterInheritedParent = inheritedParentPageItemID;
        if (beforeInheritedParent == afterInheritedParent)
          break;
      }
      return false;
    }
  }
}
