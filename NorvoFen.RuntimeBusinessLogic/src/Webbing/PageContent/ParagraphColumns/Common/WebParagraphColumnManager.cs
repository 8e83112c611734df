/*
 * Loads paragraph columns, and the articles they contain, from the ParagraphColumn and PageItem
 * tables through the project's DataQuerier. Each query passes cache information naming the tables
 * it reads. Rows become WebParagraphColumn objects via Load, or WebArticle objects via
 * ArticleManager.CreateAndLoad. Lists are ordered by position and then ID. When no table comes
 * back, the list methods return empty collections, while the single lookup returns null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBase.Model;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Common
{
	public class WebParagraphColumnManager : WebManagerBase
	{
		public WebParagraphColumnManager(WebProject webProject)
			: base(webProject)
		{
		}

		/// <summary>
		/// Returns null for IDs of zero or less without querying, when no row is found, and when
		/// EmptyHelper judges the loaded column empty.
		/// </summary>
		public WebParagraphColumn GetParagraphColumnByID(int paragraphColumnID)
		{
			if (paragraphColumnID <= 0)
			{
				return null;
			}

			// With a null DataQuerier the null-conditional call yields null, so the method returns
			// null.
			var row = WebProject.DataQuerier?.ExecuteRow($"SELECT * FROM [ParagraphColumn] WHERE [ID]={paragraphColumnID}", new DataCacheInformation("ParagraphColumn"));
			if (row == null)
			{
				return null;
			}

			var result = new WebParagraphColumn(WebProject);
			result.Load(row);

			return EmptyHelper.IsNullOrEmpty(result)
				? null
				: result;
		}

		/// <summary>
		/// Unlike GetParagraphColumnByID, this performs no emptiness check, so callers get the
		/// loaded object as-is.
		/// </summary>
		internal static WebParagraphColumn CreateAndLoad(WebProject webProject, DataRow row)
		{
			var result = new WebParagraphColumn(webProject);
			result.Load(row);

			return result;
		}

		public WebParagraphColumn CreateAndLoad(DataRow row)
		{
			return CreateAndLoad(WebProject, row);
		}

		/// <summary>
		/// The Active filter clause is appended only for ArticleActiveMode.Active, and every other
		/// mode returns all items of the column. A null DataQuerier short-circuits the whole call,
		/// including its parameter arguments, so an empty list is returned.
		/// </summary>
		public List<WebArticle> GetArticlesForParagraphColumn(int paragraphColumnID, ArticleActiveMode activeMode)
		{
			var t = WebProject.DataQuerier?.ExecuteTable(@"SELECT *
FROM [PageItem]
WHERE [ParagraphColumnID]=@ID
" + (activeMode == ArticleActiveMode.Active ? "AND [Active]=$(true)" : String.Empty) + @"
ORDER BY [Position], [ID]",
						WebProject.DataQuerier.CreateParameterCollection(
								WebProject.DataQuerier.CreateParameter("@ID", paragraphColumnID)),
						new DataCacheInformation("PageItem"));
			if (t != null)
			{
				return t.Rows.Cast<DataRow>()
						.Select(WebProject.ArticleManager.CreateAndLoad)
						.ToList();
			}

			return new List<WebArticle>();
		}

		/// <summary>
		/// This uses the same Active filter as GetArticlesForParagraphColumn but counts rows in SQL
		/// instead of loading articles.
		/// </summary>
		public int CountArticlesForParagraphColumn(int paragraphColumnID, ArticleActiveMode activeMode)
		{
			return
				ConvertHelper.ToInt32(
						WebProject.DataQuerier?.ExecuteValue($@"SELECT COUNT(*)
                            FROM [PageItem]
                            WHERE [ParagraphColumnID]=@ID
                            {(activeMode == ArticleActiveMode.Active ? "AND [Active]=$(true)" : String.Empty)}",
								WebProject.DataQuerier.CreateParameterCollection(
										WebProject.DataQuerier.CreateParameter("@ID", paragraphColumnID)),
								new DataCacheInformation("PageItem")));
		}

		/// <summary>
		/// Returns every column of the paragraph regardless of article state, and the Active
		/// overload below falls back to this.
		/// </summary>
		public WebParagraphColumnCollection GetParagraphColumns(int paragraphID)
		{
			var t = WebProject.DataQuerier?.ExecuteTable($@"SELECT *
                FROM [ParagraphColumn]
                WHERE [ParagraphID]=@ID
                ORDER BY [OrderPosition], [ID]",
						WebProject.DataQuerier.CreateParameterCollection(
								WebProject.DataQuerier.CreateParameter("@ID", paragraphID)),
						new DataCacheInformation("ParagraphColumn"));
			if (t == null)
			{
				return new WebParagraphColumnCollection();
			}
				
			var result = new WebParagraphColumnCollection();
			foreach (DataRow row in t.Rows)
			{
				var item = new WebParagraphColumn(WebProject);
				item.Load(row);

				result.Add(item);
			}

			return result;
		}

		/// <summary>
		/// Counts the paragraph's columns without loading or ordering them.
		/// </summary>
		public int CountParagraphColumns(int paragraphID)
		{
			return
				ConvertHelper.ToInt32(
						WebProject.DataQuerier?.ExecuteValue(@"SELECT COUNT(* )
                        FROM [ParagraphColumn]
                        WHERE [ParagraphID]=@ID",
								WebProject.DataQuerier.CreateParameterCollection(
										WebProject.DataQuerier.CreateParameter("@ID", paragraphID)),
								new DataCacheInformation("ParagraphColumn")));
		}

		/// <summary>
		/// In Active mode, the subquery keeps only columns that have at least one active PageItem
		/// in the same paragraph. For example, paragraph 12 with columns 1, 2 and 3, where only
		/// column 2 has an active item, returns [2]. The cache information names both tables read.
		/// </summary>
		public WebParagraphColumnCollection GetParagraphColumns(int paragraphID, ArticleActiveMode activeMode)
		{
			if (activeMode == ArticleActiveMode.Active)
			{
				var t = WebProject.DataQuerier?.ExecuteTable(
						$@"SELECT [ParagraphColumn].*
                        FROM [ParagraphColumn]
                        WHERE [ParagraphColumn].[ID] IN
                        (
                            SELECT [PageItem].[ParagraphColumnID]
                            FROM [PageItem]
                            WHERE [PageItem].[Active]=$(true)
                            AND [PageItem].[ParagraphID]={paragraphID}
                        )
                        AND [ParagraphColumn].[ParagraphID]={paragraphID}
                        ORDER BY [ParagraphColumn].[OrderPosition], [ParagraphColumn].[ID]",
						new DataCacheInformation("ParagraphColumn", "PageItem"));
				if (t == null)
				{
					return new WebParagraphColumnCollection();
				}

				var result = new WebParagraphColumnCollection();
				foreach (DataRow row in t.Rows)
				{
					var item = new WebParagraphColumn(WebProject);
					item.Load(row);

					result.Add(item);
				}

				return result;
			}
			else
			{
				return GetParagraphColumns(paragraphID);
			}
		}

		/// <summary>
		/// Selects columns by their own PageID rather than through their paragraphs, ordered the
		/// same way as the per-paragraph lists.
		/// </summary>
		public WebParagraphColumnCollection GetParagraphColumnsForPage(int pageID)
		{
			var t = WebProject.DataQuerier?.ExecuteTable(@"SELECT *
                FROM [ParagraphColumn]
                WHERE [PageID]=@ID
                ORDER BY [OrderPosition], [ID]",
						WebProject.DataQuerier.CreateParameterCollection(
								WebProject.DataQuerier.CreateParameter("@ID", pageID)),
						new DataCacheInformation("ParagraphColumn"));

			if (t == null)
			{
				return new WebParagraphColumnCollection();
			}
				
			var result = new WebParagraphColumnCollection();
			foreach (DataRow row in t.Rows)
			{
				var item = new WebParagraphColumn(WebProject);
				item.Load(row);

				result.Add(item);
			}

			return result;
		}
	}
}
