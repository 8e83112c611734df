/*
 * Finds the new sliding page header article on a page by its article style, and tests whether a
 * page item is a given header or one of the items that header inherits from. The inheritance test
 * walks the chain through the project's page item manager one link at a time.
 */
using System;
using System.Linq;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Create;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12.HeaderConverter
{
	internal static class HeaderHelper
	{
		public static WebPageItem GetNewHeaderArticleOnPage(WebPage page)
		{
			var webProject = page.WebProject;
			var pageItems = webProject.PageManager.GetPageItems(page, PageRetrieveActiveMode.ActiveAndInactive);
			var headerArticleStyle =
				webProject.StyleManager.GetArticleStyleByMetaInfo(
					PageItemMetaInfo.SlidingPageHeader,
					WebStyleLookupKind.Bubble);
			// The search covers active and inactive items and compares style names without regard
			// to case; it returns null when no item uses the header style.
			return pageItems.FirstOrDefault(pi => String.Equals(pi.StyleName, headerArticleStyle.Name, StringComparison.InvariantCultureIgnoreCase));
		}

		public static bool IsSameArticleOrInheritingFrom(int possiblePageItemIDInheritedFrom, WebPageItem existingHeader)
		{
			if (possiblePageItemIDInheritedFrom == existingHeader.ID)
			{
				return true;
			}

			var effectiveInheritedFromPageItemID = PageItemInheritanceHelper.GetEffectiveInheritedFromPageItemID(existingHeader);
			// Each pass moves one link up the chain and stops at an ID of zero or less, or when
			// the chain points back to the header itself. Example: header 7 inherits from 5, and 5
			// inherits from 3; asking about 3 fails at 5 and then matches on the next pass.
			while (effectiveInheritedFromPageItemID != existingHeader.ID && effectiveInheritedFromPageItemID > 0)
			{
				if (effectiveInheritedFromPageItemID == possiblePageItemIDInheritedFrom)
					return true;

				var item = existingHeader.WebProject.PageItemManager.GetPageItemByID(effectiveInheritedFromPageItemID);

				var previousID = effectiveInheritedFromPageItemID;
				effectiveInheritedFromPageItemID = PageItemInheritanceHelper.GetEffectiveInheritedFromPageItemID(item);
				var currentID = effectiveInheritedFromPageItemID;
				// An item whose effective parent is itself would give the same ID on every pass,
				// so the walk ends here with false.
				if (previousID == currentID)
					break; // Endless loop prevention.
			}
			return false;
		}
	}
}
