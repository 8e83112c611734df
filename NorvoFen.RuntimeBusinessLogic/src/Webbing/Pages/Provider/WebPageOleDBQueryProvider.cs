/*
 * Answers page-tree questions for a web project by building SQL against the Page, PageItem and
 * CalculatedPageView tables and running it through the project's DataQuerier, passing each call a
 * DataCacheInformation that lists the tables it reads. Each returned row becomes an object made by
 * the project's PageManager and filled with Load, so this class fetches rows while the manager
 * creates the objects. The active and visible filters are added as extra WHERE conditions only
 * when the matching mode is chosen. The only state kept between calls is the direct child count
 * stored on a WebPage, and the deep count is built by recursion over direct-child queries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages.Provider
{
	internal class WebPageOleDBQueryProvider : WebPageQueryProviderBase
	{
		#region Public Constructors (1) 

		public WebPageOleDBQueryProvider(WebProject webProject)
			: base(webProject)
		{
		}

		#endregion Constructors

		#region Public Methods (1) 

		/// <summary>
		/// The class holds no fields of its own, so there is nothing to clear here.
		/// </summary>
		public override void Reset()
		{
		}

		#endregion

		#region Internal Methods (8) 

		internal override WebProjectFolder GetProjectFolderByID(int id)
		{
			// The id is an int, so formatting it into the SQL text yields a plain number; no row
			// means no folder.
			DataRow row = WebProject.DataQuerier.ExecuteRow(string.Format(@"SELECT * 
					FROM [CalculatedPageView]
					WHERE [ID]={0}", id), new DataCacheInformation(new[] {"Page", "PrecalculatedValue"}));
			if (row == null)
			{
				return null;
			}

			WebProjectFolder folder = WebProject.PageManager.FactorNewProjectFolder();
			folder.Load(row);

			// A folder that loads but counts as empty by EmptyHelper is treated the same as a
			// missing row.
			if (EmptyHelper.IsNullOrEmpty(folder))
			{
				return null;
			}

			return folder;
		}

		internal override WebPage GetGlobalPageByPosition(WebProjectFolder projectFolder, int position)
		{
			// Reads every active, visible direct child of the folder, ordered by Position, and
			// then picks one of them by index.
			DataTable table = WebProject.DataQuerier.ExecuteTable(
			                  	@"SELECT * 
					FROM [Page] 
					WHERE [Active]=$(true) 
					AND [Visible]=$(true) 
					AND [ParentPageID]=@ID 
					ORDER BY [Position]",
			                  	WebProject.DataQuerier.CreateParameterCollection(
			                  		WebProject.DataQuerier.CreateParameter("@ID", projectFolder.ID)),
			                  	new DataCacheInformation(new[] {"Page"}));
			if (table == null)
			{
				return null;
			}

			// position is a zero-based index into that ordered list: with three rows, positions 0
			// to 2 return a page and 3 returns null.
			if (table.Rows.Count > position)
			{
				DataRow row = table.Rows[position];
				WebPage page = WebProject.PageManager.FactorNewPage();
				page.Load(row);

				return page;
			}

			return null;
		}

		internal override IEnumerable<IWebPage> GetPageChildPagesDeep(
			IWebPage page,
			PageActiveMode activeMode, PageVisibleMode visibilityMode)
		{
			// A null or empty page has no children, so an empty list comes back without a query.
			if (page.IsNullOrEmpty())
			{
				return new List<IWebPage>();
			}

			string selectClause = "SELECT * FROM [Page] WHERE ";
			if (activeMode == PageActiveMode.Active)
			{
				selectClause += "[Active]=$(true) AND ";
			}
			if (visibilityMode == PageVisibleMode.Visible)
			{
				selectClause += "[Visible]=$(true) AND ";
			}
			// Matching the id wrapped in dashes finds it anywhere in the ParentPageIDs text, where
			// GetPageChildPages matches ParentPageID exactly: for ID 7, a row holding '-3-7-'
			// matches but '-17-' does not.
			selectClause += "[ParentPageIDs] LIKE '%-{0}-%' ORDER BY [Position], [ID]";
			string sqlQuery = string.Format(selectClause, page.ID);

			List<IWebPage> tmpPages = new List<IWebPage>();
			DataTable childPages = WebProject.DataQuerier.ExecuteTable(
				sqlQuery,
				new DataCacheInformation(new[]
				                         	{
				                         		"Page"
				                         	}));
			if (childPages != null)
			{
				IWebPage childPage;
				foreach (DataRow childRow in childPages.Rows)
				{
					childPage = WebProject.PageManager.FactorNewPage();
					childPage.Load(childRow);
					// Rows that load into an empty page are dropped, so the list can be shorter
					// than the table.
					if (!childPage.IsEmpty)
					{
						tmpPages.Add(childPage);
					}
				}
			}

			return tmpPages;
		}

		internal override IEnumerable<IWebPage> GetPageChildPages(
			IWebPage page,
			PageActiveMode activeMode, PageVisibleMode visibilityMode)
		{
			if (page.IsNullOrEmpty())
			{
				return new List<IWebPage>();
			}

			string selectClause = "SELECT * FROM [Page] WHERE ";
			if (activeMode == PageActiveMode.Active)
			{
				selectClause += "[Active]=$(true) AND ";
			}
			if (visibilityMode == PageVisibleMode.Visible)
			{
				selectClause += "[Visible]=$(true) AND ";
			}
			selectClause += "[ParentPageID]={0} ORDER BY [Position], [ID]";
			string sqlQuery = string.Format(selectClause, page.ID);

			List<IWebPage> tmpPages = new List<IWebPage>();
			DataTable childPages = WebProject.DataQuerier.ExecuteTable(
				sqlQuery,
				new DataCacheInformation(new[]
				                         	{
				                         		"Page"
				                         	}));
			if (childPages != null)
			{
				IWebPage childPage;
				foreach (DataRow childRow in childPages.Rows)
				{
					childPage = WebProject.PageManager.FactorNewPage();
					childPage.Load(childRow);
					if (!childPage.IsEmpty)
					{
						tmpPages.Add(childPage);
					}
				}
			}

			return tmpPages;
		}

		internal override int GetPageChildCount(
			IWebPage page,
			PageActiveMode activeMode, PageVisibleMode visibilityMode)
		{
			if (page == null || page.IsEmpty)
			{
				return 0;
			}

			// Only a WebPage can hold the stored count; any other IWebPage implementation is
			// queried on every call.
			WebPage webPage = page as WebPage;

			// -1 means no count is stored yet. Only the count taken with all modes is stored;
			// filtered calls always query.
			bool allModes = activeMode == PageActiveMode.All && visibilityMode == PageVisibleMode.All;
			// Example: with both modes All and PrecalculatedChildCount at 5, no query runs and 5
			// is returned; with activeMode Active the query always runs and the stored 5 is left
			// unchanged.
			if (webPage == null || webPage.PrecalculatedChildCount == -1 || !allModes)
			{
				string sqlQuery = "SELECT COUNT(*) FROM [Page] WHERE ";
				if (activeMode == PageActiveMode.Active)
				{
					sqlQuery += "[Active]=$(true) AND ";
				}
				if (visibilityMode == PageVisibleMode.Visible)
				{
					sqlQuery += "[Visible]=$(true) AND ";
				}
				sqlQuery += "[ParentPageID]={0}";
				sqlQuery = string.Format(sqlQuery, page.ID);

				int childCount =
					Convert.ToInt32(
						WebProject.DataQuerier.ExecuteValue(sqlQuery, new DataCacheInformation(new[] {"Page"})));

				if (webPage != null && allModes)
				{
					webPage.PrecalculatedChildCount = childCount;
				}

				return childCount;
			}
			    
			return webPage.PrecalculatedChildCount;
		}

		internal override int GetPageChildCountDeep(
			IWebPage page,
			PageActiveMode activeMode, PageVisibleMode visibilityMode)
		{
			if (page == null || page.IsEmpty)
			{
				return 0;
			}

			return doGetPageChildCountDeep(page, activeMode, visibilityMode);
		}

		internal override WebPage GetPageByID(int id)
		{
			// The id is sent as the @ID parameter; no row returns null, and a loaded page is
			// returned without an emptiness check.
			DataRow row = WebProject.DataQuerier.ExecuteRow(@"SELECT *
 				FROM [CalculatedPageView]
				WHERE [ID]=@ID", WebProject.DataQuerier.CreateParameterCollection(
				WebProject.DataQuerier.CreateParameter("@ID", id)), new DataCacheInformation(new[]
				                                                                             	{
				                                                                             		"Page",
				                                                                             		"PrecalculatedValue"
				                                                                             	}));
			if (row == null)
			{
				return null;
			}

			WebPage page = WebProject.PageManager.FactorNewPage();
			page.Load(row);

			return page;
		}

		internal override bool HasPageDontCacheItems(WebPage page, string areaName, PageActiveMode activeMode)
		{
			string activeQuery;

			// Only Active adds the condition; any other mode counts inactive items too.
			if (activeMode == PageActiveMode.Active)
			{
				activeQuery = @"AND [Active]=$(true)";
			}
			else
			{
				activeQuery = string.Empty;
			}

			// Single quotes in the area name are doubled so the name stays inside its string
			// literal, turning Bob's into 'Bob''s'; a null name is treated as empty.
			string sqlQuery = string.Format(
				@"SELECT COUNT(*) 
				FROM [PageItem] 
				WHERE [PageID]={0}
				AND [Area]='{1}' 
				AND [DontCache]=$(true) {2}",
				page.ID,
				(areaName ?? string.Empty).Replace("'", "''"),
				activeQuery);
			int count =
				Convert.ToInt32(
					WebProject.DataQuerier.ExecuteValue(sqlQuery, new DataCacheInformation(new[]
					                                                                       	{
					                                                                       		"PageItem"	
					                                                                       	})));

			// True as soon as one matching item exists.
			return count > 0;
		}

		#endregion Methods

		#region Private Methods (1) 

		/// <summary>
		/// Counts the descendants that pass the filters with one query per page in the subtree:
		/// direct children are fetched unfiltered and each is tested in memory.
		/// </summary>
		private int doGetPageChildCountDeep(
			IWebPage page,
			PageActiveMode activeMode, PageVisibleMode visibilityMode)
		{
			if (page.IsNullOrEmpty())
			{
				return 0;
			}

			IEnumerable<IWebPage> childPages = GetPageChildPages(page, PageActiveMode.All,
			                                                     PageVisibleMode.All);
			if (childPages == null)
			{
				return 0;
			}

			int childCount = 0;

			foreach (IWebPage childPage in childPages)
			{
				if (activeMode == PageActiveMode.Active)
				{
					if (visibilityMode == PageVisibleMode.Visible)
					{
						if ((WebPageManager.IsPageActive(childPage)) && childPage.IsVisible)
						{
							++childCount;
						}
					}
					else
					{
						if ((WebPageManager.IsPageActive(childPage)))
						{
							++childCount;
						}
					}
				}
				else
				{
					if (visibilityMode == PageVisibleMode.Visible)
					{
						if (childPage.IsVisible)
						{
							++childCount;
						}
					}
					else
					{
						++childCount;
					}
				}

				// The recursion runs for every child, whether or not it passed the filters.
				// Example: A has hidden child B, and B has visible child C; in Visible mode A
				// counts 0 for B plus 1 for C, for a total of 1.
				childCount += doGetPageChildCountDeep(childPage, activeMode, visibilityMode);
			}

			return childCount;
		}

		#endregion Methods
	}
}
