/*
 * Finds the page of every PageItem row whose TargetPageItemID names the given article, using one
 * query cached against the PageItem table, and returns those PageIDs as an array.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Symlinks.Helper;

using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

public static class PageArticleSymlinkHelper
{
	/// <summary>
	/// One page ID per pointing article, so a page holding two copies appears twice.
	/// </summary>
	public static int[] GetPageIDsWithContentThatPointToArticle(WebProject project, int articleID)
	{
		DataTable table = project.DataQuerier?.ExecuteTable(
			$@"SELECT [PageID]
                    FROM [PageItem]
                    WHERE [TargetPageItemID]={articleID}",
			new DataCacheInformation(new[] { "PageItem" }));

		var ret = new List<int>();

		// A null DataQuerier leaves the table null, so the method returns an empty array instead
		// of null.
		if (table != null)
		{
			ret.AddRange(from DataRow row in table.Rows 
						 select Ralvenor.VoyagerLibrary.Data.DBHelper.ReadFieldInteger(row["PageID"]));
		}

		return ret.ToArray();
	}
}
