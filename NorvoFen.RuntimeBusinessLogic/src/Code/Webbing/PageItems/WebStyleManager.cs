/*
 * Serves article styles and database styles for one web project, either by querying the project's
 * tables on every call or from in-memory sets loaded on first use. Each public read method
 * forwards to currentReadProvider, which the IActivatableCache.IsCacheActive setter swaps between
 * ReadFromDatabaseProvider (the constructor's default) and ReadFromMemoryProvider. For Bubble
 * lookups the database provider recurses along GetNextWebProjectInBubbleChain, while the memory
 * provider uses merged sets built from the smart-objects project's styles followed by this
 * project's own. The four cache sets are shared state guarded by _cacheLock, filled lazily when
 * empty and emptied by ClearCache, which runs on activation and on throttled scavenge
 * notifications.
 */
namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems {
	using System;
	using System.Data;
	using System.Data.Common;
	using System.Collections.Generic;

	using Zeta.EnterpriseLibrary.Data.Base;
	using Zeta.EnterpriseLibrary.Data.Caching;
	using Zeta.EnterpriseLibrary.Data.Common;
	using Zeta.EnterpriseLibrary.Common;
	using Zeta.EnterpriseLibrary.Common.Collections;
	using Zeta.EnterpriseLibrary.Logging;

	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Managers;
	using NorvoFen.RuntimeBase.Code.Caching;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Config;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
	using NorvoFen.RuntimeBase.Code.Model;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles;
	using NorvoFen.RuntimeBusinessLogic.Code.AppHost;

	public class WebStyleManager : WebManagerBase, IActivatableCache, IDataCacheManagerNotification {

		#region Fields (8) 

		/// <summary>
		/// Minimum gap between two scavenge-driven cache clears in OnScavenged: one hour (1, 0, 0
		/// is hours, minutes, seconds).
		/// </summary>
		private static readonly TimeSpan _scavengeDelta = new TimeSpan(1, 0, 0);

		/// <summary>
		/// This project's own article styles, loaded lazily by GetCacheFor_AllArticleStyles and
		/// read only by the memory provider.
		/// </summary>
		private readonly Set<WebArticleStyle> _cacheFor_AllArticleStyles = new Set<WebArticleStyle>();
		/// <summary>
		/// Smart-objects project's article styles followed by this project's own; this is the set
		/// the memory provider searches for Bubble lookups.
		/// </summary>
		private readonly Set<WebArticleStyle> _cacheFor_AllArticleStylesMerged = new Set<WebArticleStyle>();
		/// <summary>
		/// Database-style counterparts of the two article sets above, filled and cleared the same
		/// way.
		/// </summary>
		private readonly Set<WebDatabaseStyle> _cacheFor_AllDatabaseStyles = new Set<WebDatabaseStyle>();
		private readonly Set<WebDatabaseStyle> _cacheFor_AllDatabaseStylesMerged = new Set<WebDatabaseStyle>();
		/// <summary>
		/// Guards all four cache sets; every fill, read and clear of them happens inside a lock on
		/// this object.
		/// </summary>
		private readonly object _cacheLock = new object();
		/// <summary>
		/// Strategy that every public read call is forwarded to; replaced as a whole when cache
		/// activation changes, never modified in place.
		/// </summary>
		private IReadProvider currentReadProvider;

		/// <summary>
		/// Incremented each time OnScavenged actually clears the caches.
		/// </summary>
		private int _scavengeCount = 0;
		/// <summary>
		/// Starts at DateTime.MinValue so the first scavenge notification always passes the
		/// one-hour check and clears the caches.
		/// </summary>
		private DateTime _lastScavengeTime = DateTime.MinValue;

		#endregion Fields 

		#region C'tors (1) 

		/// <summary>
		/// Starts in database-read mode and registers with the application cache manager, which can
		/// later switch this instance to memory mode through IActivatableCache.
		/// </summary>
		public WebStyleManager(WebProject webProject)
			: base(webProject) {
			// this is the default state
			// look up styles from database
			currentReadProvider = new ReadFromDatabaseProvider(this);

			// register for caching
			Host.Current.ApplicationCacheManager.RegisterCache(this);
		}

		// finalizer
		~WebStyleManager() {
			// Undoes the registration made in the constructor, so the cache manager no longer
			// holds this instance once it is collected.
			NorvoFen.RuntimeBase.Code.AppHost.Host.SafeUnregisterCache(this);
		}

		#endregion C'tors 

		#region Properties (2) 

		#region articles (4) 

		/// <summary>
		/// Localized name of the default category; category-name lists put it first (before
		/// sorting) when their addStandard argument is true.
		/// </summary>
		public static string StandardCategoryName {
			get {
				return Properties.Resources.Str_WebStyleManager_StandardCategoryName;
			}
		}

		/// <summary>
		/// Localized resource string for the catch-all category name.
		/// </summary>
		public static string AllCategoryName {
			get {
				return Properties.Resources.Str_WebStyleManager_AllCategoryName;
			}
		}

		#endregion articles 

		#endregion Properties 

		#region Methods (39) 

		/// <summary>
		/// Reads every row of this project's ArticleStyle table, sorted by OrderPosition then Name,
		/// and wraps each in a WebArticleStyle; used only to fill the cache sets. It is also called
		/// on the smart-objects project's manager, in which case that project's DataQuerier runs
		/// the query.
		/// </summary>
		private Set<WebArticleStyle> getAllArticleStyles() {
			DataTable tb = WebProject.DataQuerier.ExecuteTable(@"SELECT *
				FROM [ArticleStyle] 
				ORDER BY [OrderPosition], [Name]",
				new DataCacheInformation("ArticleStyle"));
			Set<WebArticleStyle> theVals = new Set<WebArticleStyle>();

			// A null table yields an empty set rather than null, so callers can always AddRange
			// the result.
			if (tb != null) {
				WebArticleStyle lax;
				foreach (DataRow row in tb.Rows) {
					lax = new WebArticleStyle(WebProject);
					lax.Load(row);
					theVals.Add(lax);
				}
			}

			return theVals;
		}

		/// <summary>
		/// Database-style twin of getAllArticleStyles, reading the DatabaseStyle table in the same
		/// order.
		/// </summary>
		private Set<WebDatabaseStyle> getAllDatabaseStyles() {
			DataTable tb = WebProject.DataQuerier.ExecuteTable(@"SELECT *
				FROM [DatabaseStyle] 
				ORDER BY [OrderPosition], [Name]",
				new DataCacheInformation("DatabaseStyle"));
			Set<WebDatabaseStyle> theVals = new Set<WebDatabaseStyle>();

			if (tb != null) {
				WebDatabaseStyle lax;
				foreach (DataRow row in tb.Rows) {
					lax = new WebDatabaseStyle(WebProject);
					lax.Load(row);
					theVals.Add(lax);
				}
			}

			return theVals;
		}

		/// <summary>
		/// Picks the cache set the memory provider searches: Bubble uses the merged set, and every
		/// other lookup kind (including DirectOnly) uses only this project's styles. Must be called
		/// while _cacheLock is held, since it may fill the sets.
		/// </summary>
		private Set<WebArticleStyle> getLookupArticleStyleSet(WebStyleLookupKind lookupKind) {
			switch (lookupKind) {
				case WebStyleLookupKind.Bubble:
					return GetCacheFor_AllArticleStylesMerged();
				default:
					return GetCacheFor_AllArticleStyles();
			}
		}

		/// <summary>
		/// Database-style twin of getLookupArticleStyleSet, with the same Bubble-versus-other split
		/// and the same locking requirement.
		/// </summary>
		private Set<WebDatabaseStyle> GetLookupDatabaseStyleSet(WebStyleLookupKind lookupKind) {
			switch (lookupKind) {
				case WebStyleLookupKind.Bubble:
					return GetCacheFor_AllDatabaseStylesMerged();
				default:
					return GetCacheFor_AllDatabaseStyles();
			}
		}

		#region articles (10) 

		#region interface IActivatableCache (3) 

		/// <summary>
		/// Reports active only when all three hold: a provider exists, it is the memory provider,
		/// and application-level caching is switched on globally, so memory mode with global
		/// caching off still reads as inactive.
		/// </summary>
		bool IActivatableCache.IsCacheActive {
			get {
				return (currentReadProvider != null)
					&& (currentReadProvider.GetType() == typeof(ReadFromMemoryProvider))
					&& (Host.Current.ApplicationCacheManager.UseApplicationLevelCaching);
			}
			// Setting true installs a fresh memory provider and empties the sets so they are
			// reloaded from the database on next access; setting false returns to per-call queries
			// and leaves the sets untouched.
			set {
				if (value == true) {
					// read from memory
					currentReadProvider = new ReadFromMemoryProvider(this);

					((IActivatableCache)this).ClearCache();
				}
				else {
					// read from database
					currentReadProvider = new ReadFromDatabaseProvider(this);
				}
			}
		}

		/// <summary>
		/// Empties all four cache sets; the next memory-provider read refills whichever set it
		/// needs.
		/// </summary>
		void IActivatableCache.ClearCache() {
			// A smart-objects project never clears its own sets here, so nothing is logged or
			// emptied for it.
			if (WebProject.IsSmartObjectWebProject == false) {
				Logger logger = LogCentral.Current;
				logger.LogInfo(String.Format("Refetching inside '{0}'.", GetType().FullName));

				// Clearing under the same lock the readers take keeps a reader from seeing a
				// half-emptied or half-refilled set.
				lock (_cacheLock) {
					_cacheFor_AllArticleStyles.Clear();
					_cacheFor_AllArticleStylesMerged.Clear();
					_cacheFor_AllDatabaseStyles.Clear();
					_cacheFor_AllDatabaseStylesMerged.Clear();
				}
			}
		}

		/// <summary>
		/// No status details are provided for this cache.
		/// </summary>
		DataCacheManagerStatusInformation IActivatableCache.StatusInformation {
			get {
				return null;
			}
		}

		#endregion interface IActivatableCache 


		#region cache (4) 

		/// <summary>
		/// Expect to be lock'ed!
		/// </summary>
		private Set<WebArticleStyle> GetCacheFor_AllArticleStyles() {
			// A set is treated as unloaded whenever it is empty, so a table with no rows leaves it
			// empty and every later call queries the database again.
			if (_cacheFor_AllArticleStyles.Count <= 0) {
				_cacheFor_AllArticleStyles.AddRange(getAllArticleStyles());
			}

			return _cacheFor_AllArticleStyles;
		}

		/// <summary>
		/// Expect to be lock'ed!
		/// </summary>
		private Set<WebArticleStyle> GetCacheFor_AllArticleStylesMerged() {
			// Filled only when empty, so both AddRange calls run together and the merged set is
			// never left holding just one of the two sources after this method returns.
			if (_cacheFor_AllArticleStylesMerged.Count <= 0) {
				// Reads the smart-objects project's table directly through its manager's private
				// loader, bypassing that manager's own cache; this project's own styles are added
				// after it, reusing (and if needed filling) _cacheFor_AllArticleStyles.
				_cacheFor_AllArticleStylesMerged.AddRange(WebProject.SmartObjectsWebProject.StyleManager.getAllArticleStyles());
				_cacheFor_AllArticleStylesMerged.AddRange(GetCacheFor_AllArticleStyles());
			}

			return _cacheFor_AllArticleStylesMerged;
		}

		/// <summary>
		/// Expect to be lock'ed!
		/// </summary>
		private Set<WebDatabaseStyle> GetCacheFor_AllDatabaseStyles() {
			if (_cacheFor_AllDatabaseStyles.Count <= 0) {
				_cacheFor_AllDatabaseStyles.AddRange(getAllDatabaseStyles());
			}

			return _cacheFor_AllDatabaseStyles;
		}

		/// <summary>
		/// Expect to be lock'ed!
		/// </summary>
		private Set<WebDatabaseStyle> GetCacheFor_AllDatabaseStylesMerged() {
			// Same construction as the merged article set: smart-objects database styles first,
			// then this project's cached database styles.
			if (_cacheFor_AllDatabaseStylesMerged.Count <= 0) {
				_cacheFor_AllDatabaseStylesMerged.AddRange(WebProject.SmartObjectsWebProject.StyleManager.getAllDatabaseStyles());
				_cacheFor_AllDatabaseStylesMerged.AddRange(GetCacheFor_AllDatabaseStyles());
			}

			return _cacheFor_AllDatabaseStylesMerged;
		}

		#endregion cache 


		#region operations (3) 

		/// <summary>
		/// Defaults to Bubble, so a name missing here is searched further (along the bubble chain
		/// in database mode, in the smart-objects styles in memory mode).
		/// </summary>
		public WebArticleStyle GetArticleStyleByName(string name) {
			return GetArticleStyleByName(name, WebStyleLookupKind.Bubble);
		}

		/// <summary>
		/// Returns null when no style matches under the chosen lookup kind.
		/// </summary>
		public WebArticleStyle GetArticleStyleByName(string name, WebStyleLookupKind lookupKind) {
			return currentReadProvider.GetArticleStyleByName(name, lookupKind);
		}

		/// <summary>
		/// Defaults to Bubble, so categories from other projects are included.
		/// </summary>
		public string[] GetAllDistinctArticleStyleCategoryNames(bool addStandard) {
			return GetAllDistinctArticleStyleCategoryNames(addStandard, WebStyleLookupKind.Bubble);
		}

		public string[] GetAllDistinctArticleStyleCategoryNames(bool addStandard, WebStyleLookupKind lookupKind) {
			return currentReadProvider.GetAllDistinctArticleStyleCategoryNames(addStandard, lookupKind);
		}

		/// <summary>
		/// Counts page items in the table for the current versioning version whose Style column
		/// equals styleName; any count above zero means used. Null or empty names return false
		/// without querying.
		/// </summary>
		public bool IsArticleStyleUsed(string styleName) {
			if (String.IsNullOrEmpty(styleName))
				return false;

			// Cache information names both page-item tables, presumably so a change to either
			// invalidates the cached count.
			DataCacheInformation cacheInfo = new DataCacheInformation("PageItem", "PageItemVersion");

			// Only the table name is formatted into the SQL; the style name goes in as the @Style
			// parameter.
			string sql = String.Format(@"SELECT COUNT(*)
							FROM [{0}]
							WHERE [Style]=@Style",
							WebPageItem.GetTableNameFromVersioningVersion(VersioningVersion.CurrentVersion));

			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(new DbParameter[] {
				WebProject.DataQuerier.CreateParameter("@Style", styleName)
			});

			// ExecuteValue's result is converted with Convert.ToInt32, e.g. a count of 3 gives
			// true and 0 gives false.
			int val = Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(sql, parameters, cacheInfo));
			return (val > 0);
		}

		/// <summary>
		/// Defaults to Bubble lookup.
		/// </summary>
		public bool IsArticleStyleUserSelectable(string styleName) {
			return IsArticleStyleUserSelectable(styleName, WebStyleLookupKind.Bubble);
		}

		public bool IsArticleStyleUserSelectable(string styleName, WebStyleLookupKind lookupKind) {
			return currentReadProvider.IsArticleStyleUserSelectable(styleName, lookupKind);
		}

		/// <summary>
		/// Returns style names filtered by visibility; with Bubble, names from further projects are
		/// appended after this project's.
		/// </summary>
		public string[] GetAllArticleStyleNames(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind) {
			return currentReadProvider.GetAllArticleStyleNames(visibilityKind, lookupKind);
		}

		public string[] GetAllArticleStyleNames(WebStyleVisibilityKind visibilityKind) {
			return GetAllArticleStyleNames(visibilityKind, WebStyleLookupKind.Bubble);
		}

		public WebArticleStyle[] GetAllArticleStyles(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind) {
			return currentReadProvider.GetAllArticleStyles(visibilityKind, lookupKind);
		}

		public WebArticleStyle[] GetAllArticleStyles(WebStyleVisibilityKind visibilityKind) {
			return GetAllArticleStyles(visibilityKind, WebStyleLookupKind.Bubble);
		}

		/// <summary>
		/// Asks the smart-objects project's manager with All and DirectOnly, so the result holds
		/// only that project's own styles, never bubbled ones, in whatever read mode that manager
		/// is in.
		/// </summary>
		public WebArticleStyle[] GetAllSmartObjectArticleStyles() {
			WebProject tmpWebProject = WebProject.SmartObjectsWebProject;
			return tmpWebProject.StyleManager.GetAllArticleStyles(WebStyleVisibilityKind.All, WebStyleLookupKind.DirectOnly);
		}

		public string[] GetAllSmartObjectArticleStyleNames() {
			WebProject tmpWebProject = WebProject.SmartObjectsWebProject;
			return tmpWebProject.StyleManager.GetAllArticleStyleNames(WebStyleVisibilityKind.All, WebStyleLookupKind.DirectOnly);
		}

		#endregion operations 


		#region business_logic (2) 

		/// <summary>
		/// Throwing overload: a missing style raises an exception rather than returning false.
		/// </summary>
		public bool CheckExistsArticleStyle(string articleStyleName) {
			return CheckExistsArticleStyle(articleStyleName, true);
		}

		/// <summary>
		/// Looks the name up with Bubble lookup, so a style defined only further along the chain
		/// (or in the smart-objects project, in memory mode) still counts as existing.
		/// </summary>
		public bool CheckExistsArticleStyle(string articleStyleName, bool throwOnError) {
			WebArticleStyle lax = GetArticleStyleByName(articleStyleName);
			// DBObjectBase.IsNullOrEmpty decides existence, so an object that it considers empty
			// is treated like a missing one.
			if (DBObjectBase.IsNullOrEmpty(lax)) {
				if (throwOnError) {
					throw new ApplicationException(String.Format(Properties.Resources.Str_WebStyleManager_ArticleStyleNotFound, articleStyleName));
				}
				else {
					return false;
				}
			}
			else {
				return true;
			}
		}

		/// <summary>
		/// Copies each named ArticleStyle row from sourceWebProject's database into this project's,
		/// inserting it when absent and overwriting it when a row with that name already exists. A
		/// null name array does nothing; names not found in the source are skipped.
		/// </summary>
		public void CopyArticleStylesFromWebProject(WebProject sourceWebProject, string[] articleStyleNamesToCopy) {
			if (articleStyleNamesToCopy != null) {
				DataRow vaRow, ivaRow;
				IAdoNetUpdater tmpUpdater;

				foreach (string aName in articleStyleNamesToCopy) {
					// Null names become empty strings and each single quote is doubled for the SQL
					// literal, e.g. O'Brien becomes O''Brien.
					string safeName = (aName ?? String.Empty).Replace("'", "''");

					// Runs through this project's querier but against the source project's
					// connection string, so the row comes from the other database.
					vaRow = WebProject.DataQuerier.ExecuteRow(
						sourceWebProject.ConnectionString,
						String.Format(@"SELECT *
						FROM [ArticleStyle]
						WHERE [Name]='{0}'", safeName),
						new DataCacheInformation("ArticleStyle"));

					if (vaRow != null) {
						// The updater is disposed after each name, so every style is written in
						// its own open/update cycle.
						using (tmpUpdater = WebProject.DataQuerier.CreateUpdater()) {
							tmpUpdater.Open(new DataCacheInformation("ArticleStyle"),
								String.Format(@"SELECT *
									FROM [ArticleStyle]
									WHERE [Name]='{0}'", safeName));
							// No existing row with this name means the style is new here, so a
							// blank row is added and filled below.
							if (tmpUpdater.Row == null) {
								ivaRow = tmpUpdater.AddNewRow();
							}
							else {
								ivaRow = tmpUpdater.Row;
							}

							// Copies every column by name from the source row, so the target table
							// needs a column of each of those names or the assignment fails.
							foreach (DataColumn col in vaRow.Table.Columns) {
								ivaRow[col.ColumnName] = vaRow[col.ColumnName];
							}

							// IgnoreIdentity is passed so the copied identity value is not taken
							// over as-is into this project's table.
							tmpUpdater.Update(IdentityControl.IgnoreIdentity);
						}
					}
				}
			}
		}

		#endregion business_logic 


		#region article-methods-2

		/// <summary>
		/// Database read mode: every call queries this project's tables, and Bubble lookups recurse
		/// into the next project's StyleManager, which uses that project's own current read mode.
		/// </summary>
		private sealed class ReadFromDatabaseProvider : IReadProvider {
			private readonly WebStyleManager _manager;

			public ReadFromDatabaseProvider(WebStyleManager manager) {
				this._manager = manager;
			}

			WebArticleStyle IReadProvider.GetArticleStyleByName(string name, WebStyleLookupKind lookupKind) {
				DataCacheInformation cacheInfo = new DataCacheInformation("ArticleStyle");
				DataRow row = _manager.WebProject.DataQuerier.ExecuteRow(
					@"SELECT *
					FROM [ArticleStyle]
					WHERE [Name]=@Style",
					_manager.WebProject.DataQuerier.CreateParameterCollection(new DbParameter[] {
						_manager.WebProject.DataQuerier.CreateParameter("@Style", name)
					}),
					cacheInfo);
				// A missing row is resolved by lookup kind: DirectOnly and any unhandled kind give
				// null, Bubble hands the search on.
				if ((row == null)) {
					switch (lookupKind) {
						case WebStyleLookupKind.DirectOnly:
							return (null);
						case WebStyleLookupKind.Bubble:
							// Passing Bubble on makes the search continue project by project until
							// a style is found or the chain ends with null.
							WebProject tmpWebProject = _manager.WebProject.GetNextWebProjectInBubbleChain();
							if ((tmpWebProject != null)) {
								WebArticleStyle tmpStyle = tmpWebProject.StyleManager.GetArticleStyleByName(name, lookupKind);
								if ((tmpStyle != null)) {
									return tmpStyle;
								}
							}
							return (null);
					}

					return (null);
				}
				else {
					WebArticleStyle lax = new WebArticleStyle(_manager.WebProject);
					lax.Load(row);
					return lax;
				}
			}

			/// <summary>
			/// Builds a set of category names: optionally the standard name, then this project's
			/// distinct non-empty categories, then, for Bubble, the next project's list (which
			/// recurses the same way).
			/// </summary>
			string[] IReadProvider.GetAllDistinctArticleStyleCategoryNames(bool addStandard, WebStyleLookupKind lookupKind) {
				Set<string> theSet = new Set<string>();

				if (addStandard) {
					theSet.Add(StandardCategoryName);
				}

				// Rows with null or empty CategoryName are excluded in SQL, so blank categories
				// never appear.
				theSet.AddRange(DBObjectBase.LoadSimpleArrayFromTable<string>(
					_manager.WebProject.DataQuerier.ExecuteTable(
					@"SELECT DISTINCT [CategoryName]
							FROM [ArticleStyle] 
							WHERE [CategoryName] IS NOT NULL AND [CategoryName]<>''
							ORDER BY [CategoryName]",
							new DataCacheInformation("ArticleStyle"))));

				// For Bubble, the next project is called with the same addStandard flag, so its
				// list may also contain the standard name.
				switch (lookupKind) {
					case WebStyleLookupKind.DirectOnly:
						break;
					case WebStyleLookupKind.Bubble:
						WebProject tmpWebProject = _manager.WebProject.GetNextWebProjectInBubbleChain();
						if ((tmpWebProject != null)) {
							theSet.AddRange(
								tmpWebProject.StyleManager.GetAllDistinctArticleStyleCategoryNames(addStandard, lookupKind));
						}
						break;
				}

				// Sorted after merging, so the final order is alphabetical and no longer follows
				// the SQL ORDER BY.
				theSet.Sort();

				return theSet.ToArray();
			}

			/// <summary>
			/// True when this project has a row with the name whose IsUserSelectable is true;
			/// otherwise, for Bubble, the answer comes from the next project in the chain.
			/// </summary>
			bool IReadProvider.IsArticleStyleUserSelectable(string styleName, WebStyleLookupKind lookupKind) {
				IAdoNetQuerier query = _manager.WebProject.DataQuerier;

				// The $(true) token is left in the SQL text as written and handed to the querier
				// with the statement.
				string sql = @"SELECT COUNT(*)
						FROM [ArticleStyle]
						WHERE [Name]=@Style AND [IsUserSelectable]=$(true)";

				IAdoNetParameterCollection parameters = _manager.WebProject.DataQuerier.CreateParameterCollection(new DbParameter[] {
				_manager.WebProject.DataQuerier.CreateParameter("@Style", styleName)
			});

				int val = Convert.ToInt32(query.ExecuteValue(sql, parameters, new DataCacheInformation("ArticleStyle")));

				bool addIT = (val > 0);
				// A match here ends the search; the chain is only consulted when this project has
				// no selectable row with the name.
				if (addIT)
					return true;
				else {
					switch (lookupKind) {
						case WebStyleLookupKind.DirectOnly:
							return false;
						case WebStyleLookupKind.Bubble:
							WebProject tmpWebProject = _manager.WebProject.GetNextWebProjectInBubbleChain();
							if ((tmpWebProject != null)) {
								return (tmpWebProject.StyleManager.IsArticleStyleUserSelectable(styleName, lookupKind));
							}
							else
								return false;
						default:
							return false;
					}
				}
			}

			/// <summary>
			/// Returns names sorted by OrderPosition then Name for this project, followed for
			/// Bubble by the next project's names; the combined list is not re-sorted.
			/// </summary>
			string[] IReadProvider.GetAllArticleStyleNames(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind) {
				Set<string> set;

				// All skips the filter; any other visibility is matched against the Type column as
				// the enum's integer value.
				if (visibilityKind == WebStyleVisibilityKind.All) {
					set = new Set<string>(DBObjectBase.LoadSimpleArrayFromTable<string>(
						_manager.WebProject.DataQuerier.ExecuteTable(
						@"SELECT [Name]
								FROM [ArticleStyle]
								ORDER BY [OrderPosition], [Name]",
							_manager.WebProject.DataQuerier.CreateParameterCollection(),
							new DataCacheInformation("ArticleStyle"))));
				}
				else {
					IAdoNetQuerier query = _manager.WebProject.DataQuerier;

					string sql = @"SELECT [Name]
								FROM [ArticleStyle]
								WHERE [Type]=@Type
								ORDER BY [OrderPosition], [Name]";

					// Example: a visibility value with integer 2 is sent as @Type = 2.
					IAdoNetParameterCollection parameters = _manager.WebProject.DataQuerier.CreateParameterCollection(new DbParameter[] {
					_manager.WebProject.DataQuerier.CreateParameter("@Type", (int)visibilityKind)
				});

					set = new Set<string>(DBObjectBase.LoadSimpleArrayFromTable<string>(
						query.ExecuteTable(
							sql,
							parameters,
							new DataCacheInformation("ArticleStyle"))));
				}

				// The recursive call keeps the same visibility and lookup kind, so every project
				// in the chain applies the same filter.
				switch (lookupKind) {
					case WebStyleLookupKind.DirectOnly:
						break;
					case WebStyleLookupKind.Bubble:
						WebProject tmpWebProject = _manager.WebProject.GetNextWebProjectInBubbleChain();
						if ((tmpWebProject != null)) {
							set.AddRange(
								tmpWebProject.StyleManager.GetAllArticleStyleNames(visibilityKind, lookupKind));
						}

						break;
				}

				// Order is this project's names first, then each further project's, in chain
				// order.
				return set.ToArray();
			}

			/// <summary>
			/// Same query and bubble pattern as GetAllArticleStyleNames, but loads full
			/// WebArticleStyle objects, each bound to this project even for rows of other projects
			/// (those come from the recursive call and are bound there).
			/// </summary>
			WebArticleStyle[] IReadProvider.GetAllArticleStyles(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind) {
				DataTable tb;

				if (visibilityKind == WebStyleVisibilityKind.All) {
					tb = _manager.WebProject.DataQuerier.ExecuteTable(
						@"SELECT *
						FROM [ArticleStyle]
						ORDER BY [OrderPosition], [Name]",
						_manager.WebProject.DataQuerier.CreateParameterCollection(),
						new DataCacheInformation("ArticleStyle"));
				}
				else {
					IAdoNetQuerier query = _manager.WebProject.DataQuerier;

					string sql = @"SELECT *
						FROM [ArticleStyle]
						WHERE [Type]=@Type
						ORDER BY [OrderPosition], [Name]";

					IAdoNetParameterCollection parameters = _manager.WebProject.DataQuerier.CreateParameterCollection(new DbParameter[] {
					_manager.WebProject.DataQuerier.CreateParameter("@Type", (int)visibilityKind)
				});

					tb = query.ExecuteTable(
						sql,
						parameters,
						new DataCacheInformation("ArticleStyle"));
				}

				// Rows are loaded into a set, and the next project's styles are appended after
				// them.
				Set<WebArticleStyle> theVals = new Set<WebArticleStyle>();

				if (tb != null) {
					WebArticleStyle lax;
					foreach (DataRow row in tb.Rows) {
						lax = new WebArticleStyle(_manager.WebProject);
						lax.Load(row);
						theVals.Add(lax);
					}
				}

				switch (lookupKind) {
					case WebStyleLookupKind.DirectOnly:
						break;
					case WebStyleLookupKind.Bubble:
						WebProject tmpWebProject = _manager.WebProject.GetNextWebProjectInBubbleChain();
						if ((tmpWebProject != null)) {
							theVals.AddRange(
								tmpWebProject.StyleManager.GetAllArticleStyles(visibilityKind, lookupKind));
						}

						break;
				}

				return theVals.ToArray();
			}

			WebDatabaseStyle IReadProvider.GetDatabaseStyleByName(string name, WebStyleLookupKind lookupKind) {
				DataRow row = _manager.WebProject.DataQuerier.ExecuteRow(
					@"SELECT *
						FROM [DatabaseStyle]
						WHERE [Name]=@Style",
					_manager.WebProject.DataQuerier.CreateParameterCollection(new DbParameter[] {
						_manager.WebProject.DataQuerier.CreateParameter("@Style", name)
					}),
					new DataCacheInformation("DatabaseStyle"));

				if (row == null) {
					switch (lookupKind) {
						case WebStyleLookupKind.DirectOnly:
							return (null);
						case WebStyleLookupKind.Bubble:
							WebProject tmpWebProject = _manager.WebProject.GetNextWebProjectInBubbleChain();
							if ((tmpWebProject != null)) {
								WebDatabaseStyle tmpStyle = tmpWebProject.StyleManager.GetDatabaseStyleByName(name, lookupKind);
								if ((tmpStyle != null)) {
									return tmpStyle;
								}
							}

							return (null);
						default:
							return (null);
					}
				}
				else {
					WebDatabaseStyle lax = new WebDatabaseStyle(_manager.WebProject);
					lax.Load(row);
					return lax;
				}
			}

			/// <summary>
			/// Database-style twin of GetAllArticleStyleNames, with the same Type filter, ordering
			/// and unsorted append of bubbled names.
			/// </summary>
			string[] IReadProvider.GetAllDatabaseStyleNames(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind) {
				Set<string> set;

				if (visibilityKind == WebStyleVisibilityKind.All) {
					set = new Set<string>(DBObjectBase.LoadSimpleArrayFromTable<string>(
						_manager.WebProject.DataQuerier.ExecuteTable(
							@"SELECT [Name]
								FROM [DatabaseStyle]
								ORDER BY [OrderPosition], [Name]",
							_manager.WebProject.DataQuerier.CreateParameterCollection(),
							new DataCacheInformation("DatabaseStyle"))));
				}
				else {
					IAdoNetQuerier query = _manager.WebProject.DataQuerier;


					string sql = @"SELECT [Name]
								FROM [DatabaseStyle]
								WHERE [Type]=@Type
								ORDER BY [OrderPosition], [Name]";

					IAdoNetParameterCollection parameters = _manager.WebProject.DataQuerier.CreateParameterCollection(new DbParameter[] {
					_manager.WebProject.DataQuerier.CreateParameter("@Type", (int)visibilityKind)
				});

					set = new Set<string>(DBObjectBase.LoadSimpleArrayFromTable<string>(
						query.ExecuteTable(
							sql,
							parameters,
							new DataCacheInformation("DatabaseStyle"))));
				}

				switch (lookupKind) {
					case WebStyleLookupKind.DirectOnly:
						break;
					case WebStyleLookupKind.Bubble:
						WebProject tmpWebProject = _manager.WebProject.GetNextWebProjectInBubbleChain();
						if ((tmpWebProject != null)) {
							set.AddRange(
								tmpWebProject.StyleManager.GetAllDatabaseStyleNames(visibilityKind, lookupKind));
						}

						break;
				}

				return set.ToArray();
			}

			/// <summary>
			/// Database-style twin of GetAllArticleStyles, loading WebDatabaseStyle objects from
			/// the DatabaseStyle table.
			/// </summary>
			WebDatabaseStyle[] IReadProvider.GetAllDatabaseStyles(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind) {
				DataTable tb;

				if (visibilityKind == WebStyleVisibilityKind.All) {
					tb = _manager.WebProject.DataQuerier.ExecuteTable(
						@"SELECT *
						FROM [DatabaseStyle]
						ORDER BY [OrderPosition], [Name]",
						_manager.WebProject.DataQuerier.CreateParameterCollection(),
						new DataCacheInformation("DatabaseStyle"));
				}
				else {
					IAdoNetQuerier query = _manager.WebProject.DataQuerier;

					string sql = @"SELECT *
						FROM [DatabaseStyle]
						WHERE [Type]=@Type
						ORDER BY [OrderPosition], [Name]";

					IAdoNetParameterCollection parameters = _manager.WebProject.DataQuerier.CreateParameterCollection(new DbParameter[] {
					_manager.WebProject.DataQuerier.CreateParameter("@Type", (int)visibilityKind)
				});

					tb = query.ExecuteTable(
						sql,
						parameters,
						new DataCacheInformation("DatabaseStyle"));
				}

				Set<WebDatabaseStyle> theVals = new Set<WebDatabaseStyle>();

				if (tb != null) {
					WebDatabaseStyle lax;
					foreach (DataRow row in tb.Rows) {
						lax = new WebDatabaseStyle(_manager.WebProject);
						lax.Load(row);
						theVals.Add(lax);
					}
				}

				switch (lookupKind) {
					case WebStyleLookupKind.DirectOnly:
						break;
					case WebStyleLookupKind.Bubble:
						WebProject tmpWebProject = _manager.WebProject.GetNextWebProjectInBubbleChain();
						if ((tmpWebProject != null)) {
							theVals.AddRange(
								tmpWebProject.StyleManager.GetAllDatabaseStyles(visibilityKind, lookupKind));
						}

						break;
				}

				return theVals.ToArray();
			}

			/// <summary>
			/// Database-style twin of the category-name method: optional standard name, distinct
			/// non-empty categories, bubbled categories, then an alphabetical sort.
			/// </summary>
			string[] IReadProvider.GetAllDistinctDatabaseStyleCategoryNames(bool addStandard, WebStyleLookupKind lookupKind) {
				Set<string> theSet = new Set<string>();

				if (addStandard) {
					theSet.Add(StandardCategoryName);
				}

				theSet.AddRange(DBObjectBase.LoadSimpleArrayFromTable<string>(
					_manager.WebProject.DataQuerier.ExecuteTable(
						@"SELECT DISTINCT [CategoryName]
							FROM [DatabaseStyle] 
							WHERE [CategoryName] IS NOT NULL AND [CategoryName]<>''
							ORDER BY [CategoryName]",
							new DataCacheInformation("DatabaseStyle"))));


				switch (lookupKind) {
					case WebStyleLookupKind.DirectOnly:
						break;
					case WebStyleLookupKind.Bubble:
						WebProject tmpWebProject = _manager.WebProject.GetNextWebProjectInBubbleChain();
						if ((tmpWebProject != null)) {
							theSet.AddRange(
								tmpWebProject.StyleManager.GetAllDistinctDatabaseStyleCategoryNames(addStandard, lookupKind));
						}

						break;
				}

				theSet.Sort();
				return theSet.ToArray();
			}

			/// <summary>
			/// Database-style twin of IsArticleStyleUserSelectable, counting selectable rows by
			/// name and falling back along the chain only for Bubble.
			/// </summary>
			bool IReadProvider.IsDatabaseStyleUserSelectable(string styleName, WebStyleLookupKind lookupKind) {

				IAdoNetQuerier query = _manager.WebProject.DataQuerier;

				string sql = @"SELECT COUNT(*)
						FROM [DatabaseStyle]
						WHERE [Name]=@Style AND [IsUserSelectable]=$(true)";

				IAdoNetParameterCollection parameters = _manager.WebProject.DataQuerier.CreateParameterCollection(new DbParameter[] {
				_manager.WebProject.DataQuerier.CreateParameter("@Style", styleName)
			});

				int val = Convert.ToInt32(query.ExecuteValue(sql, parameters, new DataCacheInformation("DatabaseStyle")));

				bool addIT = (val > 0);
				if (addIT == true)
					return true;
				else {

					switch (lookupKind) {
						case WebStyleLookupKind.DirectOnly:
							return false;
						case WebStyleLookupKind.Bubble:
							WebProject tmpWebProject = _manager.WebProject.GetNextWebProjectInBubbleChain();
							if ((tmpWebProject != null)) {
								return (tmpWebProject.StyleManager.IsDatabaseStyleUserSelectable(styleName, lookupKind));
							}
							else
								return false;
						default:
							return false;
					}

				}
			}
		}

		/// <summary>
		/// Memory read mode: answers from the manager's cache sets under _cacheLock, loading them
		/// on first use. Bubble here means this project plus the smart-objects project only, not
		/// the full bubble chain the database provider walks.
		/// </summary>
		private sealed class ReadFromMemoryProvider : IReadProvider {
			private readonly WebStyleManager _manager;

			public ReadFromMemoryProvider(WebStyleManager manager) {
				this._manager = manager;
			}

			/// <summary>
			/// Returns the first style in the chosen set whose name matches case-insensitively, or
			/// null when none does.
			/// </summary>
			WebArticleStyle IReadProvider.GetArticleStyleByName(string name, WebStyleLookupKind lookupKind) {
				WebArticleStyle style;

				lock (_manager._cacheLock) {
					var ze = _manager.getLookupArticleStyleSet(lookupKind);
					// Name matching ignores case, e.g. searching "header" finds a style named
					// "Header".
					style = ze.Find(item => String.Compare(item.Name, name, ignoreCase: true) == 0);
				}

				return style;
			}

			/// <summary>
			/// Collects non-empty category names from the chosen cache set, optionally adds the
			/// standard name, and sorts the result alphabetically.
			/// </summary>
			string[] IReadProvider.GetAllDistinctArticleStyleCategoryNames(bool addStandard, WebStyleLookupKind lookupKind) {
				Set<string> theVals = new Set<string>();

				if (addStandard) {
					theVals.Add(StandardCategoryName);
				}

				lock (_manager._cacheLock) {
					foreach (WebArticleStyle s in _manager.getLookupArticleStyleSet(lookupKind)) {
						if (!String.IsNullOrEmpty(s.CategoryName)) {
							theVals.Add(s.CategoryName);
						}
					}
				}

				theVals.Sort();
				return theVals.ToArray();
			}

			/// <summary>
			/// True only when a style with the name (ignoring case) exists in the chosen set and
			/// its IsUserSelectable is true.
			/// </summary>
			bool IReadProvider.IsArticleStyleUserSelectable(string name, WebStyleLookupKind lookupKind) {
				WebArticleStyle style;

				lock (_manager._cacheLock) {
					var ze = _manager.getLookupArticleStyleSet(lookupKind);
					style = ze.Find(item => (item.IsUserSelectable == true) && (String.Compare(item.Name, name, ignoreCase: true) == 0));
				}

				return (style != null);
			}

			/// <summary>
			/// Collects names from the chosen set, keeping every style for All and otherwise only
			/// those whose VisibilityKind equals the requested one; order follows the set.
			/// </summary>
			string[] IReadProvider.GetAllArticleStyleNames(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind) {
				Set<string> theVals = new Set<string>();

				lock (_manager._cacheLock) {
					foreach (WebArticleStyle s in _manager.getLookupArticleStyleSet(lookupKind)) {
						// All acts as a wildcard here, as in the database provider's missing WHERE
						// clause.
						if (visibilityKind == WebStyleVisibilityKind.All || s.VisibilityKind == visibilityKind) {
							theVals.Add(s.Name);
						}
					}
				}

				return theVals.ToArray();
			}

			WebArticleStyle[] IReadProvider.GetAllArticleStyles(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind) {
				Set<WebArticleStyle> theVals = new Set<WebArticleStyle>();

				lock (_manager._cacheLock) {
					foreach (WebArticleStyle s in _manager.getLookupArticleStyleSet(lookupKind)) {
						if (visibilityKind == WebStyleVisibilityKind.All || s.VisibilityKind == visibilityKind) {
							theVals.Add(s);
						}
					}
				}

				return theVals.ToArray();
			}

			/// <summary>
			/// Database-style twin of the memory article lookup: first case-insensitive name match
			/// in the chosen set, or null.
			/// </summary>
			WebDatabaseStyle IReadProvider.GetDatabaseStyleByName(string name, WebStyleLookupKind lookupKind) {
				WebDatabaseStyle style;

				lock (_manager._cacheLock) {
					var ze = _manager.GetLookupDatabaseStyleSet(lookupKind);
					style = ze.Find(item => String.Compare(item.Name, name, ignoreCase: true) == 0);
				}

				return style;
			}

			/// <summary>
			/// Database-style twin of the memory name list, using the same visibility filter over
			/// the chosen database-style set.
			/// </summary>
			string[] IReadProvider.GetAllDatabaseStyleNames(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind) {
				Set<string> theVals = new Set<string>();
				lock (_manager._cacheLock) {
					foreach (WebDatabaseStyle s in _manager.GetLookupDatabaseStyleSet(lookupKind)) {
						if (visibilityKind == WebStyleVisibilityKind.All || s.VisibilityKind == visibilityKind) {
							theVals.Add(s.Name);
						}
					}
				}

				return theVals.ToArray();
			}

			/// <summary>
			/// Returns the cached WebDatabaseStyle objects themselves that pass the visibility
			/// filter, not new copies loaded from the database.
			/// </summary>
			WebDatabaseStyle[] IReadProvider.GetAllDatabaseStyles(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind) {
				Set<WebDatabaseStyle> theVals = new Set<WebDatabaseStyle>();
				lock (_manager._cacheLock) {
					foreach (WebDatabaseStyle s in _manager.GetLookupDatabaseStyleSet(lookupKind)) {
						if (visibilityKind == WebStyleVisibilityKind.All || s.VisibilityKind == visibilityKind) {
							theVals.Add(s);
						}
					}
				}

				return theVals.ToArray();
			}

			/// <summary>
			/// Database-style twin of the memory category list: optional standard name, non-empty
			/// categories from the chosen set, alphabetical sort.
			/// </summary>
			string[] IReadProvider.GetAllDistinctDatabaseStyleCategoryNames(bool addStandard, WebStyleLookupKind lookupKind) {
				Set<string> theVals = new Set<string>();

				if (addStandard) {
					theVals.Add(StandardCategoryName);
				}

				lock (_manager._cacheLock) {
					foreach (WebDatabaseStyle s in _manager.GetLookupDatabaseStyleSet(lookupKind)) {
						if (!String.IsNullOrEmpty(s.CategoryName)) {
							theVals.Add(s.CategoryName);
						}
					}
				}

				theVals.Sort();
				return theVals.ToArray();
			}

			/// <summary>
			/// Database-style twin of the memory selectability check: requires a case-insensitive
			/// name match with IsUserSelectable true.
			/// </summary>
			bool IReadProvider.IsDatabaseStyleUserSelectable(string name, WebStyleLookupKind lookupKind) {
				WebDatabaseStyle style;

				lock (_manager._cacheLock) {
					var ze = _manager.GetLookupDatabaseStyleSet(lookupKind);
					style = ze.Find(item => (item.IsUserSelectable == true) && (String.Compare(item.Name, name, ignoreCase: true) == 0));
				}

				return (style != null);
			}
		}

		#endregion article-methods-2

		#endregion articles 


		#region databases (5) 

		/// <summary>
		/// Defaults to Bubble lookup.
		/// </summary>
		public string[] GetAllDistinctDatabaseStyleCategoryNames(bool addStandard) {
			return GetAllDistinctDatabaseStyleCategoryNames(addStandard, WebStyleLookupKind.Bubble);
		}

		public string[] GetAllDistinctDatabaseStyleCategoryNames(bool addStandard, WebStyleLookupKind lookupKind) {
			return currentReadProvider.GetAllDistinctDatabaseStyleCategoryNames(addStandard, lookupKind);
		}

		public bool IsDatabaseStyleUserSelectable(string styleName) {
			return IsDatabaseStyleUserSelectable(styleName, WebStyleLookupKind.Bubble);
		}

		public bool IsDatabaseStyleUserSelectable(string styleName, WebStyleLookupKind lookupKind) {
			return currentReadProvider.IsDatabaseStyleUserSelectable(styleName, lookupKind);
		}

		/// <summary>
		/// Same check as IsArticleStyleUsed: counts rows in the current version's page-item table
		/// whose Style column equals the name, returning false for null or empty names without a
		/// query.
		/// </summary>
		public bool IsDatabaseStyleUsed(string styleName) {
			if (String.IsNullOrEmpty(styleName))
				return false;

			DataCacheInformation cacheInfo = new DataCacheInformation("PageItem", "PageItemVersion");

			string sql = String.Format(@"SELECT COUNT(*)
					FROM [{0}]
					WHERE [Style]=@Style",
					WebPageItem.GetTableNameFromVersioningVersion(VersioningVersion.CurrentVersion));

			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(new DbParameter[] {
				WebProject.DataQuerier.CreateParameter("@Style", styleName)
			});

			int val = Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(sql, parameters, cacheInfo));
			return (val > 0);
		}

		public WebDatabaseStyle GetDatabaseStyleByName(string name) {
			return GetDatabaseStyleByName(name, WebStyleLookupKind.Bubble);
		}

		public WebDatabaseStyle GetDatabaseStyleByName(string name, WebStyleLookupKind lookupKind) {
			return currentReadProvider.GetDatabaseStyleByName(name, lookupKind);
		}

		public string[] GetAllDatabaseStyleNames(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind) {
			return currentReadProvider.GetAllDatabaseStyleNames(visibilityKind, lookupKind);
		}

		public string[] GetAllDatabaseStyleNames(WebStyleVisibilityKind visibilityKind) {
			return GetAllDatabaseStyleNames(visibilityKind, WebStyleLookupKind.Bubble);
		}

		public WebDatabaseStyle[] GetAllDatabaseStyles(WebStyleVisibilityKind visibilityKind) {
			return GetAllDatabaseStyles(visibilityKind, WebStyleLookupKind.Bubble);
		}

		public WebDatabaseStyle[] GetAllDatabaseStyles(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind) {
			return currentReadProvider.GetAllDatabaseStyles(visibilityKind, lookupKind);
		}

		/// <summary>
		/// Asks the smart-objects project's manager with All and DirectOnly, so only that project's
		/// own database styles are returned.
		/// </summary>
		public WebDatabaseStyle[] GetAllSmartObjectDatabaseStyles() {
			WebProject tmpWebProject = WebProject.SmartObjectsWebProject;
			return tmpWebProject.StyleManager.GetAllDatabaseStyles(WebStyleVisibilityKind.All, WebStyleLookupKind.DirectOnly);
		}

		public string[] GetAllSmartObjectDatabaseStyleNames() {
			WebProject tmpWebProject = WebProject.SmartObjectsWebProject;
			return tmpWebProject.StyleManager.GetAllDatabaseStyleNames(WebStyleVisibilityKind.All, WebStyleLookupKind.DirectOnly);
		}

		/// <summary>
		/// Database-style twin of CopyArticleStylesFromWebProject: each named row is read from the
		/// source database and inserted or overwritten here column by column.
		/// </summary>
		public void CopyDatabaseStylesFromWebProject(WebProject sourceWebProject, string[] databaseStyleNamesToCopy) {
			if (databaseStyleNamesToCopy != null) {
				DataRow vaRow, ivaRow;
				IAdoNetUpdater tmpUpdater;

				foreach (string aName in databaseStyleNamesToCopy) {
					// Same null-to-empty and quote-doubling step as the article copy, e.g. A'B
					// becomes A''B inside the literal.
					string safeName = (aName ?? String.Empty).Replace("'", "''");

					vaRow = WebProject.DataQuerier.ExecuteRow(
						sourceWebProject.ConnectionString,
						String.Format(@"SELECT *
						FROM [DatabaseStyle]
						WHERE [Name]='{0}'", safeName),
					new DataCacheInformation("DatabaseStyle"));

					if (vaRow != null) {
						using (tmpUpdater = WebProject.DataQuerier.CreateUpdater()) {
							tmpUpdater.Open(new DataCacheInformation("DatabaseStyle"),
								String.Format(@"SELECT *
										FROM [DatabaseStyle]
										WHERE [Name]='{0}'", safeName));
							if (tmpUpdater.Row == null) {
								ivaRow = tmpUpdater.AddNewRow();
							}
							else {
								ivaRow = tmpUpdater.Row;
							}

							foreach (DataColumn col in vaRow.Table.Columns) {
								ivaRow[col.ColumnName] = vaRow[col.ColumnName];
							}

							tmpUpdater.Update(IdentityControl.IgnoreIdentity);
						}
					}
				}
			}
		}

		#endregion databases 


		#region interface IDataCacheManagerNotification (2) 

		void IDataCacheManagerNotification.OnInvalidatedData(object sender, InvalidatedDataEventArgs args) {
		}

		/// <summary>
		/// Clears the caches at most once per hour however often the cache manager scavenges, then
		/// records the time and bumps the count.
		/// </summary>
		void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args) {
			// Example: last clear at 10:00, a scavenge at 10:30 is ignored, one at 11:01 clears
			// again and moves the mark to 11:01.
			if ((_lastScavengeTime + _scavengeDelta) < DateTime.Now) {
				((IActivatableCache)this).ClearCache();
				_lastScavengeTime = DateTime.Now;
				_scavengeCount++;
			}
		}

		#endregion interface IDataCacheManagerNotification 

		#endregion Methods 

		/// <summary>
		/// Read operations both providers implement; the manager's public methods forward to
		/// whichever implementation currentReadProvider holds, so a new read operation needs a
		/// member here and in both providers.
		/// </summary>
		private interface IReadProvider {
			#region access-articles

			WebArticleStyle GetArticleStyleByName(string name, WebStyleLookupKind lookupKind);
			string[] GetAllDistinctArticleStyleCategoryNames(bool addStandard, WebStyleLookupKind lookupKind);
			bool IsArticleStyleUserSelectable(string styleName, WebStyleLookupKind lookupKind);
			string[] GetAllArticleStyleNames(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind);
			WebArticleStyle[] GetAllArticleStyles(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind);

			#endregion

			#region access-databases

			string[] GetAllDistinctDatabaseStyleCategoryNames(bool addStandard, WebStyleLookupKind lookupKind);
			bool IsDatabaseStyleUserSelectable(string styleName, WebStyleLookupKind lookupKind);
			WebDatabaseStyle GetDatabaseStyleByName(string name, WebStyleLookupKind lookupKind);
			string[] GetAllDatabaseStyleNames(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind);
			WebDatabaseStyle[] GetAllDatabaseStyles(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind);
			#endregion
		}
	}
}
