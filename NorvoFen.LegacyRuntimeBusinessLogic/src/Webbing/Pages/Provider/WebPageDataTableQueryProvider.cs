/*
 * Serves page and page-item lookups from two in-memory snapshots, all Page rows and four PageItem
 * columns, which are loaded lazily through the project's data querier. Lookups filter the
 * snapshots with DataTable.Select or use a DataView sorted by ID. The snapshots and the view built
 * over the page snapshot are shared by all queries, and the methods that take _cacheLock read them
 * under it. The constructor subscribes to the cache manager. An invalidation naming Page, PageItem
 * or PrecalculatedValue, or a scavenge at most once per five minutes, clears all three so the next
 * access reloads them. Dispose or the finalizer unsubscribes again.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Data.Common;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

#endregion

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages.Provider
{
	internal class WebPageDataTableQueryProvider 
		: WebPageQueryProviderBase, IDataCacheManagerNotification, IDisposable
	{
		#region Fields (6) 

		/// <summary>
		/// Snapshot of PageItem rows holding only the columns HasPageDontCacheItems filters on;
		/// null means not loaded yet or cleared by Reset.
		/// </summary>
		private volatile DataTable _cacheForAllPageItemsSubsetTable;
		private volatile DataTable _cacheForAllPagesTable;
		private readonly object _cacheLock = new object();
		/// <summary>
		/// View sorted by ID over _cacheForAllPagesTable; it is cleared together with that table so
		/// it never answers from replaced rows.
		/// </summary>
		private volatile DataView _idView;

		/// <summary>
		/// Time of the last refill caused by scavenging; MinValue makes the first scavenge always
		/// refill.
		/// </summary>
		private DateTime _lastScavengeTime = DateTime.MinValue;

		private static readonly TimeSpan ScavengeDelta = new TimeSpan(0, 5, 0);
		#endregion Fields 

		#region Constructors (1) 

		public WebPageDataTableQueryProvider(WebProject webProject) : base(webProject)
		{
			// Registration makes the cache manager call the notification methods below; doDispose
			// undoes it.
			webProject.DataQuerier.CacheManager.RegisterNotification(this);
		}

		#endregion Constructors 

		#region Properties (3) 

		private DataTable allPagesTable
		{
			get
			{
				if (_cacheForAllPagesTable == null)
				{
					// Loads the whole Page table on first use after construction or Reset, with
					// the querier's caching option and Page as the related table name.
					_cacheForAllPagesTable = WebProject.DataQuerier
						.ExecuteTable(@"SELECT *
							FROM [Page]",
						                 AdoNetExecuteOption.WithCache,
						                 new DataCacheInformation(new[] { "Page" }));
				}
				return _cacheForAllPagesTable;
			}
		}

		private DataTable allPageItemsSubsetTable
		{
			get
			{
				if (_cacheForAllPageItemsSubsetTable == null)
				{
					_cacheForAllPageItemsSubsetTable = WebProject.DataQuerier
						.ExecuteTable(@"SELECT [Active], [PageID], [Area], [DontCache]
							FROM [PageItem]",
						                 AdoNetExecuteOption.WithCache,
						                 new DataCacheInformation(new[] { "PageItem" }));
				}

				return _cacheForAllPageItemsSubsetTable;
			}
		}

		private DataView idView
		{
			// Sorting by ID lets Find look rows up by key; the view is built once per page
			// snapshot.
			get { return _idView ?? (_idView = new DataView(allPagesTable) { Sort = "ID" }); }
		}

		#endregion Properties 

		#region `Interface IDataCacheManagerNotification` Implementations (2) 

		void IDataCacheManagerNotification.OnInvalidatedData(object sender, 
		                                                     InvalidatedDataEventArgs args)
		{
			if (args.RelatedObjectNames != null)
			{
				// Only "Page", "PageItem" and "PrecalculatedValue" trigger a reload; other
				// invalidations leave these snapshots untouched.
				if (args.RelatedObjectNames.Contains("Page")
					|| args.RelatedObjectNames.Contains("PageItem")
					|| args.RelatedObjectNames.Contains("PrecalculatedValue"))
				{
					refill();
				}
			}
		}

		void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args)
		{
			// Throttles refills: with the last refill at 10:00, a scavenge at 10:03 is ignored and
			// one at 10:06 clears the snapshots.
			if (_lastScavengeTime + ScavengeDelta < DateTime.Now)
			{
				refill();
				_lastScavengeTime = DateTime.Now;
			}
		}

		#endregion `Interface IDataCacheManagerNotification` Implementations 

		#region `Interface IDisposable` Implementations (2) 

		void IDisposable.Dispose()
		{
			// Suppressing finalization after an explicit Dispose keeps the finalizer from
			// unregistering a second time.
			doDispose();
			GC.SuppressFinalize(this);
		}

		~WebPageDataTableQueryProvider()
		{
			doDispose();
		}

		#endregion `Interface IDisposable` Implementations 

		#region Methods (12) 

		private void doDispose()
		{
			WebProject wp = WebProject;
			// Each link is checked for null, so unregistering is skipped when the project, its
			// querier or the cache manager is not there.
			IAdoNetQuerier querier = wp == null || !wp.HasDataQuerier ? null : wp.DataQuerier;

			DataCacheManager cm = querier == null ? null : querier.CacheManager;
			if (cm != null)
			{
				cm.UnregisterNotification(this);
			}
		}

		public override void Reset()
		{
			lock (_cacheLock)
			{
				_cacheForAllPagesTable = null;
				_cacheForAllPageItemsSubsetTable = null;
				_idView = null;
			}
		}

		internal override WebProjectFolder GetProjectFolderByID(int id)
		{
			lock (_cacheLock)
			{
				// DataView.Find returns the index of the row with this ID, or -1 when there is
				// none.
				int rowIndex = idView.Find(id);
				if (rowIndex < 0)
				{
					return null;
				}

				WebProjectFolder folder = WebProject.PageManager.FactorNewProjectFolder();
				// The row is read through the same view inside the lock, so a Reset, which also
				// takes _cacheLock, cannot replace the view between Find and this index access.
				folder.Load(idView[rowIndex].Row);
				return folder;
			}
		}

		internal override WebPage GetGlobalPageByPosition(WebProjectFolder projectFolder, 
			int position)
		{
			string filter = string.Format(
				@"[Active]=$(true) 
				AND [Visible]=$(true) 
				AND [ParentPageID]={0}",
					projectFolder.ID);

			filter = WebProject.DataQuerier.ReplaceQueryBoolean(filter);

			lock (_cacheLock)
			{
				DataRow[] rows = allPagesTable.Select(filter, "[Position]");

				// Position is a zero-based index into the folder's active, visible children
				// ordered by Position; with three matching rows, positions 0 to 2 return a page
				// and 3 returns null.
				if (rows.Length > position)
				{
					DataRow curRow = rows[position];
					WebPage result
						= WebProject.PageManager.FactorNewPage();

					result.Load(curRow);
					return result;
				}
			}

			return null;
		}

		internal override IEnumerable<IWebPage> GetPageChildPagesDeep(IWebPage page, 
			PageRetrieveActiveMode activeMode, 
			PageRetrieveVisibilityMode visibilityMode)
		{
			if (page == null || page.IsEmpty)
			{
				return new List<IWebPage>();
			}

			string filter = string.Empty;
			if (activeMode == PageRetrieveActiveMode.OnlyActive)
			{
				filter += "[Active]=$(true) AND ";
			}

			if (visibilityMode == PageRetrieveVisibilityMode.OnlyVisible)
			{
				filter += "[Visible]=$(true) AND ";
			}

			// Selects by the ancestor string rather than by walking levels: the ID is matched
			// between dashes, so for ID 7 a value containing -7- matches, while one containing
			// only -17- or -70- does not.
			filter += string.Format("[ParentPageIDs] LIKE '%-{0}-%'", page.ID);

			filter = WebProject.DataQuerier.ReplaceQueryBoolean(filter);

			var tmpResult = new List<IWebPage>();

			lock (_cacheLock)
			{
				DataRow[] rows 
					= allPagesTable.Select(filter, "[Position], [ID]");

				foreach (DataRow row in rows)
				{
					IWebPage curPage 
						= WebProject.PageManager.FactorNewPage();

					curPage.Load(row);
					if (!curPage.IsEmpty)
					{
						tmpResult.Add(curPage);
					}
				}
			}
			return tmpResult;
		}

		internal override IEnumerable<IWebPage> GetPageChildPages(IWebPage page,
		                                                          PageRetrieveActiveMode activeMode,
		                                                          PageRetrieveVisibilityMode
		                                                          	visibilityMode)
		{
			if (page == null || page.IsEmpty)
			{
				return new List<IWebPage>();
			}

			string filter = string.Empty;
			if (activeMode == PageRetrieveActiveMode.OnlyActive)
			{
				filter += "[Active]=$(true) AND ";
			}

			if (visibilityMode == PageRetrieveVisibilityMode.OnlyVisible)
			{
				filter += "[Visible]=$(true) AND ";
			}

			// Direct children only: the single ParentPageID column, not the ancestor string that
			// GetPageChildPagesDeep uses.
			filter += string.Format("[ParentPageID]={0}", page.ID);

			filter = WebProject.DataQuerier.ReplaceQueryBoolean(filter);

			var tmpResult = new List<IWebPage>();

			lock (_cacheLock)
			{
				DataRow[] rows
					= allPagesTable.Select(filter, "[Position], [ID]");

				foreach (DataRow row in rows)
				{
					IWebPage curPage
						= WebProject.PageManager.FactorNewPage();

					curPage.Load(row);
					if (!curPage.IsEmpty)
					{
						tmpResult.Add(curPage);
					}
				}
			}
			return tmpResult;
		}

		internal override int GetPageChildCount(IWebPage page,
		                                        PageRetrieveActiveMode activeMode,
		                                        PageRetrieveVisibilityMode visibilityMode)
		{
			if (page == null || page.IsEmpty)
			{
				return 0;
			}

			WebPage webPage = page as WebPage;
			// A PrecalculatedChildCount of -1 marks "not yet known". The stored count is the
			// unfiltered one and is used only when neither mode filters.
			bool unfiltered = activeMode == PageRetrieveActiveMode.ActiveAndInactive && visibilityMode == PageRetrieveVisibilityMode.VisibleAndInvisible;
			// Example: an unfiltered call on a WebPage whose stored count is -1 selects, stores
			// and returns, say, 4, and the next unfiltered call returns 4 without selecting. A
			// filtered call, or a page that is not a WebPage, always selects and never stores.
			if (webPage == null || !unfiltered || webPage.PrecalculatedChildCount == -1)
			{
				string filter = string.Empty;
				if (activeMode == PageRetrieveActiveMode.OnlyActive)
				{
					filter += "[Active]=$(true) AND ";
				}

				if (visibilityMode == PageRetrieveVisibilityMode.OnlyVisible)
				{
					filter += "[Visible]=$(true) AND ";
				}

				filter += string.Format("[ParentPageID]={0}", page.ID);

				filter = WebProject.DataQuerier.ReplaceQueryBoolean(filter);

				lock (_cacheLock)
				{
					DataRow[] rows = allPagesTable.Select(filter);

					if (webPage != null && unfiltered)
					{
						webPage.PrecalculatedChildCount = System.Convert.ToInt32(rows.Length);
					}

					return rows.Length;
				}
			}

			return webPage.PrecalculatedChildCount;
		}

		internal override int GetPageChildCountDeep(IWebPage page,
		                                            PageRetrieveActiveMode activeMode,
		                                            PageRetrieveVisibilityMode visibilityMode)
		{
			if (page == null || page.IsEmpty)
			{
				return 0;
			}

			return doGetPageChildCountDeep(page, activeMode, visibilityMode);
		}

		internal override WebPage GetPageByID(int id)
		{
			lock (_cacheLock)
			{
				int rowIndex = idView.Find(id);
				if (rowIndex < 0)
				{
					return null;
				}

				WebPage result = WebProject.PageManager.FactorNewPage();
				result.Load(idView[rowIndex].Row);
				return result;
			}
		}

		internal override bool HasPageDontCacheItems(WebPage page, string areaName,
			PageRetrieveActiveMode activeMode)
		{
			string filter;
			if (activeMode == PageRetrieveActiveMode.OnlyActive)
			{
				filter = "[Active]=$(true) AND";
			}
			else
			{
				filter = string.Empty;
			}

			// Quotes in the area name are doubled so it stays one filter literal, e.g. Main's
			// becomes Main''s; a null name formats as an empty string and so matches only an empty
			// Area.
			filter += string.Format("[PageID]={0} AND [Area]='{1}' AND [DontCache]=$(true)",
				page.ID, areaName == null ? null : areaName.Replace("'", "''"));

			filter = WebProject.DataQuerier.ReplaceQueryBoolean(filter);

			// Reads the PageItem snapshot, not the Page one; any match means the area holds at
			// least one item marked DontCache.
			int result = allPageItemsSubsetTable.Select(filter).Length;
			return result > 0;
		}

		private int doGetPageChildCountDeep(IWebPage page, 
			PageRetrieveActiveMode activeMode, 
			PageRetrieveVisibilityMode visibilityMode)
		{
			if (EmptyHelper.IsNullOrEmpty(page))
				return 0;

			// Children are always fetched unfiltered and the modes are applied per child below,
			// while the recursion visits every child whether or not it was counted. So if A has an
			// inactive child B whose child C is active, OnlyActive counts 1 for A.
			IEnumerable<IWebPage> childPages = GetPageChildPages(page,
				PageRetrieveActiveMode.ActiveAndInactive,
				PageRetrieveVisibilityMode.VisibleAndInvisible);

			if (childPages == null) 
				return 0;
			
			int result = 0;
			foreach (IWebPage childPage in childPages)
			{
				if (activeMode == PageRetrieveActiveMode.OnlyActive)
				{
					if (visibilityMode == PageRetrieveVisibilityMode.OnlyVisible)
					{
						if (WebPageManager.IsPageActive(childPage) && childPage.IsVisible)
							result +=1;
					}
					else
					{
						if (WebPageManager.IsPageActive(childPage))
							result +=1;
					}
				}
				else
				{
					if (visibilityMode == PageRetrieveVisibilityMode.OnlyVisible)
					{
						if (childPage.IsVisible)
							result +=1;
					}
					else
						result +=1;
				}
				result += doGetPageChildCountDeep(childPage, activeMode, visibilityMode);
			}
			return result;
		}

		private void refill()
		{
			lock (_cacheLock)
			{
				// Monitor locks are reentrant, so taking _cacheLock here and again inside Reset
				// does not block.
				Reset();
			}
		}

		#endregion Methods 
	}
}
