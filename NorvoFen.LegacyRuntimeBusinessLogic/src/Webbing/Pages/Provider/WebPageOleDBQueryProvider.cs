/*
 * Answers the same page and page-item lookups as the DataTable provider, but sends a query to the
 * project's data querier on every call, so it keeps no local state. Each query passes the table
 * names its result depends on (Page, PageItem or PrecalculatedValue) in a DataCacheInformation.
 * Single pages and folders are read from CalculatedPageView, while child lists and counts are read
 * from Page. The deep count walks the tree with one GetPageChildPages query per visited page.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages.Provider
{
	internal class WebPageOleDBQueryProvider : WebPageQueryProviderBase
	{
		public WebPageOleDBQueryProvider(WebProject webProject)
			: base(webProject)
		{
		}
		
		/// <summary>
		/// Nothing is held between calls, so there is nothing to clear.
		/// </summary>
		public override void Reset()
		{
		}

		internal override WebProjectFolder GetProjectFolderByID(int id)
		{
			// The ID is formatted into the query text here, while GetPageByID passes it as the @ID
			// parameter.
			var table = WebProject.DataQuerier.ExecuteRow(string.Format(@"SELECT * 
 				FROM [CalculatedPageView]
					WHERE [ID]={0}", id), new DataCacheInformation(new[] { "Page", "PrecalculatedValue" }));
			if (table == null)
				return null;

			var result = WebProject.PageManager.FactorNewProjectFolder();
			result.Load(table);
			// A row that loads into an empty folder is reported as not found, unlike GetPageByID,
			// which returns the loaded page as it is.
			if (EmptyHelper.IsNullOrEmpty(result))
				return null;

			return result;
		}

		internal override WebPage GetGlobalPageByPosition(WebProjectFolder projectFolder,
		                                                  int position)
		{
			var table = WebProject.DataQuerier.ExecuteTable(
				@"SELECT * 
					FROM [Page] 
					WHERE [Active]=$(true) 
					AND [Visible]=$(true) 
					AND [ParentPageID]=@ID 
					ORDER BY [Position]",
				WebProject.DataQuerier.CreateParameterCollection(
					new[] {WebProject.DataQuerier.CreateParameter("@ID", projectFolder.ID)}),
				new DataCacheInformation(new[] {"Page"}));

			if (table == null)
				return null;

			// Position is a zero-based index into the rows ordered by Position; with three
			// matching rows, positions 0 to 2 return a page and 3 returns null.
			if (table.Rows.Count > position)
			{
				var curRow = table.Rows[position];
				var result = WebProject.PageManager.FactorNewPage();
				result.Load(curRow);
				return result;
			}

			return null;
		}

		internal override IEnumerable<IWebPage> GetPageChildPagesDeep(IWebPage page,
		                                                              PageRetrieveActiveMode activeMode,
		                                                              PageRetrieveVisibilityMode
		                                                              	visibilityMode)
		{
			if (EmptyHelper.IsNullOrEmpty(page))
				return new List<IWebPage>();

			// Fragments appended before string.Format must contain no braces, because the whole
			// text becomes the format string with page.ID as its only argument.
			var sql = "SELECT * FROM [Page] WHERE ";

			if (activeMode == PageRetrieveActiveMode.OnlyActive)
			{
				sql += "[Active]=$(true) AND ";
			}

			if (visibilityMode == PageRetrieveVisibilityMode.OnlyVisible)
			{
				sql += "[Visible]=$(true) AND ";
			}

			// The ID is matched between dashes in the ancestor string: for ID 7, a value
			// containing -7- matches, while one containing only -17- or -70- does not.
			sql += @"[ParentPageIDs] LIKE '%-{0}-%' ORDER BY [Position], [ID]";
			var fullSql = string.Format(sql, page.ID);

			var result = new List<IWebPage>();

			var dataTable = WebProject.DataQuerier.ExecuteTable(fullSql,
				new DataCacheInformation(new[] {"Page"}));
			if (dataTable != null)
			{
				foreach (DataRow row in dataTable.Rows)
				{
					var curPage = WebProject.PageManager.FactorNewPage();
					curPage.Load(row);

					// Rows that load into an empty page are left out of the result.
					if (!curPage.IsEmpty)
					{
						result.Add(curPage);
					}
				}
			}

			return result;
		}

		internal override IEnumerable<IWebPage> GetPageChildPages(IWebPage page,
		                                                          PageRetrieveActiveMode activeMode,
		                                                          PageRetrieveVisibilityMode
		                                                          	visibilityMode)
		{
			if (EmptyHelper.IsNullOrEmpty(page))
				return new List<IWebPage>();

			var sql = "SELECT * FROM [Page] WHERE ";

			if (activeMode == PageRetrieveActiveMode.OnlyActive)
			{
				sql += "[Active]=$(true) AND ";
			}

			if (visibilityMode == PageRetrieveVisibilityMode.OnlyVisible)
			{
				sql += "[Visible]=$(true) AND ";
			}

			// Direct children only, selected by the single ParentPageID column.
			sql += "[ParentPageID]={0} ORDER BY [Position], [ID]";
			var fullSql = string.Format(sql, page.ID);

			var result = new List<IWebPage>();

			var dataTable = WebProject.DataQuerier.ExecuteTable(fullSql,
			                                                    new DataCacheInformation(new[] {"Page"}));
			if (dataTable != null)
			{
				foreach (DataRow row in dataTable.Rows)
				{
					var curPage = WebProject.PageManager.FactorNewPage();
					curPage.Load(row);

					if (!curPage.IsEmpty)
					{
						result.Add(curPage);
					}
				}
			}

			return result;
		}

		internal override Int32 GetPageChildCount(IWebPage page,
		                                          PageRetrieveActiveMode activeMode,
		                                          PageRetrieveVisibilityMode visibilityMode)
		{
			if (page == null || page.IsEmpty)
				return 0;

			var webPage = page as WebPage;
			// A PrecalculatedChildCount of -1 means the count must be queried. Only the count taken
			// with all modes is stored; filtered calls always query.
			bool allModes = activeMode == PageRetrieveActiveMode.ActiveAndInactive
			                && visibilityMode == PageRetrieveVisibilityMode.VisibleAndInvisible;
			// Example: an unfiltered call whose stored count is -1 runs COUNT(*), then stores and
			// returns the value, say 4; later unfiltered calls return 4 without a query.
			if (webPage == null || webPage.PrecalculatedChildCount == -1 || !allModes)
			{
				var sql = "SELECT COUNT(*) FROM [Page] WHERE ";

				if (activeMode == PageRetrieveActiveMode.OnlyActive)
				{
					sql += "[Active]=$(true) AND ";
				}

				if (visibilityMode == PageRetrieveVisibilityMode.OnlyVisible)
				{
					sql += "[Visible]=$(true) AND ";
				}

				sql += "[ParentPageID]={0}";
				var fullSql = string.Format(sql, page.ID);

				// Convert.ToInt32 turns a null result into 0.
				var value = Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(fullSql,
				                                                                new DataCacheInformation(
				                                                                	new[] {"Page"})));
				if (webPage != null && allModes)
				{
					webPage.PrecalculatedChildCount = value;
				}

				return value;
			}
			return webPage.PrecalculatedChildCount;
		}

		internal override Int32 GetPageChildCountDeep(IWebPage page,
		                                              PageRetrieveActiveMode activeMode,
		                                              PageRetrieveVisibilityMode visibilityMode)
		{
			if (page == null || page.IsEmpty)
				return 0;

			return doGetPageChildCountDeep(page, activeMode, visibilityMode);
		}

		internal override WebPage GetPageByID(Int32 id)
		{
			var table = WebProject.DataQuerier.ExecuteRow(
				@"SELECT *
 				FROM [CalculatedPageView]
					WHERE [ID]=@ID",
				WebProject.DataQuerier.CreateParameterCollection(
					new[] {WebProject.DataQuerier.CreateParameter("@ID", id)}),
				new DataCacheInformation(new[] {"Page", "PrecalculatedValue"}));
			if (table == null)
				return null;

			var result = WebProject.PageManager.FactorNewPage();
			result.Load(table);
			return result;
		}

		internal override bool HasPageDontCacheItems(WebPage page, string areaName,
		                                             PageRetrieveActiveMode activeMode)
		{
			string activeString;
			if (activeMode == PageRetrieveActiveMode.OnlyActive)
			{
				// Appended after the DontCache condition, so it carries its own leading AND.
				activeString = "AND [Active]=$(true)";
			}
			else
			{
				activeString = string.Empty;
			}

			// Quotes in the area name are doubled to keep it a single literal; a null name formats
			// as empty and is compared against ''.
			string sql = string.Format(@"SELECT COUNT(*) 
				FROM [PageItem] 
				WHERE [PageID]={0}
				AND [Area]='{1}' 
				AND [DontCache]=$(true) {2}",
			                             page.ID, areaName == null ? null : areaName.Replace("'", "''"), activeString);

			int result
				= Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(sql,
				                                                      new DataCacheInformation(
				                                                      	new[] {"PageItem"})));
			return result > 0;
		}

		private Int32 doGetPageChildCountDeep(IWebPage page,
		                                      PageRetrieveActiveMode activeMode,
		                                      PageRetrieveVisibilityMode visibilityMode)
		{
			if (EmptyHelper.IsNullOrEmpty(page))
				return 0;

			// Children are fetched unfiltered and the modes are applied per child, while the
			// recursion descends into every child, counted or not. So an inactive child's active
			// descendants still count under OnlyActive, and each visited page costs one query.
			var childPages = GetPageChildPages(page,
			                                   PageRetrieveActiveMode.ActiveAndInactive,
			                                   PageRetrieveVisibilityMode.VisibleAndInvisible);

			if (childPages == null)
				return 0;

			var result = 0;
			foreach (var childPage in childPages)
			{
				if (activeMode == PageRetrieveActiveMode.OnlyActive)
				{
					if (visibilityMode == PageRetrieveVisibilityMode.OnlyVisible)
					{
						if (WebPageManager.IsPageActive(childPage) && childPage.IsVisible)
							result += 1;
					}
					else
					{
						if (WebPageManager.IsPageActive(childPage))
							result += 1;
					}
				}
				else
				{
					if (visibilityMode == PageRetrieveVisibilityMode.OnlyVisible)
					{
						if (childPage.IsVisible)
							result += 1;
					}
					else
						result += 1;
				}
				result += doGetPageChildCountDeep(childPage, activeMode, visibilityMode);
			}
			return result;
		}
	}
}
