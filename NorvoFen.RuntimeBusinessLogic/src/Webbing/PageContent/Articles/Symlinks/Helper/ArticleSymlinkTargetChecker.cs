/*
 * Checks whether a page, or given containers, paragraphs, paragraph columns or articles, hold any
 * article that some symlink points at. Each overload returns false for null or empty input before
 * querying. It then runs one COUNT over PageItem and reports whether the count is above zero. The
 * page, container, paragraph and column overloads scope rows by their own ID column and keep only
 * rows whose ID appears as some TargetPageItemID. The article overload instead counts rows whose
 * TargetPageItemID is one of the given IDs.
 */
using System.Linq;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Symlinks.Helper;

public sealed class ArticleSymlinkTargetChecker
{
	public bool DoesContainSymlinkTargetArticles(WebPage page)
	{
		// A null page has no items to check, so no query is made.
		if (page == null)
		{
			return false;
		}

		var value = page.WebProject.DataQuerier?.ExecuteValue(
			$@"SELECT COUNT(*) 
                        FROM [PageItem]
                        WHERE [PageID]={page.ID}
                        AND [ID] IN 
                        (
                            SELECT [TargetPageItemID] 
                            FROM [PageItem]
                        )",
			new DataCacheInformation(new[] { "PageItem" })
		);

		int count = ConvertHelper.ToInt32(value);

		return count > 0;
	}

	public bool DoesContainSymlinkTargetArticles(WebContainer[] containers)
	{
		// Returning early also keeps the IN list below from ever being empty, which would be
		// invalid SQL.
		if (containers == null || containers.None())
		{
			return false;
		}

		// IDs are joined into a comma list, so containers 4 and 9 produce IN (4,9). The query runs
		// against the first container's project, so all containers are taken to share it.
		var ids = from c in containers select c.ID;

		var value = containers.First().WebProject.DataQuerier?.ExecuteValue(
			@"SELECT COUNT(*) 
                        FROM [PageItem]
                        WHERE [ContainerID] IN (" + string.Join(",", ids) + @")
                        AND [ID] IN 
                        (
                            SELECT [TargetPageItemID] 
                            FROM [PageItem]
                        )",
			new DataCacheInformation(new[] { "PageItem" })
		);

		int count = ConvertHelper.ToInt32(value);

		return count > 0;
	}

	public bool DoesContainSymlinkTargetArticles(WebParagraph[] paragraphs)
	{
		if (paragraphs == null || paragraphs.None())
		{
			return false;
		}

		var ids = from c in paragraphs select c.ID;

		var value = paragraphs.First().WebProject.DataQuerier?.ExecuteValue(
			@"SELECT COUNT(*) 
                        FROM [PageItem]
                        WHERE [ParagraphID] IN (" + string.Join(",", ids) + @")
                        AND [ID] IN 
                        (
                            SELECT [TargetPageItemID] 
                            FROM [PageItem]
                        )",
			new DataCacheInformation(new[] { "PageItem" })
		);

		int count = ConvertHelper.ToInt32(value);

		return count > 0;
	}

	public bool DoesContainSymlinkTargetArticles(WebParagraphColumn[] columns)
	{
		if (columns == null || columns.None())
		{
			return false;
		}

		// Column rows are matched through ParagraphColumnID.
		var ids = from c in columns select c.ID;

		var value = columns.First().WebProject.DataQuerier?.ExecuteValue(
			@"SELECT COUNT(*) 
                        FROM [PageItem]
                        WHERE [ParagraphColumnID] IN (" + string.Join(",", ids) + @")
                        AND [ID] IN 
                        (
                            SELECT [TargetPageItemID] 
                            FROM [PageItem]
                        )",
			new DataCacheInformation(new[] { "PageItem" })
		);

		int count = ConvertHelper.ToInt32(value);

		return count > 0;
	}

	public bool DoesContainSymlinkTargetArticles(WebArticle[] articles)
	{
		if (articles == null || articles.None())
		{
			return false;
		}

		// Here the given articles are the targets: IDs 3 and 8 count every symlink row whose
		// TargetPageItemID is 3 or 8.
		var ids = from c in articles select c.ID;

		var value = articles.First().WebProject.DataQuerier?.ExecuteValue(
			@"SELECT COUNT(*) 
                        FROM [PageItem]
                        WHERE [TargetPageItemID] IN (" + string.Join(",", ids) + ")",
			new DataCacheInformation(new[] { "PageItem" }));

		int count = ConvertHelper.ToInt32(value);

		return count > 0;
	}
}
