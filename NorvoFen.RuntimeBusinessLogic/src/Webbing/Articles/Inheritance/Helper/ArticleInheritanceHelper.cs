/*
 * Resolves inheritance links between articles. It can find the items that inherit from an item,
 * map an article to its effective root ID, and collect the inheritable articles a page could pick
 * from by walking up its inheritance parents. An article without a positive InheritedFromArticleID
 * counts as its own root. The upward walk records visited page IDs, so a cycle in the parent chain
 * stops the recursion.
 */
using System;
using System.Data;
using System.Linq;
using Ralvenor.VoyagerLibrary.Data;
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Inheritance.DataAccess;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Inheritance.Helper
{
	public static class ArticleInheritanceHelper
	{
		public static int[] GetArticleIDsThatInheritFromItem(WebProject project, int pageItemID)
		{
			DataTable dataTable = project.DataQuerier.ExecuteTable(string.Format(@"SELECT [ID]
                        FROM [PageItem]
                        WHERE [InheritedFromPageItemID]={0}", pageItemID));
			// The queried ID comes first, followed by the items pointing at it; item 42 with
			// ghosts 50 and 61 gives [42, 50, 61]. This query passes no cache hint.
			List<int> ids = new List<int>{pageItemID};
			if (dataTable != null)
				ids.AddRange(dataTable.Rows.Cast<DataRow>().Select(row => DBHelper.ReadFieldInteger(row["ID"])));

			return ids.ToArray();
		}

		/// <summary>
		/// Returns null for a root ID of zero or below, returns the article itself when it is its
		/// own root, and otherwise loads the root through the ArticleManager.
		/// </summary>
		public static WebArticle GetEffectiveInheritedFromArticle(WebArticle pageItem)
		{
			int inheritedFromArticleID=GetEffectiveInheritedFromArticleID(pageItem);
			if (inheritedFromArticleID<=0)
				return null;
			if (inheritedFromArticleID==pageItem.ID)
				return pageItem;
			return pageItem.WebProject.ArticleManager.GetArticleByID(inheritedFromArticleID);
		}

		/// <summary>
		/// Ghost 50 of root 42 yields 42. Root 42, whose link is 0, yields its own ID, 42.
		/// </summary>
		internal static int GetEffectiveInheritedFromArticleID(WebArticle pageItem)
		{
			if (pageItem.InheritedFromArticleID <= 0)
				return pageItem.ID;
			return pageItem.InheritedFromArticleID;
		}
		/// <summary>
		/// Applies the same rule to a BeforeArticleInfo snapshot, so callers can resolve the root
		/// as it was before a change.
		/// </summary>
		internal static int GetEffectiveInheritedFromArticleID(BeforeArticleInfo beforeArticleInfo)
		{
			if (beforeArticleInfo.InheritedFromArticleID <= 0)
				return beforeArticleInfo.ArticleID;
			return beforeArticleInfo.InheritedFromArticleID;
		}

		public static List<WebArticle> GetPossibleArticlesToEntailFromOnPage(WebPage page, string areaName)
		{
			List<WebArticle> result = new List<WebArticle>();
			if (page != null)
			{
				// Collects the roots already represented by ghosts on this page, so they are left
				// out of the offer. Because the walk starts at the parent page, this page's own
				// items are never candidates.
				int[] ownPageItemIDs = new ArticleDataAccessHelper(page.WebProject).GetGhostArticlesOnPage(page.ID).Select(x => x.InheritedFromArticleID).ToArray();
				doGetPossibleArticlesToEntailFromOnPage(new HashSet<int>(), result, ownPageItemIDs, InheritanceParentChildPageHelper.GetParentPage(page), areaName);
			}
			return result;
		}

		private static void doGetPossibleArticlesToEntailFromOnPage(ISet<int> walkedPageIDs, List<WebArticle> result, int[] ownPageItemIDs, WebPage page, string areaName)
		{
			if (page != null)
			{
				// The visited set ends the walk if the parent chain ever returns to a page already
				// seen.
				if (!walkedPageIDs.Contains(page.ID))
				{
					walkedPageIDs.Add(page.ID);
					foreach (WebArticle pageItem in new ArticleDataAccessHelper(page.WebProject).GetInheritanceRelatedArticlesOnPage(page.ID))
					{
						// string.Equals here is ordinal and case-sensitive, so area names must
						// match exactly.
						if (string.Equals(pageItem.AreaName, areaName))
						{
							// Guards against adding the same item twice.
							if (result.Find(x => x.ID == pageItem.ID) == null)
							{
								if (!ownPageItemIDs.Contains(pageItem.ID))
									result.Add(pageItem);
							}
						}
					}
					// The recursion goes one level up per call, so items from nearer ancestors
					// come first in the result.
					doGetPossibleArticlesToEntailFromOnPage(walkedPageIDs, result, ownPageItemIDs, InheritanceParentChildPageHelper.GetParentPage(page), areaName);
				}
			}
		}
	}
}
