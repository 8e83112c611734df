/*
 * Queries the PageItem table for symlink relations between articles; a symlink row stores its
 * target's ID in TargetPageItemID. The count methods answer whether any symlink exists. The list
 * methods load the symlink rows as IDs or as WebArticle objects through the project's article
 * manager. Each query is tagged with the PageItem table for the data cache.
 * GetEffectiveTargetArticle resolves an article to the one whose content it shows.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Symlinks.Helper;

using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

public static class ArticleSymlinkHelper
{
	public static bool AreArticlesPointingToArticle(WebProject project, int articleID)
	{
		var value = project.DataQuerier?.ExecuteValue(
			$@"SELECT COUNT(*)
                           FROM [PageItem]
                           WHERE [TargetPageItemID]={articleID}",
			new DataCacheInformation(new[] { "PageItem" }));

		return ConvertHelper.ToInt32(value) > 0;
	}

	public static int[] GetArticleIDsThatPointToArticle(WebProject project, int articleID, bool includeMyself)
	{
		DataTable table = project.DataQuerier?.ExecuteTable(
			$@"SELECT [ID]
                    FROM [PageItem]
                    WHERE [TargetPageItemID]={articleID}",
			new DataCacheInformation(new[] { "PageItem" }));

		// With includeMyself the target ID comes first, then the symlink IDs in row order: target
		// 7 pointed to by 12 and 15 gives [7, 12, 15].
		var ret = includeMyself ? new List<int>() { articleID } : new List<int>();

		if (table != null)
		{
			ret.AddRange(from DataRow row in table.Rows
						 select Ralvenor.VoyagerLibrary.Data.DBHelper.ReadFieldInteger(row["ID"]));
		}

		return ret.ToArray();
	}

	public static bool HasAnyArticleIDsThatPointToArticleOnPage(
		WebProject project, int articleID, int pageID)
	{
		var value = project.DataQuerier?.ExecuteValue(
			$@"SELECT COUNT(*)
                    FROM [PageItem]
                    WHERE [TargetPageItemID]={articleID}
                    AND [PageID]={pageID}",
			new DataCacheInformation(new[] { "PageItem" }));

		return ConvertHelper.ToInt32(value) > 0;
	}

	public static WebArticle[] GetArticlesThatPointToArticleOnPage(
		WebProject project, int articleID, int pageID)
	{
		DataTable table = project.DataQuerier?.ExecuteTable(
			$@"SELECT *
                    FROM [PageItem]
                    WHERE [TargetPageItemID]={articleID}
                    AND [PageID]={pageID}",
			new DataCacheInformation(new[] { "PageItem" }));

		var ret = new List<WebArticle>();

		if (table != null)
		{
			var am = project.ArticleManager;

			ret.AddRange(from DataRow row in table.Rows
						 select am.CreateAndLoad(row));
		}

		return ret.ToArray();
	}

	public static WebArticle[] GetArticlesThatPointToArticle(
		WebArticle article, bool includeMyself)
	{
		return GetArticlesThatPointToArticle(
			article.WebProject, article.ID, includeMyself);
	}

	public static WebArticle[] GetArticlesThatPointToArticle(
		WebProject project, int articleID, bool includeMyself)
	{
		// includeMyself widens the filter with OR [ID]=articleID, so the target's own row loads
		// alongside its symlinks. The leading space keeps the SQL tokens apart.
		DataTable table = project.DataQuerier?.ExecuteTable(
			$@"SELECT *
                    FROM [PageItem]
                    WHERE [TargetPageItemID]={articleID} " + 
					(includeMyself ? $" OR [ID]={articleID}" : string.Empty),
			new DataCacheInformation(new[] { "PageItem" }));

		var ret = new List<WebArticle>();

		if (table != null)
		{
			var am = project.ArticleManager;

			ret.AddRange(from DataRow row in table.Rows
						 select am.CreateAndLoad(row));
		}

		return ret.ToArray();
	}

	public static WebArticle GetEffectiveTargetArticle(WebArticle article)
	{
		int targetArticleID = GetEffectiveTargetArticleID(article);

		// This is reached only when the article has no target and its own ID is zero or below,
		// such as an article not yet stored.
		if (targetArticleID <= 0)
		{
			return null;
		}

		// Avoids a reload when the article is its own target: article 5 with TargetArticleID 0
		// returns itself, while TargetArticleID 9 loads article 9.
		return targetArticleID == article.ID
			? article
			: article.WebProject.ArticleManager.GetArticleByID(targetArticleID);
	}

	private static int GetEffectiveTargetArticleID(WebArticle article)
	{
		int id = article.TargetArticleID <= 0
			? article.ID
			: article.TargetArticleID;

		return id;
	}
}
