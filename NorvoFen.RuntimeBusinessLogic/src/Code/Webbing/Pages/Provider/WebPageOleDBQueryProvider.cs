/*
 * Loads web pages and project folders through the project's DataQuerier, reading from the Page
 * table and from CalculatedPageView. Every query passes DataCacheInformation naming the tables it
 * depends on, and rows are turned into objects by the PageManager's factory methods and Load.
 * GetPageChildCount keeps an unfiltered direct-child count on the WebPage itself and answers later
 * unfiltered calls from it. Deep counts walk the tree through GetPageChildPages, one query per
 * page visited.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using NorvoFen.RuntimeBase.Code.Model;
using Zeta.EnterpriseLibrary.Data.Base;
using Zeta.EnterpriseLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages.Provider
{
	internal class WebPageOleDBQueryProvider : WebPageQueryProviderBase
	{
		#region Constructor

		//============================================================
		//	Constructor
		//============================================================
		public WebPageOleDBQueryProvider(WebProject webProject)
            : base(webProject)
		{
		}

		#endregion


		#region Public methods

		//============================================================
		//	Reset
		//============================================================
		public override void Reset()
		{
		}


		#endregion


		#region Internal methods

		//============================================================
		//	GetProjectFolderByID
		//============================================================
		internal override WebProjectFolder GetProjectFolderByID(int id)
		{
			string strSql;

			DataRow row;
			WebProjectFolder projectFolder = null;

			strSql = string.Format(
				@"SELECT * 
 				FROM [CalculatedPageView]
				WHERE [ID]={0}", id);

			// Both Page and PrecalculatedValue are named for the cache, since the view row comes
			// from both.
			row = WebProject.DataQuerier.ExecuteRow(strSql,
				new DataCacheInformation(new string[] { 
                    "Page", 
                    "PrecalculatedValue" }));

			// A missing row gives null, and so does a folder that is still empty after loading.
			if (row == null)
			{
				return null;
			}

			projectFolder = this.WebProject.PageManager.FactorNewProjectFolder();
			projectFolder.Load(row);

			if (DBObjectBase.IsNullOrEmpty(projectFolder))
			{
				return null;
			}

			return projectFolder;
		}

		//============================================================
		//	GetGlobalPageByPosition
		//============================================================
		internal override WebPage GetGlobalPageByPosition(WebProjectFolder projectFolder, int position)
		{
			string strSql;
			IAdoNetParameterCollection parameters;

			// position is a zero-based index into the folder's active, visible direct children
			// ordered by Position; e.g. 0 returns the first one.
			strSql = string.Format(
				@"SELECT * 
				FROM [Page] 
				WHERE [Active]=$(true) 
				AND [Visible]=$(true) 
				AND [ParentPageID]=@ID 
				ORDER BY [Position]");

			parameters = this.WebProject.DataQuerier.CreateParameterCollection(
					this.WebProject.DataQuerier.CreateParameter("@ID", projectFolder.ID));

			DataTable table = this.WebProject.DataQuerier.ExecuteTable(strSql, parameters
				, new DataCacheInformation(new string[] { "Page" }));
		
			if (table == null)
				return null;

			// A position equal to or beyond the number of rows returns null rather than failing.
			if (table.Rows.Count > position)
			{
				DataRow row = table.Rows[position];
				WebPage page = this.WebProject.PageManager.FactorNewPage();
				page.Load(row);
				return page;
			}
			else
				return null;

		}

		//============================================================
		//	GetPageChildPagesDeep
		//============================================================
		internal override List<IWebPage> GetPageChildPagesDeep(IWebPage page, PageRetrieveActiveMode activeMode
			, PageRetrieveVisibilityMode visibilityMode)
		{
			// A null or empty page gives an empty list, never null.
			if (DBObjectBase.IsNullOrEmpty(page)) 
			{
				return new List<IWebPage>();
			}

			string strSql = "SELECT * FROM [Page] WHERE ";
			if (activeMode == PageRetrieveActiveMode.OnlyActive)
			{
				strSql += "[Active]=$(true) AND ";
			}
			if (visibilityMode == PageRetrieveVisibilityMode.OnlyVisible)
			{
				strSql += "[Visible]=$(true) AND ";
			}
			// ParentPageIDs is matched as a list of ancestor IDs with a dash on each side, so ID 5
			// matches "-1-5-" but not "-15-"; results are ordered by Position, then ID, for a
			// stable order.
			strSql +=  "[ParentPageIDs] LIKE '%-{0}-%' ORDER BY [Position], [ID]";

			// The formatting runs after the concatenation because {0} is the only placeholder in
			// the finished statement.
			string strSqlEval = string.Format(strSql, page.ID);

			List<IWebPage> list = new List<IWebPage>();

			DataTable table = this.WebProject.DataQuerier.ExecuteTable(strSqlEval
                , new DataCacheInformation(new string[] { "Page" }));

			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					IWebPage newPage = this.WebProject.PageManager.FactorNewPage();
					
					newPage.Load(row);

					// Rows that load as an empty page are left out of the result.
					if (!newPage.IsEmpty)
					{
						list.Add(newPage);
					}
				}
			}

			return list;
		}

		//============================================================
		//	GetPageChildPages
		//============================================================
		internal override List<IWebPage> GetPageChildPages(IWebPage page, PageRetrieveActiveMode activeMode
			, PageRetrieveVisibilityMode visibilityMode)
		{
			if (DBObjectBase.IsNullOrEmpty(page)) 
			{
				return new List<IWebPage>();
			}

			string strSql = "SELECT * FROM [Page] WHERE ";
			if (activeMode == PageRetrieveActiveMode.OnlyActive)
			{
				strSql += "[Active]=$(true) AND ";
			}
			if (visibilityMode == PageRetrieveVisibilityMode.OnlyVisible)
			{
				strSql += "[Visible]=$(true) AND ";
			}
			// Only direct children are returned, unlike GetPageChildPagesDeep, which matches on
			// the ancestor list.
			strSql +=  "[ParentPageID]={0} ORDER BY [Position], [ID]";

			string strSqlEval = string.Format(strSql, page.ID);

			List<IWebPage> list = new List<IWebPage>();

            DataTable table = this.WebProject.DataQuerier.ExecuteTable(strSqlEval
                , new DataCacheInformation(new string[] { "Page" }));

			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					IWebPage newPage = this.WebProject.PageManager.FactorNewPage();
					
					newPage.Load(row);

					if (!newPage.IsEmpty)
					{
						list.Add(newPage);
					}
				}
			}

			return list;
		}

		//============================================================
		//	GetPageChildCount
		//============================================================
		internal override int GetPageChildCount(IWebPage page, PageRetrieveActiveMode activeMode, PageRetrieveVisibilityMode visibilityMode)
		{
			if (page == null || page.IsEmpty)
			{
				return 0;
			}
			
			// realPage is null for an IWebPage that is not a WebPage; such pages are counted by
			// query every time and nothing is cached.
			WebPage realPage = page as WebPage;
			// A cached count of -1 means not yet counted. The cache holds only the count taken
			// with all modes; filtered calls always query.
			bool allModes = activeMode == PageRetrieveActiveMode.ActiveAndInactive
				&& visibilityMode == PageRetrieveVisibilityMode.VisibleAndInvisible;
			if (realPage == null || realPage.precalculatedChildCount == -1 || !allModes)
			{
				string strSql = "SELECT COUNT(*) FROM [Page] WHERE ";
				if (activeMode == PageRetrieveActiveMode.OnlyActive)
				{
					strSql += "[Active]=$(true) AND ";
				}
				if (visibilityMode == PageRetrieveVisibilityMode.OnlyVisible)
				{
					strSql += "[Visible]=$(true) AND ";
				}
				strSql +=  "[ParentPageID]={0}";

				string strSqlEval = string.Format(strSql, page.ID);

				int ret = Convert.ToInt32(this.WebProject.DataQuerier.ExecuteValue(strSqlEval
                    , new DataCacheInformation(new string[] { "Page" })));
				
				// Only the unfiltered count is stored, so a later unfiltered call for the same
				// WebPage returns it without a query.
				if (realPage != null && allModes)
				{
					realPage.precalculatedChildCount = ret;
				}

				return ret;
			}
			else
			{
				return realPage.precalculatedChildCount;
			}
		}

		//============================================================
		//	GetPageChildCountDeep
		//============================================================
		internal override int GetPageChildCountDeep(IWebPage page, PageRetrieveActiveMode activeMode
			, PageRetrieveVisibilityMode visibilityMode)
		{
			if (page == null || page.IsEmpty)
			{
				return 0;
			}
			else 
			{
				// Null and empty pages are handled here; the recursive helper repeats the empty
				// check for each child.
				return DoGetPageChildCountDeep(page, activeMode, visibilityMode);
			}
		}

		//============================================================
		//	GetPageByID
		//============================================================
		internal override WebPage GetPageByID(int id)
		{
			string strSql;

			IAdoNetParameterCollection parameters;

			// The ID goes in as the @ID parameter.
			strSql = string.Format(
				@"SELECT *
 				FROM [CalculatedPageView]
				WHERE [ID]=@ID");

			parameters = this.WebProject.DataQuerier.CreateParameterCollection(
				this.WebProject.DataQuerier.CreateParameter("@ID", id));

			DataRow row = this.WebProject.DataQuerier.ExecuteRow(strSql, parameters
                , new DataCacheInformation(new string[] { 
                    "Page", 
                    "PrecalculatedValue" }));

            if (row == null)
			{
				return null;
			}

			WebPage page = this.WebProject.PageManager.FactorNewPage();
			page.Load(row);

			return page;
		}

		#endregion

		#region Private helper methods

		//============================================================
		//	DoGetPageChildCountDeep
		//============================================================
		private int DoGetPageChildCountDeep(IWebPage page, PageRetrieveActiveMode activeMode
			, PageRetrieveVisibilityMode visibilityMode)
		{
			// Fetches all direct children unfiltered, counts those that match the modes, then
			// recurses into every child, matching or not. E.g. with OnlyActive, a parent with
			// active child A and inactive child B, where B has an active child C, counts A and C,
			// giving 2.
			if (DBObjectBase.IsNullOrEmpty(page))
			{
				return 0;
			}
			List<IWebPage> subPages = GetPageChildPages(page, PageRetrieveActiveMode.ActiveAndInactive
				, PageRetrieveVisibilityMode.VisibleAndInvisible);
			if (subPages == null)
			{
				return 0;
			}
			int ret = 0;
			foreach (IWebPage subPage in subPages)
			{
				if (activeMode == PageRetrieveActiveMode.OnlyActive)
				{
					if (visibilityMode == PageRetrieveVisibilityMode.OnlyVisible)
					{
						if (subPage.IsActive && subPage.IsVisible)
						{
							ret++;
						}
					}
					else
					{
						if (subPage.IsActive)
						{
							ret++;
						}
					}
				}
				else
				{
					if (visibilityMode == PageRetrieveVisibilityMode.OnlyVisible)
					{
						if (subPage.IsVisible)
						{
							ret++;
						}
					}
					else
					{
						ret++;
					}
				}
				// Descendants are counted even when their parent page did not match the modes.
				ret += DoGetPageChildCountDeep(subPage, activeMode, visibilityMode);
			}

			return ret;
		}
		#endregion
	}
}
