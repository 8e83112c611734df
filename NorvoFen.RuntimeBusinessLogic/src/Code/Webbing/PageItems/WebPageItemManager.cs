/*
 * Loads page items (articles and databases) for one web project through the project's DataQuerier
 * and turns each returned row into a WebArticle or WebDatabase. It also answers count, position,
 * object ID and active-state questions about these items. Most queries get their table name from
 * WebPageItem.GetTableNameFromVersioningVersion, so the same method can read the current or a
 * versioned table. Each query passes a DataCacheInformation naming the tables its result depends
 * on. The manager registers itself with the host's application cache manager when it is built and
 * unregisters on Dispose or finalization. Its own cache object is guarded by _cacheLock, and
 * scavenge notifications clear it at most once per five minutes.
 */
using System;
using System.Data;
using System.Data.Common;

using Zeta.EnterpriseLibrary.Common;
using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Data.Base;
using Zeta.EnterpriseLibrary.Data.Caching;

using NorvoFen.Licensing;
using NorvoFen.RuntimeBase.Code.AppHost;
using NorvoFen.RuntimeBase.Code.Caching;
using NorvoFen.RuntimeBase.Code.Collections;
using NorvoFen.RuntimeBase.Code.IoC;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBase.Code.Sys;
using NorvoFen.RuntimeBase.Code.Universe.Archiving;

using NorvoFen.RuntimeBusinessLogic.Code;
using NorvoFen.RuntimeBusinessLogic.Code.Security.Collaboration;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Managers;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Deploying;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.PublishingAndArchiving;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Workflow;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Container;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Entities;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems
{
	/// <summary> 
	/// WebPageItemManager
	/// </summary>
	public class WebPageItemManager : WebManagerBase
		, IActivatableCache
		, IDataCacheManagerNotification
		, IDisposable
	{
		#region Declarations

		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Cache. Can be cleared completely.
		/// </summary>
		private class WebPageItemManagerCache
		{
			//--------------------------------------------------------------------------------------------
			/// <summary>
			/// Clears this instance.
			/// </summary>
			//--------------------------------------------------------------------------------------------
			public void Clear()
			{

			}
		}
		//--------------------------------------------------------------------------------------------

		private readonly object _cacheLock = new object();
		/// <summary>
		/// Holds the cache object while caching is active. The IsCacheActive setter sets it to null
		/// when caching is switched off, so any code that uses it must first check the activity
		/// flag under _cacheLock, as ClearCache does.
		/// </summary>
		private WebPageItemManagerCache _cacheFor_PageItems = null;
		/// <summary>
		/// Activity flag that IsCacheActive returns and ClearCache checks before touching the cache
		/// object. The constructor sets it to true.
		/// </summary>
		private bool _isCacheActive;

		/// <summary>
		/// Incremented by OnScavenged each time the five-minute throttle lets a cache clear
		/// through.
		/// </summary>
		private int _scavengeCount;
		/// <summary>
		/// Time of the last clear triggered by a scavenge notification. Starting at
		/// DateTime.MinValue means MinValue plus five minutes is already in the past, so the first
		/// notification always clears.
		/// </summary>
		private System.DateTime _lastScavengeTime = DateTime.MinValue;
		/// <summary>
		/// Minimum gap between two clears triggered by scavenge notifications. It is static, so
		/// every manager instance uses the same five-minute window.
		/// </summary>
		private static readonly TimeSpan _scavengeDelta = new TimeSpan(0, 5, 0);

		#endregion

		#region Constructor

		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Initializes a new instance of the <see cref="WebPageItemManager"/> class.
		/// </summary>
		/// <param name="webProject">The web project.</param>
		//--------------------------------------------------------------------------------------------
		public WebPageItemManager(WebProject webProject)
			: base(webProject)
		{
			// Starts with an empty, active cache, the same state the IsCacheActive setter produces
			// when it is switched to true.
			this._cacheFor_PageItems = new WebPageItemManagerCache();
			this._isCacheActive = true;

			// Registers this instance with the host's cache manager. doDispose undoes this through
			// the RuntimeBase host's SafeUnregisterCache, so each constructed manager should be
			// disposed to end the registration.
			NorvoFen.RuntimeBusinessLogic.Code.AppHost.Host.Current.ApplicationCacheManager.RegisterCache(this);
		}
		//--------------------------------------------------------------------------------------------
		#endregion

		#region Destructor

		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Finalizes an instance of the <see cref="WebPageItemManager"/> class.
		/// </summary>
		//--------------------------------------------------------------------------------------------
		~WebPageItemManager()
		{
			// Runs only when Dispose was not called, because Dispose suppresses finalization. The
			// cache registration is still removed in that case.
			this.doDispose();
		}
		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Releases unmanaged resources and performs other cleanup operations before the
		/// <see cref="WebPageItemManager"/> is reclaimed by garbage collection.
		/// </summary>
		//--------------------------------------------------------------------------------------------
		public void Dispose()
		{
			// Unregisters first, then suppresses finalization so the finalizer does not run
			// doDispose a second time.
			this.doDispose();
			GC.SuppressFinalize(this);
		}
		//--------------------------------------------------------------------------------------------
		private void doDispose()
		{
			// Shared by Dispose and the finalizer. Only the cache registration is released here.
			NorvoFen.RuntimeBase.Code.AppHost.Host.SafeUnregisterCache(this);
		}
		//--------------------------------------------------------------------------------------------
		#endregion

		#region Public methods

		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the total number of used active objects.
		/// </summary>
		/// <returns></returns>
		//--------------------------------------------------------------------------------------------
		public int GetTotalNumberOfUsedActiveObjects(VersioningVersion versioningVersion)
		{
			// Counts rows in the version's table whose Style is one of the smart object article
			// style names known to the style manager.
			string[] styleNames = this.WebProject.StyleManager.GetAllSmartObjectArticleStyleNames();

			// A null or empty name list would leave the IN clause empty, so zero is returned
			// without running a query.
			if ((styleNames == null) || (styleNames.Length <= 0))
			{
				return (0);
			}

			// Each style name is passed through DBHelper.EscapeSql and wrapped in single quotes.
			// For names A and B the text becomes 'A','B' and is placed inside IN (...).
			string smartObjectStyleNamesSql = string.Format("'{0}'", string.Join("','", Array.ConvertAll(styleNames, DBHelper.EscapeSql)));

			string sql = string.Format(@"SELECT COUNT(*)
						FROM [{0}] 
						WHERE [Style] IN ({1})", WebPageItem.GetTableNameFromVersioningVersion(versioningVersion), smartObjectStyleNamesSql);

			// COUNT(*) yields one scalar, which is converted to int. The DataCacheInformation ties
			// the result to the PageItem and PageItemVersion tables.
			int result = Convert.ToInt32(this.WebProject.DataQuerier.ExecuteValue(sql, new DataCacheInformation(cacheDependencyTableNames: new string[] { "PageItem", "PageItemVersion" })));
			return (result);
		}

		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Determines whether [is item active] [the specified page item].
		/// </summary>
		/// <param name="pageItem">The page item.</param>
		/// <param name="releasedKind">Kind of the released.</param>
		/// <returns>
		/// 	<c>true</c> if [is item active] [the specified page item]; otherwise, <c>false</c>.
		/// </returns>
		//--------------------------------------------------------------------------------------------
		public bool IsItemActive(WebPageItem pageItem, PageItemRetrieveReleaseMode releasedKind)
		{
			// Workflow gate: a workflow-enabled item is rejected only if all of these hold: the
			// caller did not ask for ReleasedAndUnreleased, its state is not Released, and its
			// current version's ReleasedDate is not after DateTime.MinValue. For example, a draft
			// with a MinValue release date in a released-only request gives false, while the same
			// draft with a real release date passes on to the active check.
			if( (pageItem.IsWorkflowEnabled == true) &&
				(releasedKind != PageItemRetrieveReleaseMode.ReleasedAndUnreleased) &&
				(pageItem.WorkflowState != WorkflowState.Released) &&
				(pageItem.VersionInfoCurrent.ReleasedDate <= DateTime.MinValue))
			{
				return (false);
			}

			// Past the workflow gate, the item's own IsActive flag must be set. WebHelper.IsActive
			// then also weighs ActiveBegin and ActiveEnd, so the final answer depends on that time
			// window.
			if (pageItem.IsActive == true)
			{
				bool isActive = WebHelper.IsActive(pageItem.IsActive, pageItem.ActiveBegin, pageItem.ActiveEnd);
				return (isActive);
			}
			// Items whose IsActive flag is off return false without checking the time window.
			return (false);
		}

		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the items by I ds.
		/// </summary>
		/// <param name="ids">The ids.</param>
		/// <returns></returns>
		//--------------------------------------------------------------------------------------------
		public WebPageItemCollection GetItemsByIDs(int[] ids, VersioningVersion versioningVersion)
		{
			// The result is always a collection, never null. It is empty for null or empty ids, or
			// when the query returns no table.
			WebPageItemCollection result = new WebPageItemCollection();

			if ((ids != null) &&
				(ids.Length > 0))
			{
				// Builds a comma-separated list. For {3, 7, 9} the loop gives "3,7,9": the
				// emptiness check adds a comma before every ID except the first.
				string strids = string.Empty;
				for (int i = 0; i < ids.Length; i++)
				{
					if (!String.IsNullOrEmpty(strids))
					{
						strids += ",";
					}
					strids += ids[i];
				}

				// Rows come back sorted by ID, not in the order given in ids. An ID listed twice
				// still matches its row only once, and IDs with no row are silently absent from
				// the result.
				var sql = string.Format(@"SELECT *
						FROM [{0}] 
						WHERE [ID] IN ({1})
						ORDER BY [ID]", WebPageItem.GetTableNameFromVersioningVersion(versioningVersion), strids);

				// Cached against both PageItem and PageItemVersion, because the table read depends
				// on versioningVersion.
				var docs = this.WebProject.DataQuerier.ExecuteTable(sql, new DataCacheInformation(cacheDependencyTableNames: new string[] { "PageItem", "PageItemVersion" }));

				if (docs != null)
				{
					foreach (DataRow doc in docs.Rows)
					{
						// CreateAndLoad picks WebArticle or WebDatabase from the row's Type column
						// and throws ApplicationException for any other type, which aborts the
						// whole call.
						WebPageItem wpi = this.CreateAndLoad(doc);
						result.Add(wpi);
					}
				}
			}

			return (result);
		}
		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the page item by SQL.
		/// </summary>
		/// <param name="sql">The SQL.</param>
		/// <returns>The page items</returns>
		//--------------------------------------------------------------------------------------------
		public WebPageItemCollection GetItemsBySql(string sql, PageRetrieveActiveMode activeMode, PageItemRetrieveReleaseMode releasedKind)
		{
			// Runs the caller's SQL exactly as given. The rows must carry at least the Type and
			// Style columns that CreateAndLoad reads, and whatever the query touches is still
			// cached only against PageItem and PageItemVersion.
			var items = this.WebProject.DataQuerier.ExecuteTable(sql, new DataCacheInformation(cacheDependencyTableNames: new string[] { "PageItem", "PageItemVersion" }));

			if (items == null)
			{
				// A missing table gives an empty collection rather than null.
				return (new WebPageItemCollection());
			}

			WebPageItemCollection result = new WebPageItemCollection();
			WebPageItem wpi;
			foreach (DataRow item in items.Rows)
			{
				wpi = this.CreateAndLoad(item);
				// PageRetrieveActiveMode.All keeps every row. Any other mode keeps only the items
				// IsItemActive accepts for the given releasedKind, so workflow state and the
				// active time window both filter the result.
				if ((activeMode == PageRetrieveActiveMode.All) ||
					(this.IsItemActive(wpi, releasedKind) == true))
				{
					result.Add(wpi);
				}
			}
			
			return (result);
		}

		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the highest page item position for a specific area.
		/// </summary>
		/// <param name="page">The page.</param>
		/// <param name="areaName">The name of the area.</param>
		/// <returns>The highest position</returns>
		//--------------------------------------------------------------------------------------------
		public int GetHighestPageItemPosition(WebPage page, string areaName)
		{
			// A null or empty area name stands for the default area, which matches rows whose Area
			// is NULL or an empty string.
			if (String.IsNullOrEmpty(areaName) == true)
			{
				// Reads the PageItem table directly, not through
				// GetTableNameFromVersioningVersion. With no items in the area, MAX yields NULL.
				// Convert.ToInt32 turns a null reference into 0 but throws on DBNull.Value, so the
				// outcome depends on what ExecuteValue returns for NULL.
				var res = Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(@"SELECT MAX([Position]) 
						FROM [PageItem] 
						WHERE [PageID]=@ID AND ([Area] IS NULL OR [Area]='')", WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", page.ID)), new DataCacheInformation(cacheDependencyTableNames: new string[] { "PageItem" })));
				return (res);
			}
			else
			{
				// Named areas are matched exactly through the @Area parameter, with page and area
				// both passed as parameters.
				var res = Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(@"SELECT MAX([Position]) 
						FROM [PageItem] 
						WHERE [PageID]=@ID AND ([Area]=@Area)", WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", page.ID), WebProject.DataQuerier.CreateParameter("@Area", areaName)), new DataCacheInformation(cacheDependencyTableNames: new string[] { "PageItem" })));
				return (res);
			}
		}
		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the lowest page item position.
		/// </summary>
		/// <param name="page">The page.</param>
		/// <param name="areaName">The name of the area.</param>
		/// <returns></returns>
		//--------------------------------------------------------------------------------------------
		public int GetLowestPageItemPosition(WebPage page, string areaName)
		{
			// Same split as GetHighestPageItemPosition: null or empty means rows with a NULL or
			// empty Area.
			if (String.IsNullOrEmpty(areaName) == true)
			{
				// MIN over the default-area rows of the page. The same NULL-to-int concern applies
				// when the area has no items.
				var res = Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(@"SELECT MIN([Position]) 
						FROM [PageItem] 
						WHERE [PageID]=@ID AND ([Area] IS NULL OR [Area]='')", WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", page.ID)), new DataCacheInformation(cacheDependencyTableNames: new string[] { "PageItem" })));
				return (res);
			}
			else
			{
				// Named-area counterpart using MIN. It also reads PageItem directly.
				var res = Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(@"SELECT MIN([Position]) 
						FROM [PageItem] 
						WHERE [PageID]=@ID AND ([Area]=@Area)", WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", page.ID), WebProject.DataQuerier.CreateParameter("@Area", areaName)), new DataCacheInformation(cacheDependencyTableNames: new string[] { "PageItem" })));
				return (res);
			}
		}
		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Generates the page item object ID.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns>The object ID</returns>
		//--------------------------------------------------------------------------------------------
		public string GeneratePageItemObjectID(string name)
		{
			// Uses -1 as the ignore ID. Every existing row with a clashing object ID then counts,
			// unless a row actually has ID -1.
			return (GeneratePageItemObjectID(name, -1));
		}
		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Generates the page item object ID.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="ignoreID">The ignore ID.</param>
		/// <returns></returns>
		//--------------------------------------------------------------------------------------------
		public string GeneratePageItemObjectID(string name, int ignoreID)
		{
			// Normalizes the name into a valid object ID base through
			// ProducerStringHelper.MakeValidObjectID. The suffix loop below builds on this base.
			string baseOID = ProducerStringHelper.MakeValidObjectID(name);
			int lfdIdx = 1;
			string result;
			int exists;
			do
			{
				// At most ten suffixes are tried. On the eleventh pass a new GUID string is
				// returned instead, and it is not checked against the table.
				if (lfdIdx > 10)
				{
					Guid g = Guid.NewGuid();
					return (g.ToString());
				}

				// The suffix has at least two digits: base "news" gives news_01, news_02 and so on
				// up to news_10. lfdIdx is incremented after formatting, so the next pass uses the
				// next number. The bare base without a suffix is never tried.
				result = string.Format("{0}_{1:00}", baseOID, lfdIdx++);
				// Counts rows in PageItem with this object ID, skipping the row whose ID equals
				// ignoreID. An item being renamed therefore does not clash with itself.
				exists = Convert.ToInt32(this.WebProject.DataQuerier.ExecuteValue(@"SELECT COUNT(*)
							FROM [PageItem] 
							WHERE [ObjectID]=@Oid AND [ID]<>@ID", 
					this.WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@Oid", result), WebProject.DataQuerier.CreateParameter("@ID", ignoreID)), 
						new DataCacheInformation(cacheDependencyTableNames: new string[] { "PageItem" })));
			} while (exists > 0);

			// Returns the first suffixed ID whose count was zero.
			return (result);
		}

		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the page item by ID
		/// </summary>
		/// <param name="id">The ID.</param>
		/// <returns>The page item or null</returns>
		//--------------------------------------------------------------------------------------------
		public WebPageItem GetPageItemByID(int id, VersioningVersion versioningVersion)
		{
			// Looks up the item by numeric ID in the table for the given version, passing the ID
			// as a parameter.
			var query = this.WebProject.DataQuerier.ExecuteRow(string.Format(@"SELECT *
					FROM [{0}] 
					WHERE [ID]=@ID", WebPageItem.GetTableNameFromVersioningVersion(versioningVersion)), 
				this.WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", id)), 
					new DataCacheInformation(cacheDependencyTableNames: new string[] { "PageItem", "PageItemVersion" }));

			// No row gives null; otherwise CreateAndLoad picks the concrete type from the row.
			if (query == null)
			{
				return (null);
			}
			return (this.CreateAndLoad(query));
		}
		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Gets all article items where the use a specific style.
		/// </summary>
		/// <param name="styleName">The name of the style.</param>
		/// <returns>All items found</returns>
		//--------------------------------------------------------------------------------------------
		public WebArticleCollection GetPageItemsByArticleStyleName(string styleName, VersioningVersion versioningVersion)
		{
			// Selects every row whose Style equals styleName, without a Type condition.
			string sql = string.Format(@"SELECT *
                    FROM [{0}]
                    WHERE [Style] =@StyleName", WebPageItem.GetTableNameFromVersioningVersion(versioningVersion));

            var items = this.WebProject.DataQuerier.ExecuteTable(sql, this.WebProject.DataQuerier.CreateParameterCollection(this.WebProject.DataQuerier.CreateParameter("@StyleName", styleName)), 
				new DataCacheInformation(cacheDependencyTableNames: new string[] { "PageItem", "PageItemVersion" }));

            if (items == null)
            {
                return (new WebArticleCollection());
            }

            WebArticleCollection result = new WebArticleCollection();
			WebArticle wa;
            foreach (DataRow item in items.Rows)
            {
				// Each row is loaded as a WebArticle. Unlike CreateAndLoad, the row's Type column
				// is not checked here.
				wa = new WebArticle(this.WebProject);
                wa.Load(item);
                result.Add(wa);
            }
			return (result);
		}
		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the page item by object ID
		/// </summary>
		/// <param name="oid">The object ID.</param>
		/// <returns>The page item or null</returns>
		//--------------------------------------------------------------------------------------------
		public WebPageItem GetPageItemByObjectID(string oid, VersioningVersion versioningVersion)
		{
			// Looks up by object ID in the version's table, passing the ID as a parameter, and
			// returns null when no row matches.
			var row = this.WebProject.DataQuerier.ExecuteRow(string.Format(@"SELECT *
					FROM [{0}] 
					WHERE [ObjectID]=@Oid", WebPageItem.GetTableNameFromVersioningVersion(versioningVersion)), 
				this.WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@Oid", oid)), 
					new DataCacheInformation(cacheDependencyTableNames: new string[] { "PageItem", "PageItemVersion" }));

			if (row == null)
			{
				return (null);
			}
			return (this.CreateAndLoad(row));
		}

		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Gets a backpack-enabled article by its backpack key.
		/// </summary>
		/// <param name="backPackInfoKey">The back pack info description.</param>
		/// <returns>The article</returns>
		//--------------------------------------------------------------------------------------------
		public WebArticleCollection GetArticlesWithBackpackInfoKey(string backPackInfoKey, VersioningVersion versioningVersion)
		{
			// Returns items whose ID appears as RefID in BackpackInfo rows with the page item
			// reference type and the given Name. The key is escaped with DBHelper.EscapeSql and
			// quoted into the text. BackpackInfo is added to the cache dependencies because the
			// subquery reads it.
			var res = WebProject.DataQuerier.ExecuteTable(string.Format(@"SELECT * 
					FROM [{0}] 
					WHERE [ID] IN 
					(
						SELECT [RefID] 
						FROM [BackpackInfo] 
						WHERE [RefType]={1} AND [Name]='{2}'
					)", WebPageItem.GetTableNameFromVersioningVersion(versioningVersion), (int)BackpackInfoType.PageItem, DBHelper.EscapeSql(backPackInfoKey)), new DataCacheInformation(cacheDependencyTableNames: new string[] { "PageItem", "PageItemVersion", "BackpackInfo" }));
			if (res == null)
			{
				return (new WebArticleCollection());
			}

			WebArticleCollection result = new WebArticleCollection();
			WebArticle item;
			foreach (DataRow row in res.Rows)
			{
				// Every matching row is loaded as a WebArticle, without checking its Type column.
				item = new WebArticle(this.WebProject);
				item.Load(row);
				result.Add(item);
			}

			return (result);
		}
		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the databases with backpack info key.
		/// </summary>
		/// <param name="backPackInfoKey">The back pack info key.</param>
		/// <param name="versioningVersion">The versioning version.</param>
		/// <returns></returns>
		//--------------------------------------------------------------------------------------------
		public WebDatabaseCollection GetDatabasesWithBackpackInfoKey(string backPackInfoKey, VersioningVersion versioningVersion)
		{
			// Same query as GetArticlesWithBackpackInfoKey, including the page item reference
			// type, but each row below is loaded as a WebDatabase.
			var res = WebProject.DataQuerier.ExecuteTable(string.Format(@"SELECT * 
					FROM [{0}] 
					WHERE [ID] IN 
					(
						SELECT [RefID] 
						FROM [BackpackInfo] 
						WHERE [RefType]={1} AND [Name]='{2}'
					)", WebPageItem.GetTableNameFromVersioningVersion(versioningVersion), (int)BackpackInfoType.PageItem, DBHelper.EscapeSql(backPackInfoKey)), new DataCacheInformation(cacheDependencyTableNames: new string[] { "PageItem", "PageItemVersion", "BackpackInfo" }));
			if (res == null)
			{
				return (new WebDatabaseCollection());
			}

			WebDatabaseCollection result = new WebDatabaseCollection();
			WebDatabase item;
			foreach (DataRow row in res.Rows)
			{
				item = new WebDatabase(this.WebProject);
				item.Load(row);
				result.Add(item);
			}

			return (result);
		}

		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Gets a backpack-enabled article by its backpack key and value.
		/// </summary>
		/// <param name="backPackInfoKey">The back pack info description.</param>
		/// <param name="backPackInfoValue">The back pack info value.</param>
		/// <returns>The article</returns>
		//--------------------------------------------------------------------------------------------
		public WebArticle GetArticleByBackpackInfoKeyValue(string backPackInfoKey, string backPackInfoValue, VersioningVersion versioningVersion)
		{
			// TOP 1 makes the subquery yield a single RefID even when several BackpackInfo rows
			// share the key and value, so the = comparison stays valid. With no match the subquery
			// is NULL, no row matches, and null is returned.
			var res = this.WebProject.DataQuerier.ExecuteRow(string.Format(@"SELECT * 
					FROM [{0}]
					WHERE [ID]=
					(
						SELECT TOP 1 [RefID] 
						FROM [BackpackInfo] 
						WHERE [RefType]={1} AND [Name]='{2}' AND [Value]='{3}'
					)", WebPageItem.GetTableNameFromVersioningVersion(versioningVersion), (int)BackpackInfoType.PageItem, DBHelper.EscapeSql(backPackInfoKey), DBHelper.EscapeSql(backPackInfoValue)), new DataCacheInformation(cacheDependencyTableNames: new string[] { "PageItem", "PageItemVersion", "BackpackInfo" }));

			// A missing row gives null rather than an empty article.
			if (res == null)
			{
				return (null);
			}
			else
			{
				var result = new WebArticle(this.WebProject);
				result.Load(res);
				return (result);
			}
		}

		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Gets a backpack-enabled article by its backpack key and value.
		/// </summary>
		/// <param name="backPackInfoKey">The back pack info description.</param>
		/// <param name="backPackInfoValue">The back pack info value.</param>
		/// <param name="versioningVersion">The versioning version.</param>
		/// <returns></returns>
		//--------------------------------------------------------------------------------------------
		public WebDatabase GetDatabaseByBackpackInfoKeyValue(string backPackInfoKey, string backPackInfoValue, VersioningVersion versioningVersion)
		{
			// Database counterpart of GetArticleByBackpackInfoKeyValue: same lookup with key and
			// value escaped into the SQL, but the row is loaded as a WebDatabase.
			var res = this.WebProject.DataQuerier.ExecuteRow(string.Format(@"SELECT * 
					FROM [{0}] 
					WHERE [ID]=
					(
						SELECT TOP 1 [RefID] 
						FROM [BackpackInfo] 
						WHERE [RefType]={1} AND [Name]='{2}' AND [Value]='{3}'
					)", WebPageItem.GetTableNameFromVersioningVersion(versioningVersion), (int)BackpackInfoType.PageItem, DBHelper.EscapeSql(backPackInfoKey), DBHelper.EscapeSql(backPackInfoValue)), new DataCacheInformation(cacheDependencyTableNames: new string[] { "PageItem", "PageItemVersion", "BackpackInfo" }));
			if (res == null)
			{
				return (null);
			}
			else
			{
				var result = new WebDatabase(this.WebProject);
				result.Load(res);
				return (result);
			}
		}

		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the page items by ids.
		/// </summary>
		/// <param name="ids">The ids.</param>
		/// <returns>The page items</returns>
		//--------------------------------------------------------------------------------------------
		public WebPageItemCollection GetPageItemsByIDs(IntCollection ids, VersioningVersion versioningVersion)
		{
			// Builds an OR chain from the collection. For {4, 8} the clause is "ID=4 OR ID=8". ids
			// must not be null, since foreach would throw.
			string sqlWhere = string.Empty;
			string temp;
			foreach (int id in ids)
			{
				if (String.IsNullOrEmpty(sqlWhere))
				{
					temp = string.Format("ID={0} ", id);
				}
				else
				{
					temp = string.Format("OR ID={0} ", id);
				}

				sqlWhere += temp;
			}

			// An empty collection leaves the clause empty, which would leave WHERE with nothing
			// after it, so an empty result is returned before querying.
			if (String.IsNullOrEmpty(sqlWhere))
			{
				return (new WebPageItemCollection());
			}

			// Sorted by Position, then ID, unlike GetItemsByIDs, which sorts by ID only.
			string sql = string.Format(@"SELECT * 
				FROM [{0}] 
				WHERE {1}
				ORDER BY [Position], [ID]", WebPageItem.GetTableNameFromVersioningVersion(versioningVersion), sqlWhere);

			// Rows of any type are loaded through CreateAndLoad below, so an unknown Type throws.
			var query = this.WebProject.DataQuerier.ExecuteTable(sql, new DataCacheInformation(cacheDependencyTableNames: new string[] { "PageItem", "PageItemVersion" }));

			if (query == null)
			{
				return (new WebPageItemCollection());
			}

			WebPageItemCollection result = new WebPageItemCollection();
			foreach (DataRow row in query.Rows)
			{
				result.Add(this.CreateAndLoad(row));
			}

			return (result);
		}

		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Determines whether the PageItem object ID is in use.
		/// </summary>
		/// <param name="objectID">The object ID.</param>
		/// <returns>
		/// 	<c>true</c> if the object ID is in use; otherwise, <c>false</c>.
		/// </returns>
		//--------------------------------------------------------------------------------------------
		public bool IsPageItemObjectIDInUse(string objectID)
		{
			// Passes 0 as the ignore ID, so every row with this object ID counts unless a row has
			// ID 0. GeneratePageItemObjectID's single-argument form uses -1 instead.
			return (IsPageItemObjectIDInUse(objectID, 0));
		}
		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Determines whether [is page item object ID in use] [the specified object ID].
		/// </summary>
		/// <param name="objectID">The object ID.</param>
		/// <param name="ignoreID">The ignore ID.</param>
		/// <returns>
		/// 	<c>true</c> if [is page item object ID in use] [the specified object ID]; otherwise, <c>false</c>.
		/// </returns>
		//--------------------------------------------------------------------------------------------
		public bool IsPageItemObjectIDInUse(string objectID, int ignoreID)
		{
			// Counts matches in the PageItem table only, whatever version table other lookups use.
			// Any count above zero means the object ID is taken.
			var count = Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(@"SELECT COUNT(*)
					FROM [PageItem]
					WHERE [ObjectID]=@Oid AND [ID]<>@ID", WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@Oid", objectID), WebProject.DataQuerier.CreateParameter("@ID", ignoreID)), new DataCacheInformation(cacheDependencyTableNames: new string[] { "PageItem" })));
			return (count > 0);
		}

		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the page item IDs.
		/// </summary>
		/// <param name="page">The page.</param>
		//--------------------------------------------------------------------------------------------
		public IntCollection GetPageItemIDs(WebPage page)
		{
			// Always reads the table for VersioningVersion.CurrentVersion. IDs come back ordered
			// by Position, then ID.
			var query = this.WebProject.DataQuerier.ExecuteTable(string.Format(@"SELECT [ID] 
							FROM [{0}] 
							WHERE [PageID]=@ID
							ORDER BY [Position], [ID]", WebPageItem.GetTableNameFromVersioningVersion(VersioningVersion.CurrentVersion)), 
					this.WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", page.ID)), 
						new DataCacheInformation(cacheDependencyTableNames: new string[] { "PageItem", "PageItemVersion" }));

			// The single ID column is converted by DBObjectBase.LoadSimpleArrayFromTable<int> and
			// wrapped in a new IntCollection.
			return (new IntCollection(DBObjectBase.LoadSimpleArrayFromTable<int>(query)));
		}

		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the page articles.
		/// </summary>
		/// <param name="page">The page whose items are to be retrieved.</param>
		/// <param name="versioningVersion"></param>
		/// <returns>The page items.</returns>
		//--------------------------------------------------------------------------------------------
		public WebArticleCollection GetPageArticles(WebPage page, VersioningVersion versioningVersion)
		{
			// Filters by page and the Article type, both passed as parameters, ordered by
			// Position, then ID.
			var items = this.WebProject.DataQuerier.ExecuteTable(string.Format(@"SELECT * 
					FROM [{0}] 
					WHERE [PageID]=@ID AND [Type]=@Type
					ORDER BY [Position], [ID]", WebPageItem.GetTableNameFromVersioningVersion(versioningVersion)), WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", page.ID), WebProject.DataQuerier.CreateParameter("@Type", (int)PageItemType.Article)), new DataCacheInformation(cacheDependencyTableNames: new string[] { "PageItem", "PageItemVersion" }));

			if (items == null)
			{
				// A missing table gives an empty collection.
				return (new WebArticleCollection());
			}

			WebArticleCollection result = new WebArticleCollection();
			WebArticle wa;
			foreach (DataRow item in items.Rows)
			{
				wa = new WebArticle(this.WebProject);
				wa.Load(item);
				result.Add(wa);
			}

			return (result);
		}
		/// <summary>
		/// Gets the page databases.
		/// </summary>
		/// <param name="page">The page.</param>
		/// <param name="versioningVersion"></param>
		/// <returns></returns>
		public WebDatabaseCollection GetPageDatabases(WebPage page, VersioningVersion versioningVersion)
		{
			// Same as GetPageArticles but filtered to the Database type, with each row loaded as a
			// WebDatabase.
			var items = this.WebProject.DataQuerier.ExecuteTable(string.Format(@"SELECT * 
				FROM [{0}] 
				WHERE [PageID]=@ID AND [Type]=@Type
				ORDER BY [Position], [ID]", WebPageItem.GetTableNameFromVersioningVersion(versioningVersion)), WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", page.ID), WebProject.DataQuerier.CreateParameter("@Type", (int)PageItemType.Database)), new DataCacheInformation(cacheDependencyTableNames: new string[] { "PageItem", "PageItemVersion" }));

			if (items == null)
			{
				return (new WebDatabaseCollection());
			}

			WebDatabaseCollection result = new WebDatabaseCollection();
			WebDatabase wdb;
			foreach (DataRow item in items.Rows)
			{
				wdb = new WebDatabase(this.WebProject);
				wdb.Load(item);
				result.Add(wdb);
			}

			return (result);
		}
		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the page items.
		/// </summary>
		/// <param name="page">The page.</param>
		/// <param name="versioningVersion">The versioning version.</param>
		/// <returns></returns>
		//--------------------------------------------------------------------------------------------
		public WebPageItemCollection GetPageItems(WebPage page, VersioningVersion versioningVersion)
		{
			// Loads items of every type on the page, ordered by Position, then ID.
			var items = this.WebProject.DataQuerier.ExecuteTable(string.Format(@"SELECT * 
				FROM [{0}] 
				WHERE [PageID]=@ID
				ORDER BY [Position], [ID]", WebPageItem.GetTableNameFromVersioningVersion(versioningVersion)), WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", page.ID)), new DataCacheInformation(cacheDependencyTableNames: new string[] { "PageItem", "PageItemVersion" }));

			if (items == null)
			{
				return (new WebPageItemCollection());
			}

			WebPageItemCollection result = new WebPageItemCollection();
			foreach (DataRow item in items.Rows)
			{
				// Uses the CreateAndLoad overload that passes the page into the item constructors.
				// Most other loaders here create items from the project alone.
				result.Add(this.CreateAndLoad(page, item));
			}

			return (result);
		}

		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Generates the temp edit file path.
		/// </summary>
		/// <param name="article">The page item in question.</param>
		/// <param name="create">if set to <c>true</c> [create].</param>
		/// <returns>The path</returns>
		//--------------------------------------------------------------------------------------------
		public string GenerateTempEditFilePath(WebArticle article, bool create)
		{
			// Returns null whatever the arguments.
			return (null);
		}


		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the page item area info.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <param name="templateProject">The template project.</param>
		/// <returns></returns>
		//--------------------------------------------------------------------------------------------
		public WebPageAreaInfo GetPageItemAreaInfo(WebPageItem item, TemplateProject templateProject)
		{
			// The item's AreaName is compared with each area name that the template project
			// reports for the item's page.
			string lowerCaseAreaName = item.AreaName;

			WebPageAreaInfoCollection collAreaInfos = templateProject.GetAreaInfos(item.Page);

			foreach (WebPageAreaInfo areaInfo in collAreaInfos.AreaInfos.Values)
			{
				// ToLowerInvariant changes nothing in the outcome, because the comparison below
				// already ignores case.
				string lowerCaseName = areaInfo.Name.ToLowerInvariant();
				// String.Compare with ignoreCase set to true treats "Main" and "main" as equal.
				bool match = String.Compare(lowerCaseName, lowerCaseAreaName, true) == 0;

				if (match)
				{
					// Returns the first match in the order of the AreaInfos values.
					return areaInfo;
				}
			}

			// Null when no area of the page has a matching name.
			return (null);
		}	
		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Fills the default values from style.
		/// </summary>
		/// <param name="item">The item.</param>
		//--------------------------------------------------------------------------------------------
		public void FillDefaultValuesFromStyle(WebArticle item)
		{
			// Articles default to the Bubble style lookup.
			FillDefaultValuesFromStyle(item, WebStyleLookupKind.Bubble);
		}
		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Fills the default values from style.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <param name="lookupKind">Kind of the lookup.</param>
		//--------------------------------------------------------------------------------------------
		public void FillDefaultValuesFromStyle(WebArticle item, WebStyleLookupKind lookupKind)
		{
			// Resolves the article's style with the given lookup kind. The style must not be null,
			// as its FieldDefinitions are read next.
			WebStyleBase wsb = item.GetStyle(lookupKind);

			foreach (var fieldDefinition in wsb.FieldDefinitions)
			{
				// Only non-empty defaults are copied. A field whose default is empty keeps its
				// current value, and a copied default overwrites whatever item.Values held for
				// that name.
				if (String.IsNullOrEmpty(fieldDefinition.DefaultValue) == false)
				{
					item.Values[fieldDefinition.Name] = fieldDefinition.DefaultValue;
				}
			}
		}
		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Fills the default values from style.
		/// </summary>
		/// <param name="item">The item.</param>
		//--------------------------------------------------------------------------------------------
		public void FillDefaultValuesFromStyle(WebDatabaseItem item)
		{
			// Database items also default to the Bubble style lookup.
			FillDefaultValuesFromStyle(item, WebStyleLookupKind.Bubble);
		}
		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Fills the default values from style.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <param name="lookupKind">Kind of the lookup.</param>
		//--------------------------------------------------------------------------------------------
		public void FillDefaultValuesFromStyle(WebDatabaseItem item, WebStyleLookupKind lookupKind)
		{
			// For a database item the style comes from its owning database, not from the item
			// itself.
			WebStyleBase wsb = item.Database.GetStyle(lookupKind);

			foreach (var fieldDefinition in wsb.FieldDefinitions)
			{
				if (String.IsNullOrEmpty(fieldDefinition.DefaultValue) == false)
				{
					// Same copy rule as for articles: non-empty defaults overwrite the existing
					// values.
					item.Values[fieldDefinition.Name] = fieldDefinition.DefaultValue;
				}
			}
		}
		
		
		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Factories the form article.
		/// </summary>
		/// <param name="parentPage">The parent page.</param>
		/// <param name="form">The form.</param>
		/// <returns></returns>
		//--------------------------------------------------------------------------------------------
		public WebArticle FactoryFormArticle(WebPage parentPage, WebFormAsset form)
		{
			// Checks the form article style before the article below is set to use it.
			this.WebProject.StyleManager.CheckExistsArticleStyle(WebProject.MetaInfoFormArticleStyleName);
			// Builds the article in memory with the project's meta info names for form, style and
			// standard template, the Form meta info, and the given parent page. No save call is
			// made here.
			WebArticle result = new WebArticle(this.WebProject) { 
				Name = WebProject.MetaInfoFormName, 
				StyleName = WebProject.MetaInfoFormArticleStyleName,
				ItemTemplateName = WebProject.MetaInfoStandardName, 
				MetaInfo = PageItemMetaInfo.Form,
				Page = parentPage
			};

			// Applies the default item template for the settings just assigned.
			result.SetDefaultItemTemplate();
			// Stores the form reference as an object ID string built from the form's ObjectID and
			// ObjectType.Form, under the project's form style field name.
			result.Values[WebProject.MetaInfoFormStyleFieldName] = WebHelper.BuildObjectIDString(form.ObjectID, ObjectType.Form);

			return (result);
		}
		#endregion

		#region Private methods

		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Creates the and load.
		/// </summary>
		/// <param name="parent">The parent page.</param>
		/// <param name="row">The row.</param>
		/// <returns>The page item</returns>
		//--------------------------------------------------------------------------------------------
		public WebPageItem CreateAndLoad(WebPage parent, DataRow row)
		{
			Int32 itemType;
			// The Type column decides which concrete class is created.
			DBHelper.ReadField(out itemType, row["Type"]);
			PageItemType pageItemType = (PageItemType)itemType;

			string styleName;
			DBHelper.ReadField(out styleName, row["Style"]);

			WebPageItem webPageItem;
			if (pageItemType == PageItemType.Article)
			{
				// Article and database items here receive the parent page in their constructor.
				webPageItem = new WebArticle(parent);
			}
			else if (pageItemType == PageItemType.Database)
			{
				webPageItem = new WebDatabase(parent);
			}
			else
			{
				// Any other type value aborts with an ApplicationException whose message includes
				// a dump of the row, so callers loading several rows stop at the first unknown
				// one.
				throw new ApplicationException(string.Format(Resources.Str_WebPageItemManager_UnknownPageItemType, DumpBuilder.Dump(row)));
			}

			// Load fills the new item from the same row.
			webPageItem.Load(row);

			return (webPageItem);
		}
		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Creates the and load.
		/// </summary>
		/// <param name="row">The row.</param>
		/// <returns></returns>
		//--------------------------------------------------------------------------------------------
		public WebPageItem CreateAndLoad(DataRow row)
		{
			// Same type dispatch as the page overload, but items are created from the project
			// rather than a page.
			Int32 itemType;
			DBHelper.ReadField(out itemType, row["Type"]);
			PageItemType pageItemType = (PageItemType)itemType;

			string styleName;
			DBHelper.ReadField(out styleName, row["Style"]);

			WebPageItem webPageItem;
			if (pageItemType == PageItemType.Article)
			{
				webPageItem = new WebArticle(this.WebProject);
			}
			else if (pageItemType == PageItemType.Database)
			{
				webPageItem = new WebDatabase(this.WebProject);
			}
			else
			{
				throw new ApplicationException(string.Format(Resources.Str_WebPageItemManager_UnknownPageItemType, DumpBuilder.Dump(row)));
			}

			// The row is loaded only after the type check has passed.
			webPageItem.Load(row);

			return (webPageItem);
		}
		#endregion
		
		#region Public: Articles

		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Gets all articles.
		/// </summary>
		/// <param name="filter">The filter.</param>
		/// <param name="versioningVersion">The type of article to load.</param>
		/// <returns>The articles or null at error.</returns>
		//--------------------------------------------------------------------------------------------
		public WebArticleCollection GetAllArticles(PageItemRetrieveActiveMode filter, VersioningVersion versioningVersion)
		{
			string sql;
			// Any filter value other than OnlyInactive and OnlyActive falls to default and loads
			// every article, whatever its Active flag.
			switch (filter)
			{
				default:
					sql = string.Format(@"SELECT *
 						FROM [{0}]
						WHERE ([Type]={1})", WebPageItem.GetTableNameFromVersioningVersion(versioningVersion), (int)PageItemType.Article);
					break;
				case PageItemRetrieveActiveMode.OnlyInactive:
					sql = string.Format(@"SELECT * 
 						FROM [{0}]
						WHERE ([Type]={1}) AND [Active]=$(false)", WebPageItem.GetTableNameFromVersioningVersion(versioningVersion), (int)PageItemType.Article);
					break;
				case PageItemRetrieveActiveMode.OnlyActive:
					sql = string.Format(@"SELECT * 
 						FROM [{0}]
						WHERE ([Type]={1}) AND [Active]=$(true)", WebPageItem.GetTableNameFromVersioningVersion(versioningVersion), (int)PageItemType.Article);
					break;
			}

			var queryRes = WebProject.DataQuerier.ExecuteTable(sql, new DataCacheInformation(cacheDependencyTableNames: new string[] { "PageItem", "PageItemVersion" }));

			if (queryRes == null)
			{
				// A missing table gives an empty collection.
				return (new WebArticleCollection());
			}

			WebArticleCollection result = new WebArticleCollection();
			WebArticle item;

			foreach (DataRow row in queryRes.Rows)
			{
				item = new WebArticle(this.WebProject);
				item.Load(row);

				// Items that DBObjectBase.IsNullOrEmpty reports as empty after loading are left
				// out.
				if (!DBObjectBase.IsNullOrEmpty(item))
				{
					result.Add(item);
				}
			}

			// An empty result becomes null, while a missing table gives an empty collection, so
			// callers must handle both.
			if (result.Count <= 0)
			{
				return (null);
			}

			return (result);
		}
		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Gets all articles with RSS flag.
		/// </summary>
		/// <param name="limitToPageAndChildPages">Page where the returned pages must reside or null.</param>
		/// <param name="filter">The filter.</param>
		/// <param name="versioningVersion">The versioning version.</param>
		/// <param name="rssFlag">whether to retrieve RSS enabled or disabled articles</param>
		/// <returns>
		/// The articles or null at error.
		/// </returns>
		//--------------------------------------------------------------------------------------------
		public WebArticleCollection GetAllArticlesWithRssFlag(WebPage limitToPageAndChildPages, PageItemRetrieveActiveMode filter, VersioningVersion versioningVersion, bool rssFlag)
		{
			// Turns the flag into the same $(true) or $(false) token the Active filters use,
			// matched against the RssFlag column.
			string enableinternetpublishing = rssFlag ? "$(true)" : "$(false)";

			string sql;
			switch (filter)
			{
				default:
					// Columns carry the table name prefix because a condition reading the Page
					// table may be appended below.
					sql = string.Format(@"SELECT *
 						FROM [{0}]
						WHERE ([{0}].[Type]={1})
						AND [{0}].[RssFlag]={2}", WebPageItem.GetTableNameFromVersioningVersion(versioningVersion), (int)PageItemType.Article, enableinternetpublishing);
					break;
				case PageItemRetrieveActiveMode.OnlyInactive:
					sql = string.Format(@"SELECT * 
 						FROM [{0}]
						WHERE ([{0}].[Type]={1}) AND [{0}].[Active]=$(false)
						AND [{0}].[RssFlag]={2}", WebPageItem.GetTableNameFromVersioningVersion(versioningVersion), (int)PageItemType.Article, enableinternetpublishing);
					break;
				case PageItemRetrieveActiveMode.OnlyActive:
					sql = string.Format(@"SELECT * 
 						FROM [{0}]
						WHERE ([{0}].[Type]={1}) AND [{0}].[Active]=$(true)
						AND [{0}].[RssFlag]={2}", WebPageItem.GetTableNameFromVersioningVersion(versioningVersion), (int)PageItemType.Article, enableinternetpublishing);
					break;
			}

			DataCacheInformation dci;
			// A null or empty page means no page restriction, so only PageItem and PageItemVersion
			// are cache dependencies.
			if (DBObjectBase.IsNullOrEmpty(limitToPageAndChildPages) == true)
			{
				// retrieve all articles
				dci = new DataCacheInformation(cacheDependencyTableNames: new string[] { "PageItem", "PageItemVersion" });
			}
			else
			{
				// restrict to pages below the specified root page
				string parentPageIDs = ConvertHelper.ToString(WebProject.DataQuerier.ExecuteValue(string.Format(@"SELECT [ParentPageIDs] 
									FROM [Page] 
									WHERE [ID]={0}", limitToPageAndChildPages.ID), new DataCacheInformation(cacheDependencyTableNames: new string[] { "Page" }))) + "-" + limitToPageAndChildPages.ID + "-";
				// Reads the page's ParentPageIDs value and appends "-ID-". For page 12 whose
				// stored value is P, the pattern is %P-12-%, so any page whose ParentPageIDs
				// contains that text is matched. Items on page 12 itself are matched by the PageID
				// test.
				sql += string.Format(@" AND 
					(
						[{0}].[PageID] = {1} OR
						[{0}].[PageID] IN
						(
							SELECT [Page].[ID]
							FROM [Page]
							WHERE [Page].[ParentPageIDs] LIKE '%{2}%'
						)
					)", WebPageItem.GetTableNameFromVersioningVersion(versioningVersion), limitToPageAndChildPages.ID, parentPageIDs);
				// Page joins the dependency list because the restriction reads the Page table.
				dci = new DataCacheInformation(cacheDependencyTableNames: new string[] { "PageItem", "PageItemVersion", "Page" });
			}

			// The appended condition is joined with AND after the RssFlag test, so both the filter
			// and the page limit apply.
			var queryRes = WebProject.DataQuerier.ExecuteTable(sql, dci);

			if (queryRes == null)
			{
				return (new WebArticleCollection());
			}

			WebArticleCollection result = new WebArticleCollection();
			WebArticle item;

			foreach (DataRow row in queryRes.Rows)
			{
				item = new WebArticle(this.WebProject);
				item.Load(row);

				// Empty items are dropped, as in GetAllArticles.
				if (!DBObjectBase.IsNullOrEmpty(item))
				{
					result.Add(item);
				}
			}

			// An empty result gives null, while a missing table gives an empty collection.
			if (result.Count <= 0)
			{
				return (null);
			}

			return (result);
		}
		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the article by ID.
		/// </summary>
		/// <param name="id">The ID of the article.</param>
		/// <param name="versioningVersion"></param>
		/// <returns>The article ot null at error.</returns>
		//--------------------------------------------------------------------------------------------
		public WebArticle GetArticleByID(int id, VersioningVersion versioningVersion)
		{
			// An ID of zero or less returns null before any query runs.
			if (id <= 0)
			{
				return (null);
			}

			// The int ID is formatted straight into the SQL instead of being passed as a
			// parameter.
			var row = WebProject.DataQuerier.ExecuteRow(string.Format(@"SELECT *
		 				FROM [{0}]
						WHERE [ID]={1}", WebPageItem.GetTableNameFromVersioningVersion(versioningVersion), id), new DataCacheInformation(cacheDependencyTableNames: new string[] { "PageItem", "PageItemVersion" }));

			if (row == null)
			{
				return (null);
			}

			WebArticle item = new WebArticle(this.WebProject);
			item.Load(row);

			// A row that loads into an empty article also gives null.
			if (DBObjectBase.IsNullOrEmpty(item))
			{
				return (null);
			}

			return (item);
		}

		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the article statistics.
		/// </summary>
		/// <returns>The statistics</returns>
		//--------------------------------------------------------------------------------------------
		public ArticleStatistics GetArticleStatistics()
		{
			// Both counts are cached against the PageItem table only.
			ArticleStatistics result = new ArticleStatistics();

			object temp = WebProject.DataQuerier.ExecuteValue(@"SELECT COUNT(*)
 				FROM [PageItem]
				WHERE [Type]=@Type", WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@Type", (int)PageItemType.Article)), new DataCacheInformation(cacheDependencyTableNames: new string[] { "PageItem" }));
			// Total number of rows of the Article type, in the PageItem table.
			result.TotalArticlesCount = Convert.ToInt32(temp);

			temp = WebProject.DataQuerier.ExecuteValue(@"SELECT COUNT(*)
 				FROM [PageItem]
				WHERE [Type]=@Type AND [Active]=$(true)", WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@Type", (int)PageItemType.Article)), new DataCacheInformation(cacheDependencyTableNames: new string[] { "PageItem" }));
			// Counts articles with Active set. ActiveBegin, ActiveEnd and workflow state are not
			// considered, unlike in IsItemActive.
			result.ArticlesInternetVisibleCount = Convert.ToInt32(temp);

			return (result);
		}
		//--------------------------------------------------------------------------------------------
		#endregion

		#region Public: Databases

		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the databases.
		/// </summary>
		/// <param name="filter">The filter.</param>
		/// <returns></returns>
		//--------------------------------------------------------------------------------------------
		public WebDatabaseCollection GetAllDatabases(PageItemRetrieveActiveMode filter, VersioningVersion versioningVersion)
		{
			string sql;
			// Same filter handling as GetAllArticles, but for the Database type. Any unlisted
			// filter value loads every database.
			switch (filter)
			{
				default:
					sql = string.Format(@"SELECT * 
 						FROM [{0}]
						WHERE ([Type]={1})", WebPageItem.GetTableNameFromVersioningVersion(versioningVersion), (int)PageItemType.Database);
					break;
				case PageItemRetrieveActiveMode.OnlyInactive:
					sql = string.Format(@"SELECT * 
 						FROM [{0}]
						WHERE ([Type]={1}) AND [Active]=$(false)", WebPageItem.GetTableNameFromVersioningVersion(versioningVersion), (int)PageItemType.Database);
					break;
				case PageItemRetrieveActiveMode.OnlyActive:
					sql = string.Format(@"SELECT * 
 						FROM [{0}]
						WHERE ([Type]={1}) AND [Active]=$(true)", WebPageItem.GetTableNameFromVersioningVersion(versioningVersion), (int)PageItemType.Database);
					break;
			}

			var queryRes = WebProject.DataQuerier.ExecuteTable(sql, new DataCacheInformation(cacheDependencyTableNames: new string[] { "PageItem", "PageItemVersion" }));

			if (queryRes == null)
			{
				return (new WebDatabaseCollection());
			}

			WebDatabaseCollection result = new WebDatabaseCollection();
			WebDatabase db;

			foreach (DataRow row in queryRes.Rows)
			{
				db = new WebDatabase(this.WebProject);
				db.Load(row);

				// Empty databases are dropped after loading.
				if (!DBObjectBase.IsNullOrEmpty(db))
				{
					result.Add(db);
				}
			}

			// Unlike GetAllArticles, an empty result stays an empty collection rather than null.
			return (result);
		}
		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the database by ID.
		/// </summary>
		/// <param name="id">The ID of the database.</param>
		/// <returns>The database or null at error.</returns>
		//--------------------------------------------------------------------------------------------
		public WebDatabase GetDatabaseByID(int id, VersioningVersion versioningVersion)
		{
			// An ID of zero or less returns null before any query runs.
			if (id <= 0)
			{
				return (null);
			}

			var row = WebProject.DataQuerier.ExecuteRow(string.Format(@"SELECT * 
 						FROM [{0}]
						WHERE [ID]={1}", WebPageItem.GetTableNameFromVersioningVersion(versioningVersion), id), new DataCacheInformation(cacheDependencyTableNames: new string[] { "PageItem", "PageItemVersion" }));

			if (row == null)
			{
				return (null);
			}

			WebDatabase item = new WebDatabase(this.WebProject);
			item.Load(row);

			// A row that loads into an empty database also gives null.
			if (DBObjectBase.IsNullOrEmpty(item))
			{
				return (null);
			}

			return (item);
		}

		/// <summary>
		/// Holds the two database counts filled by GetDatabaseStatistics. The invisible count is
		/// derived from them rather than stored.
		/// </summary>
		public class DatabaseStatistics
		{
			public int TotalDatabasesCount = 0;
			public int DatabasesInternetVisibleCount = 0;
			public int DatabasesInternetInvisibleCount
			{
				get
				{
					// Clamped at zero: with 10 total and 4 visible it gives 6, and with 5 total
					// and 7 visible it gives 0 instead of -2.
					return (Math.Max(0, this.TotalDatabasesCount - this.DatabasesInternetVisibleCount));
				}
			}
		}

		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the database statistics.
		/// </summary>
		/// <returns></returns>
		//--------------------------------------------------------------------------------------------
		public DatabaseStatistics GetDatabaseStatistics()
		{
			DatabaseStatistics result = new DatabaseStatistics();

			// The type value is formatted into the SQL text, where GetArticleStatistics passes it
			// as a parameter. Both count the same kind of rows.
			object temp = WebProject.DataQuerier.ExecuteValue(String.Format(@"SELECT COUNT(*)
 				FROM [PageItem]
				WHERE [Type]={0}", (int)PageItemType.Database), new DataCacheInformation(cacheDependencyTableNames: new string[] { "PageItem" }));
			result.TotalDatabasesCount = Convert.ToInt32(temp);

			temp = WebProject.DataQuerier.ExecuteValue(String.Format(@"SELECT COUNT(*)
 				FROM [PageItem]
				WHERE [Type]={0} AND [Active]=$(true)", (int)PageItemType.Database), new DataCacheInformation(cacheDependencyTableNames: new string[] { "PageItem" }));
			// Visible means the Active column is true, without any time window check.
			result.DatabasesInternetVisibleCount = Convert.ToInt32(temp);

			return (result);
		}

		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the page item versions.
		/// </summary>
		/// <param name="pageItem">The page item.</param>
		/// <returns></returns>
		//--------------------------------------------------------------------------------------------
		public WebVersionInformationCollection GetPageItemVersions(WebPageItem pageItem)
		{
			// Starts with an empty collection, so an item with no versions or a missing table
			// gives an empty result, never null.
			WebVersionInformationCollection result = new WebVersionInformationCollection();

			// Reads version rows for the item from PageItemVersionView, newest VersionID first,
			// keyed by the item's ID.
			var res = WebProject.DataQuerier.ExecuteTable(@"SELECT *
				FROM [PageItemVersionView] 
				WHERE [VersionAssociatedID]=@VersionAssociatedID
				ORDER BY [VersionID] DESC", WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@VersionAssociatedID", pageItem.ID)), new DataCacheInformation(cacheDependencyTableNames: new string[] { "PageItem", "PageItemVersion" }));

			if (res != null)
			{
				WebVersionInformation wvi;
				foreach (DataRow row in res.Rows)
				{
					// Each version record takes its associated type from the item's VersionInfo,
					// so pageItem.VersionInfo must be set.
					wvi = new WebVersionInformation(this.WebProject, pageItem.VersionInfo.AssociatedType);
					wvi.Load(row);
					result.Add(wvi);
				}
			}

			return (result);
		}

		#endregion

		#region Implementation of IDataCacheManagerNotification

		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Called when invalidating data.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="args">The arguments.</param>
		//--------------------------------------------------------------------------------------------
		void IDataCacheManagerNotification.OnInvalidatedData(object sender, InvalidatedDataEventArgs args)
		{
		}

		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Called when scavenged.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="args">The arguments.</param>
		//--------------------------------------------------------------------------------------------
		void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args)
		{
			// Throttle: clears only when more than five minutes have passed since the last clear
			// made here. With a last clear at 10:00, a notification at 10:03 does nothing and one
			// at 10:06 clears.
			if ((this._lastScavengeTime + WebPageItemManager._scavengeDelta) < DateTime.Now)
			{
				((IActivatableCache)this).ClearCache();
				// Restarts the five-minute window from now and counts the clear.
				this._lastScavengeTime = DateTime.Now;
				this._scavengeCount++;
			}
		}
		#endregion

		#region Implementation of IActivatableCache

		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Gets a value indicating whether this instance is active.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is active; otherwise, <c>false</c>.
		/// </value>
		//--------------------------------------------------------------------------------------------
		bool IActivatableCache.IsCacheActive
		{
			get
			{
				return (this._isCacheActive);
			}
			set
			{
				// Only a real change does any work, so setting the same value keeps the existing
				// cache object.
				if (((IActivatableCache)this).IsCacheActive != value)
				{
					// The flag and the cache object change together under _cacheLock. ClearCache
					// takes the same lock, so it sees either both the active flag and an object,
					// or both the inactive flag and null.
					lock (this._cacheLock)
					{
						if (value)
						{
							this._isCacheActive = true;
							// Reactivating always starts with a new, empty cache.
							this._cacheFor_PageItems = new WebPageItemManagerCache();
						}
						else
						{
							this._isCacheActive = false;
							// Deactivating drops the cache object, which is why ClearCache checks
							// the flag first.
							this._cacheFor_PageItems = null;
						}
					}
				}
			}
		}
		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Clears the cache.
		/// </summary>
		//--------------------------------------------------------------------------------------------
		void IActivatableCache.ClearCache()
		{
			// Takes the same lock as the IsCacheActive setter, so the cache object cannot be
			// swapped mid-clear.
			lock (this._cacheLock)
			{
				// Skipped while inactive, since the cache object is null then.
				if (((IActivatableCache)this).IsCacheActive)
				{
					this._cacheFor_PageItems.Clear();
				}
			}
		}
		//--------------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the status information.
		/// </summary>
		/// <value>The status information.</value>
		//--------------------------------------------------------------------------------------------
		DataCacheManagerStatusInformation IActivatableCache.StatusInformation
		{
			get
			{
				// No status information is reported. The getter returns null every time.
				return (null);
			}
		}
		//--------------------------------------------------------------------------------------------
		#endregion
	}
}
