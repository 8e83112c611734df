/*
 * Answers page and project-folder queries from one in-memory copy of the whole Page table. The
 * copy is loaded lazily on first use, filtered with DataTable.Select, or searched by ID through a
 * DataView sorted on ID. Every read of the cached table happens under _cacheLock, and Reset drops
 * both the table and the view so the next read reloads them. The provider registers with the
 * project's cache manager on construction. It drops its cache when data named Page or
 * PrecalculatedValue is invalidated, or on a scavenge more than five minutes after the last one
 * that refilled. Dispose, or the finalizer, unregisters it.
 */
namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages.Provider {
	#region Using Directives
	using System;
	using System.Collections.Generic;
	using System.Data;
	using Ralvenor.EnterpriseLibrary.Common;
	using Ralvenor.EnterpriseLibrary.Data;
	using Ralvenor.EnterpriseLibrary.Data.Caching;
	using Ralvenor.EnterpriseLibrary.Data.Common;
	using NorvoFen.RuntimeBase.Code.Model;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Conversion;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
	#endregion

	internal class WebPageDataTableQueryProvider : WebPageQueryProviderBase, IDataCacheManagerNotification, IDisposable {
		/// <summary>
		/// Minimum gap between refills caused by scavenge notifications.
		/// </summary>
		private static readonly TimeSpan _scavengeDelta = new TimeSpan(0, 5, 0);

		/// <summary>
		/// Both caches are rebuilt lazily by AllPagesTable and IDView after Reset sets them to
		/// null; _idView wraps the table, so the two must be cleared together.
		/// </summary>
		private volatile DataTable _cacheFor_AllPagesTable;
		private volatile DataView _idView;

		private readonly object _cacheLock = new object();
		private DateTime _lastScavengeTime = DateTime.MinValue;
		private int _scavengeCount;

		public WebPageDataTableQueryProvider(WebProject webProject) : base(webProject) {
			// Registration lets OnInvalidatedData and OnScavenged reach this instance; Dispose or
			// the finalizer undoes it.
			webProject.DataQuerier.CacheManager.RegisterNotification(this);
		}

		~WebPageDataTableQueryProvider() {
			this.DoDispose();
		}

		public void Dispose() {
			this.DoDispose();
			GC.SuppressFinalize(this);
		}

		private void DoDispose() {
			this.WebProject.DataQuerier.CacheManager.UnregisterNotification(this);
		}

		public override void Reset() {
			lock (_cacheLock) {
				_cacheFor_AllPagesTable = null;
				_idView = null;
			}
		}

		internal override WebProjectFolder GetProjectFolderByID(int id) {
			lock (_cacheLock) {
				// first locate the row within the dataview
				int result = this.IDView.Find(id);
				if (result < 0)
					return null;

				// factor the new project folder, load it from the datarow and return it
				WebProjectFolder projectFolder = WebProject.PageManager.FactorNewProjectFolder();
				projectFolder.Load(this.IDView[result].Row);
				return projectFolder;
			}
		}

		internal override WebPage GetGlobalPageByPosition(WebProjectFolder projectFolder, int position) {
			// lock the cache, because we will need it twice
			lock (_cacheLock) {
				// Only active, visible direct children of the folder count, and position is a
				// zero-based index into them ordered by Position. With three matching rows,
				// position 2 gives the third row and position 3 gives null.
				string query =
					String.Format(
						@"[Active]=$(true) 
				AND [Visible]=$(true) 
				AND [ParentPageID]={0}",
				projectFolder.ID);

				query = WebProject.DataQuerier.ReplaceQueryBoolean(query);
				string orderby = "[Position]";

				// now it is time to select the row where the page id matches
				DataRow[] rows = AllPagesTable.Select(query, orderby);
				if (rows.Length <= position)
					return null;

				DataRow row = rows[position];

				// load the project folder from the datarow
				WebPage globalPage = WebProject.PageManager.FactorNewPage();
				globalPage.Load(row);
				return globalPage;
			}
		}

		internal override List<IWebPage> GetPageChildPagesDeep(IWebPage page, PageRetrieveActiveMode activeMode, PageRetrieveVisibilityMode visibilityMode) {
			if (page == null || page.IsEmpty)
				return new List<IWebPage>();

			// The filter string is built outside the lock; only Select on the shared table runs
			// under it.
			string query = string.Empty;
			if (activeMode == PageRetrieveActiveMode.OnlyActive)
				query += "[Active]=$(true) AND ";
			if (visibilityMode == PageRetrieveVisibilityMode.OnlyVisible)
				query += "[Visible]=$(true) AND ";
			// Matches descendants at any depth, not only direct children: a row whose
			// ParentPageIDs is -1-5-12- is found for page 1, 5 or 12, and the framing dashes keep
			// ID 5 from matching 15 or 51.
			query += string.Format("[ParentPageIDs] LIKE '%-{0}-%'", page.ID);
			query = WebProject.DataQuerier.ReplaceQueryBoolean(query);

			string orderBy = "[Position], [ID]";

			List<IWebPage> retVal = new List<IWebPage>();

			// now it is time to select the row where the page id matches
			lock (_cacheLock) {
				DataRow[] rows = this.AllPagesTable.Select(query, orderBy);
				if (rows != null) {
					// load the page from the datarow
					foreach (DataRow row in rows) {
						IWebPage childPage = WebProject.PageManager.FactorNewPage();
						childPage.Load(row);
						// Rows that load as empty pages are skipped, so the result can be shorter
						// than the number of matching rows.
						if (childPage.IsEmpty == false)
							retVal.Add(childPage);
					}
				}
			}

			return retVal;
		}

		internal override List<IWebPage> GetPageChildPages(IWebPage page, PageRetrieveActiveMode activeMode, PageRetrieveVisibilityMode visibilityMode) {
			if (page == null || page.IsEmpty)
				return new List<IWebPage>();

			// build the query.
			string query = string.Empty;
			if (activeMode == PageRetrieveActiveMode.OnlyActive)
				query += "[Active]=$(true) AND ";
			if (visibilityMode == PageRetrieveVisibilityMode.OnlyVisible)
				query += "[Visible]=$(true) AND ";
			query += string.Format("[ParentPageID]={0}", page.ID);
			query = WebProject.DataQuerier.ReplaceQueryBoolean(query);

			// define the ordering
			string orderBy = "[Position], [ID]";

			List<IWebPage> retVal = new List<IWebPage>();

			// now it is time to select the row where the page id matches
			lock (_cacheLock) {
				DataRow[] rows = this.AllPagesTable.Select(query, orderBy);
				if (rows != null) {
					// load the page from the datarow
					foreach (DataRow row in rows) {
						IWebPage childPage = WebProject.PageManager.FactorNewPage();
						childPage.Load(row);
						if (childPage.IsEmpty == false)
							retVal.Add(childPage);
					}
				}
			}

			return retVal;
		}



		internal override int GetPageChildCount(IWebPage page, PageRetrieveActiveMode activeMode, PageRetrieveVisibilityMode visibilityMode) {
			if (page == null || page.IsEmpty)
				return 0;

			WebPage repPage = page as WebPage;
			// -1 marks a count not yet taken. The stored count is the unfiltered one and is used
			// only when neither activeMode nor visibilityMode filters.
			bool unfiltered = activeMode == PageRetrieveActiveMode.ActiveAndInactive && visibilityMode == PageRetrieveVisibilityMode.VisibleAndInvisible;
			// The saved count lives on the WebPage object, not in this provider, so Reset does not
			// clear it. Filtered requests, and pages that are not WebPage instances, always select
			// from the table.
			if (repPage == null || !unfiltered || repPage.precalculatedChildCount == -1) {
				// load from database
				// build the query.
				string query = string.Empty;
				if (activeMode == PageRetrieveActiveMode.OnlyActive)
					query += "[Active]=$(true) AND ";
				if (visibilityMode == PageRetrieveVisibilityMode.OnlyVisible)
					query += "[Visible]=$(true) AND ";
				query += string.Format("[ParentPageID]={0}", page.ID);
				query = WebProject.DataQuerier.ReplaceQueryBoolean(query);

				lock (_cacheLock) {
					DataRow[] rows = this.AllPagesTable.Select(query);
					// Only the unfiltered count is saved, since a filtered count would be wrong
					// for a later unfiltered request.
					if (repPage != null && unfiltered) {
						// update the cache
						repPage.precalculatedChildCount = Convert.ToInt32(rows.Length);
					}

					return rows.Length;
				}
			}
			else {
				// calculated, reuse value.
				return repPage.precalculatedChildCount;
			}
		}

		internal override int GetPageChildCountDeep(IWebPage page, PageRetrieveActiveMode activeMode, PageRetrieveVisibilityMode visibilityMode) {
			if (page == null || page.IsEmpty)
				return 0;

			return DoGetPageChildCountDeep(page, activeMode, visibilityMode);
		}

		internal override WebPage GetPageByID(int id) {
			lock (_cacheLock) {
				// first locate the row within the dataview
				int result = this.IDView.Find(id);
				if (result < 0)
					return null;

				// factor the new project folder, load it from the datarow and return it
				WebPage page = WebProject.PageManager.FactorNewPage();
				page.Load(this.IDView[result].Row);
				return page;
			}
		}

		/// <summary>
		/// Fetches each level's children unfiltered, counts those that pass activeMode and
		/// visibilityMode, and recurses into every child whether it passed or not. Example with
		/// OnlyActive: an inactive child A holding one active child B adds 0 for A and 1 for B,
		/// giving 1. Each level runs its own Select, taking and releasing the lock per call.
		/// </summary>
		private int DoGetPageChildCountDeep(IWebPage page, PageRetrieveActiveMode activeMode, PageRetrieveVisibilityMode visibilityMode) {
			if (DBObjectBase.IsNullOrEmpty(page))
				return 0;

			List<IWebPage> childPage = GetPageChildPages(page, PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveVisibilityMode.VisibleAndInvisible);
			if (childPage == null)
				return 0;

			int returnValue = 0;
			foreach (IWebPage childRep in childPage) {
				if (activeMode == PageRetrieveActiveMode.OnlyActive) {
					if (visibilityMode == PageRetrieveVisibilityMode.OnlyVisible) {
						if (childRep.IsActive && childRep.IsVisible)
							returnValue++;
					}
					else {
						if (childRep.IsActive)
							returnValue++;
					}
				}
				else {
					if (visibilityMode == PageRetrieveVisibilityMode.OnlyVisible) {
						if (childRep.IsVisible)
							returnValue++;
					}
					else {
						returnValue++;
					}
				}

				returnValue += DoGetPageChildCountDeep(childRep, activeMode, visibilityMode);

			}

			return returnValue;

		}

		/// <summary>
		/// Only clears the caches; the reload happens on the next read. Monitor locks are
		/// re-entrant, so taking _cacheLock here and again inside Reset does not block.
		/// </summary>
		private void Refill() {
			// do the refill of all caches 
			lock (_cacheLock) {
				Reset();
			}
		}

		#region properties

		/// <summary>
		/// Loads every column of every Page row once; each call site in this class holds
		/// _cacheLock, so two threads do not load it at the same time.
		/// </summary>
		private DataTable AllPagesTable {
			get {
				if (_cacheFor_AllPagesTable == null) {
					_cacheFor_AllPagesTable = WebProject.DataQuerier.ExecuteTable(
						@"SELECT *
							FROM [Page]",
						AdoNetExecuteOption.EnforceQueryCheck,
						new DataCacheInformation("Page"));
				}

				return _cacheFor_AllPagesTable;
			}
		}

		private DataView IDView {
			get {
				if (this._idView == null) {
					if (_idView == null) {
						_idView = new DataView(this.AllPagesTable);
						// Sorting on ID is what lets Find work in GetPageByID and
						// GetProjectFolderByID.
						_idView.Sort = "ID";
					}
				}

				return this._idView;
			}
		}

		#endregion

		#region IDataCacheManagerNotification Members

		void IDataCacheManagerNotification.OnInvalidatedData(object sender, InvalidatedDataEventArgs args) {
			if (args.RelatedObjectNames != null) {
				// Other invalidated object names leave the cache in place; a null name list is
				// ignored.
				if (args.RelatedObjectNames.Contains("Page") ||
					args.RelatedObjectNames.Contains("PrecalculatedValue")) {
					Refill();
				}
			}
		}

		void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args) {
			// reload once in a while
			if (this._lastScavengeTime + _scavengeDelta < DateTime.Now) {
				this.Refill();

				this._lastScavengeTime = DateTime.Now;
				this._scavengeCount++;
			}
		}
		#endregion
	}
}
