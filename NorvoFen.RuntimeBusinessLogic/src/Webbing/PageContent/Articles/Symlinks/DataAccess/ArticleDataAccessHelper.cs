/*
 * Loads the articles of one page that take part in symlinks, either as symlinks or as targets.
 * Each one is built through WebArticleManager from the project given at construction.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Symlinks.DataAccess;

using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

internal sealed class ArticleDataAccessHelper
{
	public ArticleDataAccessHelper(WebProject project)
	{
		awc = project;
	}

	public List<WebArticle> GetSymlinkRelatedArticlesOnPage(int pageID)
	{
		// A row matches when it points at another item (TargetPageItemID above zero) or when some
		// item's TargetPageItemID equals its ID. A missing DataQuerier yields a null table and so
		// an empty list.
		DataTable table = awc.DataQuerier?.ExecuteTable(
			$@"SELECT *
                    FROM [PageItem] 
                    WHERE [PageID]={pageID}
                    AND 
                    (
                        [TargetPageItemID] > 0 OR
                        [ID] IN 
                        (
                            SELECT [TargetPageItemID] 
                            FROM [PageItem]
                        )
                    )",
			new DataCacheInformation(new[] { "PageItem" }));

		var ret = new List<WebArticle>();

		if (table != null)
		{
			ret.AddRange(from DataRow row in table.Rows 
						 select WebArticleManager.CreateAndLoad(awc, row));
		}

		return ret;
	}

	private WebProject awc;
}
