/*
 * Looks up the article styles and database styles of one web project by name, by page item meta
 * info, by visibility and by category, and answers whether a style is used, user-selectable or
 * counts as a widget. Every provider-backed lookup goes through the private strategy held in
 * _currentReadProvider. The database strategy queries the project's tables on each call and, for
 * Bubble lookups, recurses into the next project of the bubble chain. The memory strategy serves
 * from four lazily filled hash sets, the merged ones adding the widgets project's styles. The
 * manager registers with the host's application cache manager on construction and unregisters on
 * Dispose or finalization. Setting IActivatableCache.IsCacheActive switches the strategy, and
 * ClearCache empties the sets under _cacheLock, the same lock every memory read holds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.LegacyRuntimeBase.Caching;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Databases;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Styles
{
	/// <summary>
	/// Implements IActivatableCache so code holding it through that interface can switch strategies
	/// and clear the sets, and IDataCacheManagerNotification to receive scavenge notices;
	/// WebProject comes from the base class.
	/// </summary>
	public class WebStyleManager : Base.WebManagerBase, IActivatableCache, IDataCacheManagerNotification, IDisposable
	{
		#region Fields

		/// <summary>
		/// Supplies the AppCacheManager used for registering and unregistering, and whose
		/// UseApplicationLevelCaching flag IsCacheActive also requires.
		/// </summary>
		private readonly IAppCacheManagerHolder _host;

		/// <summary>
		/// Starts as the database strategy and is replaced by a new instance, not changed in place,
		/// whenever IsCacheActive is set.
		/// </summary>
		private IReadProvider _currentReadProvider;
		/// <summary>
		/// This project's own article styles, filled on first demand and used by the memory
		/// strategy for DirectOnly and any other non-bubble lookup kind.
		/// </summary>
		private readonly HashSet<WebArticleStyle> _cacheForAllArticleStyles = new HashSet<WebArticleStyle>();
		/// <summary>
		/// This project's article styles plus those of the widgets project, used by the memory
		/// strategy for Bubble lookups.
		/// </summary>
		private readonly HashSet<WebArticleStyle> _cacheForAllArticleStylesMerged = new HashSet<WebArticleStyle>();
		/// <summary>
		/// Database-style counterpart of the project-only article set.
		/// </summary>
		private readonly HashSet<WebDatabaseStyle> _cacheForAllDatabaseStyles = new HashSet<WebDatabaseStyle>();
		/// <summary>
		/// Database-style counterpart of the merged article set.
		/// </summary>
		private readonly HashSet<WebDatabaseStyle> _cacheForAllDatabaseStylesMerged = new HashSet<WebDatabaseStyle>();
		/// <summary>
		/// Guards all four sets: the memory strategy fills and reads them while holding it and
		/// ClearCache empties them while holding it, so a lookup does not see a set another thread
		/// is filling or clearing.
		/// </summary>
		private readonly object _cacheLock = new object();

		/// <summary>
		/// One hour: the minimum gap between two clears triggered by scavenge notices.
		/// </summary>
		private static readonly TimeSpan ScavengeDelta = new TimeSpan(1, 0, 0);
		/// <summary>
		/// Starting at MinValue makes the first scavenge notice always clear, because MinValue plus
		/// one hour is far in the past.
		/// </summary>
		private DateTime _lastScavengeTime = DateTime.MinValue;

		#endregion


		#region Constructors

		/// <summary>
		/// The database strategy is installed before registering, so lookups work from the start
		/// even if caching is never switched on.
		/// </summary>
		public WebStyleManager(IAppCacheManagerHolder host, WebProject webProject)
			: base(webProject)
		{
			_host = host;
			_currentReadProvider = new ReadFromDatabaseProvider(this);

			AppCacheManager.SafeRegisterCache(host, this);
		}

		#endregion


		#region Properties

		/// <summary>
		/// Resource text that the category-name methods add as an extra entry when callers pass
		/// addStandard as true.
		/// </summary>
		public static string StandardCategoryName { get { return Properties.Resources.Str_WebStyleManager_StandardCategoryName; } }
		public static string AllCategoryName { get { return Properties.Resources.Str_WebStyleManager_AllCategoryName; } }

		/// <summary>
		/// Reads true only when the memory strategy is installed and the host's manager has
		/// application-level caching enabled; with that flag off it reads false even right after
		/// being set to true.
		/// </summary>
		bool IActivatableCache.IsCacheActive
		{
			get { return (_currentReadProvider is ReadFromMemoryProvider) && _host.AppCacheManager.UseApplicationLevelCaching; }
			set
			{
				// Switching on installs a fresh memory strategy and then empties the sets, so the
				// first memory lookup reloads them from the database instead of serving styles
				// kept from an earlier active period.
				if(value)
				{
					this._currentReadProvider = new ReadFromMemoryProvider(this);
					((IActivatableCache) this).ClearCache();
				}
				else
				{
					// Switching off only swaps the strategy; the sets keep their contents until
					// the ClearCache that the next switch-on performs.
					this._currentReadProvider = new ReadFromDatabaseProvider(this);
				}
			}
		}

		#endregion


		#region Public methods

		/// <summary>
		/// Empties all four sets so the next memory lookup reloads them. Nothing is cleared, and
		/// the sets keep their contents, when the project is null, not yet loaded, or is itself the
		/// widgets project.
		/// </summary>
		void IActivatableCache.ClearCache()
		{
			if(WebProject != null && WebProject.IsLoaded && !WebProject.IsWidgetWebProject)
			{
				LogCentral.Current.LogInfo(string.Format("Refetching inside '{0}'.", GetType().FullName));
				lock(_cacheLock)
				{
					_cacheForAllArticleStyles.Clear();
					_cacheForAllArticleStylesMerged.Clear();
					_cacheForAllDatabaseStyles.Clear();
					_cacheForAllDatabaseStylesMerged.Clear();
				}
			}
		}

		/// <summary>
		/// Invalidation notices are ignored; the sets are emptied only through ClearCache.
		/// </summary>
		void IDataCacheManagerNotification.OnInvalidatedData(object sender, InvalidatedDataEventArgs args) {}

		/// <summary>
		/// Clears at most once per ScavengeDelta. Example: after a clear at 10:00, a notice at
		/// 10:40 does nothing and one at exactly 11:00 also does nothing because the comparison is
		/// strict, while one at 11:05 clears and records 11:05.
		/// </summary>
		void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args)
		{
			if(_lastScavengeTime + ScavengeDelta < DateTime.Now)
			{
				((IActivatableCache) this).ClearCache();
				// The time is recorded after ClearCache returns, even when ClearCache skipped
				// clearing because the project was not loaded, so the next attempt waits another
				// hour.
				_lastScavengeTime = DateTime.Now;
			}
		}

		/// <summary>
		/// Unregisters from the host's cache manager, then suppresses finalization so the finalizer
		/// does not unregister a second time.
		/// </summary>
		void IDisposable.Dispose()
		{
			doDispose();
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Runs only for managers that were never disposed, and unregisters them during
		/// finalization.
		/// </summary>
		~WebStyleManager()
		{
			doDispose();
		}

		private void doDispose()
		{
			AppCacheManager.SafeUnregisterCache(this._host, this);
		}


		/// <summary>
		/// The current strategy supplies the result. Bubble also searches beyond this project, and
		/// null comes back when no searched project has the name.
		/// </summary>
		public WebArticleStyle GetArticleStyleByName(string name, WebStyleLookupKind lookupKind = WebStyleLookupKind.Bubble)
		{
			return _currentReadProvider.GetArticleStyleByName(name, lookupKind);
		}

		/// <summary>
		/// Same flow as the name lookup, matching the page item meta info instead of the name.
		/// </summary>
		public WebArticleStyle GetArticleStyleByMetaInfo(PageItemMetaInfo metaInfo, WebStyleLookupKind lookupKind = WebStyleLookupKind.Bubble)
		{
			return _currentReadProvider.GetArticleStyleByMetaInfo(metaInfo, lookupKind);
		}

		/// <summary>
		/// The public overload always passes Bubble; the private one forwards a given lookup kind
		/// to the strategy.
		/// </summary>
		public string[] GetAllDistinctArticleStyleCategoryNames(bool addStandard)
		{
			return GetAllDistinctArticleStyleCategoryNames(addStandard, WebStyleLookupKind.Bubble);
		}

		private string[] GetAllDistinctArticleStyleCategoryNames(bool addStandard, WebStyleLookupKind lookupKind)
		{
			return _currentReadProvider.GetAllDistinctArticleStyleCategoryNames(addStandard, lookupKind);
		}

		/// <summary>
		/// Queries the PageItem table directly on each call, whatever strategy is active, counting
		/// items whose Style column equals the name. A null or empty name returns false without
		/// running a query.
		/// </summary>
		public bool IsArticleStyleUsed(string styleName)
		{
			if(string.IsNullOrEmpty(styleName)) return false;

			const string SQL = @"SELECT COUNT(*)
							FROM [PageItem]
							WHERE [Style]=@Style";

			// The scalar comes back as an object and is converted to int; any positive count means
			// the style is used.
			int id = Convert.ToInt32(this.WebProject.DataQuerier.ExecuteValue(
				SQL,
				this.WebProject.DataQuerier.CreateParameterCollection(this.WebProject.DataQuerier.CreateParameter("@Style", styleName)),
				new DataCacheInformation("PageItem")));

			return (id > 0);
		}

		/// <summary>
		/// Always passes Bubble, so a style marked selectable in any searched project counts.
		/// </summary>
		public bool IsArticleStyleUserSelectable(string styleName)
		{
			return IsArticleStyleUserSelectable(styleName, WebStyleLookupKind.Bubble);
		}

		private bool IsArticleStyleUserSelectable(string styleName, WebStyleLookupKind lookupKind)
		{
			return _currentReadProvider.IsArticleStyleUserSelectable(styleName, lookupKind);
		}

		/// <summary>
		/// Forwards both kinds to the strategy; the one-argument overload below fixes the lookup
		/// kind to Bubble.
		/// </summary>
		public string[] GetAllArticleStyleNames(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind)
		{
			return _currentReadProvider.GetAllArticleStyleNames(visibilityKind, lookupKind);
		}

		/// <summary>
		/// Forwards to the strategy, which keeps only styles whose TreatAsWidget flag is set.
		/// </summary>
		public string[] GetAllWidgetArticleStyleNamesThatCountAsWidgets(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind)
		{
			return _currentReadProvider.GetAllWidgetArticleStyleNamesThatCountAsWidgets(visibilityKind, lookupKind);
		}

		public string[] GetAllArticleStyleNames(WebStyleVisibilityKind visibilityKind)
		{
			return GetAllArticleStyleNames(visibilityKind, WebStyleLookupKind.Bubble);
		}

		public WebArticleStyle[] GetAllArticleStyles(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind = WebStyleLookupKind.Bubble)
		{
			return _currentReadProvider.GetAllArticleStyles(visibilityKind, lookupKind);
		}

		/// <summary>
		/// Asks the widgets project's own manager with DirectOnly, so only styles defined in that
		/// project are listed, through whichever strategy that manager has active.
		/// </summary>
		public string[] GetAllWidgetArticleStyleNames()
		{
			WebProject lookupProject = WebProject.WidgetsWebProject;
			return lookupProject.StyleManager.GetAllArticleStyleNames(WebStyleVisibilityKind.All, WebStyleLookupKind.DirectOnly);
		}


		/// <summary>
		/// Throws ApplicationException carrying the resource message with the style name when the
		/// Bubble lookup finds nothing that EmptyHelper accepts; otherwise returns normally.
		/// </summary>
		public void CheckExistsArticleStyle(string articleStyleName)
		{
			WebArticleStyle style = GetArticleStyleByName(articleStyleName, WebStyleLookupKind.Bubble);
			if(EmptyHelper.IsNullOrEmpty(style))
				throw new ApplicationException(string.Format(Properties.Resources.Str_WebStyleManager_ArticleStyleNotFound, articleStyleName));
		}



		/// <summary>
		/// Always passes Bubble; the private overload forwards the given kind to the strategy.
		/// </summary>
		public string[] GetAllDistinctDatabaseStyleCategoryNames(bool addStandard)
		{
			return GetAllDistinctDatabaseStyleCategoryNames(addStandard, WebStyleLookupKind.Bubble);
		}

		private string[] GetAllDistinctDatabaseStyleCategoryNames(bool addStandard, WebStyleLookupKind lookupKind)
		{
			return _currentReadProvider.GetAllDistinctDatabaseStyleCategoryNames(addStandard, lookupKind);
		}


		/// <summary>
		/// Defaults to Bubble, like the other public database-style lookups.
		/// </summary>
		public bool IsDatabaseStyleUserSelectable(string styleName, WebStyleLookupKind lookupKind = WebStyleLookupKind.Bubble)
		{
			return _currentReadProvider.IsDatabaseStyleUserSelectable(styleName, lookupKind);
		}

		/// <summary>
		/// Runs the same PageItem count as IsArticleStyleUsed, with the same shortcut that returns
		/// false for a null or empty name.
		/// </summary>
		public bool IsDatabaseStyleUsed(string styleName)
		{
			if(string.IsNullOrEmpty(styleName)) return false;

			const string SQL = @"SELECT COUNT(*)
						FROM [PageItem]
						WHERE [Style]=@Style";

			int id = Convert.ToInt32(this.WebProject.DataQuerier.ExecuteValue(
				SQL,
				this.WebProject.DataQuerier.CreateParameterCollection(this.WebProject.DataQuerier.CreateParameter("@Style", styleName)),
				new DataCacheInformation("PageItem")));

			return (id > 0);
		}

		/// <summary>
		/// Returns null when no searched project has a database style of that name.
		/// </summary>
		public WebDatabaseStyle GetDatabaseStyleByName(string name, WebStyleLookupKind lookupKind = WebStyleLookupKind.Bubble)
		{
			return _currentReadProvider.GetDatabaseStyleByName(name, lookupKind);
		}

		public string[] GetAllDatabaseStyleNames(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind = WebStyleLookupKind.Bubble)
		{
			return _currentReadProvider.GetAllDatabaseStyleNames(visibilityKind, lookupKind);
		}

		public WebDatabaseStyle[] GetAllDatabaseStyles(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind = WebStyleLookupKind.Bubble)
		{
			return _currentReadProvider.GetAllDatabaseStyles(visibilityKind, lookupKind);
		}
		#endregion


		#region Non-public methods

		/// <summary>
		/// Loads every article style row of this project into new objects, and a null table gives
		/// an empty set. The query orders the rows, but HashSet does not promise to keep that
		/// order.
		/// </summary>
		private IEnumerable<WebArticleStyle> getAllArticleStyles()
		{
			const string SQL = @"SELECT *
				FROM [ArticleStyle] 
				ORDER BY [OrderPosition], [Name]";

			DataTable table = this.WebProject.DataQuerier.ExecuteTable(
				SQL, 
				new DataCacheInformation("ArticleStyle"));

			HashSet<WebArticleStyle> result = new HashSet<WebArticleStyle>();
			if(table != null)
			{
				foreach(DataRow row in table.Rows)
				{
					WebArticleStyle style = new WebArticleStyle(this.WebProject);
					style.Load(row);
					result.Add(style);
				}
			}
			return result;
		}

		/// <summary>
		/// Database-style counterpart of getAllArticleStyles, with the same null-table and ordering
		/// behaviour.
		/// </summary>
		private IEnumerable<WebDatabaseStyle> getAllDatabaseStyles()
		{
			const string SQL = @"SELECT *
				FROM [DatabaseStyle] 
				ORDER BY [OrderPosition], [Name]";

			DataTable table = this.WebProject.DataQuerier.ExecuteTable(
				SQL, 
				new DataCacheInformation("DatabaseStyle"));

			var result = new HashSet<WebDatabaseStyle>();
			if(table != null)
			{
				foreach(DataRow row in table.Rows)
				{
					WebDatabaseStyle style = new WebDatabaseStyle(this.WebProject);
					style.Load(row);
					result.Add(style);
				}
			}
			return result;
		}

		/// <summary>
		/// Bubble selects the merged set, and DirectOnly or any other value selects the
		/// project-only set.
		/// </summary>
		private IEnumerable<WebArticleStyle> getLookupArticleStyleSet(WebStyleLookupKind lookupKind)
		{
			switch(lookupKind)
			{
				case WebStyleLookupKind.Bubble:
					return getCacheForAllArticleStylesMerged();
				default:
					return getCacheForAllArticleStyles();
			}
		}

		/// <summary>
		/// Same selection rule as getLookupArticleStyleSet, applied to the database-style sets.
		/// </summary>
		private IEnumerable<WebDatabaseStyle> GetLookupDatabaseStyleSet(WebStyleLookupKind lookupKind)
		{
			switch(lookupKind)
			{
				case WebStyleLookupKind.Bubble:
					return getCacheForAllDatabaseStylesMerged();
				default:
					return getCacheForAllDatabaseStyles();
			}
		}


		/// <summary>
		/// Loads from the database only while the set is empty. If the table has no rows, the set
		/// stays empty and every call queries again. Every caller holds _cacheLock.
		/// </summary>
		private IEnumerable<WebArticleStyle> getCacheForAllArticleStyles()
		{
			if(_cacheForAllArticleStyles.Count<=0)
				_cacheForAllArticleStyles.UnionWith(getAllArticleStyles());
			return _cacheForAllArticleStyles;
		}

		private IEnumerable<WebArticleStyle> getCacheForAllArticleStylesMerged()
		{
			// The merged set is filled once, on the first call that finds it empty. This project's
			// styles are added first and the widgets project's styles second, so a lookup by name
			// finds this project's style first, as the database provider does. Because
			// HashSet.UnionWith never replaces an element it already holds, an entry that counts
			// as equal to one already present keeps this project's instance. Equality is
			// decided by WebArticleStyle's own Equals and GetHashCode.
			if(_cacheForAllArticleStylesMerged.Count <= 0)
			{
				WebProject widgetsWebProject = this.WebProject.WidgetsWebProject;
				_cacheForAllArticleStylesMerged.UnionWith(getCacheForAllArticleStyles());
				// The widgets project's rows are read fresh through its getAllArticleStyles on
				// each fill, not taken from that manager's own sets.
				_cacheForAllArticleStylesMerged.UnionWith(widgetsWebProject.StyleManager.getAllArticleStyles());
			}
			return _cacheForAllArticleStylesMerged;
		}

		/// <summary>
		/// Same lazy fill as getCacheForAllArticleStyles, and it also stays empty and re-queries
		/// when the table has no rows.
		/// </summary>
		private IEnumerable<WebDatabaseStyle> getCacheForAllDatabaseStyles()
		{
			if(_cacheForAllDatabaseStyles.Count<=0)
				_cacheForAllDatabaseStyles.UnionWith(getAllDatabaseStyles());
			return _cacheForAllDatabaseStyles;
		}

		/// <summary>
		/// Mirrors the article merge: this project's styles go in first, then the widgets
		/// project's, read through its getAllDatabaseStyles, which queries that project's table
		/// rather than using its sets.
		/// </summary>
		private IEnumerable<WebDatabaseStyle> getCacheForAllDatabaseStylesMerged()
		{
			if(_cacheForAllDatabaseStylesMerged.Count <= 0)
			{
				WebProject widgetsWebProject = this.WebProject.WidgetsWebProject;
				_cacheForAllDatabaseStylesMerged.UnionWith(getCacheForAllDatabaseStyles());
				_cacheForAllDatabaseStylesMerged.UnionWith(widgetsWebProject.StyleManager.getAllDatabaseStyles());
			}
			return _cacheForAllDatabaseStylesMerged;
		}

		
		/// <summary>
		/// If in doubt, if anything goes wrong, will return false and not throw exceptions anywhere.
		/// </summary>
		/// <param name="styleName"></param>
		/// <returns></returns>
		public bool IsWidgetStyle(string styleName)
		{
			if(string.IsNullOrEmpty(styleName)) return false;

			// Article styles are checked first, so a name that exists both as an article style and
			// as a database style is answered from the article style.
			WebArticleStyle articleStyle = GetArticleStyleByName(styleName, WebStyleLookupKind.Bubble);
			if(articleStyle != null)
				return articleStyle.TreatAsWidget;

			// Reached only when no article style has the name; when neither kind exists, the
			// method returns false.
			WebDatabaseStyle databaseStyle = GetDatabaseStyleByName(styleName, WebStyleLookupKind.Bubble);
			if(databaseStyle != null)
				return databaseStyle.TreatAsWidget;

			return false;
		}

		#endregion



		/// <summary>
		/// Basic define of the interface underlying the different strategies of style retrieval from different sources.
		/// </summary>
		private interface IReadProvider
		{
			/// <summary>
			/// Every member takes a lookup kind. DirectOnly limits the search to this project; for
			/// Bubble, the database strategy walks the bubble chain and the memory strategy uses
			/// the merged sets.
			/// </summary>
			WebArticleStyle GetArticleStyleByName(string name, WebStyleLookupKind lookupKind);
			WebArticleStyle GetArticleStyleByMetaInfo(PageItemMetaInfo metaInfo, WebStyleLookupKind lookupKind);
			string[] GetAllDistinctArticleStyleCategoryNames(bool addStandard, WebStyleLookupKind lookupKind);
			bool IsArticleStyleUserSelectable(string styleName, WebStyleLookupKind lookupKind);
			string[] GetAllArticleStyleNames(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind);
			string[] GetAllWidgetArticleStyleNamesThatCountAsWidgets(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind);
			WebArticleStyle[] GetAllArticleStyles(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind);

			string[] GetAllDistinctDatabaseStyleCategoryNames(bool addStandard, WebStyleLookupKind lookupKind);
			bool IsDatabaseStyleUserSelectable(string styleName, WebStyleLookupKind lookupKind);
			WebDatabaseStyle GetDatabaseStyleByName(string name, WebStyleLookupKind lookupKind);
			string[] GetAllDatabaseStyleNames(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind);
			WebDatabaseStyle[] GetAllDatabaseStyles(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind);
		}


		/// <summary>
		/// Strategy of caching all styles retrieved by database.
		/// </summary>
		private sealed class ReadFromDatabaseProvider : IReadProvider
		{
			/// <summary>
			/// The owning manager, whose WebProject and DataQuerier supply every query.
			/// </summary>
			private readonly WebStyleManager _manager;

			public ReadFromDatabaseProvider(WebStyleManager manager)
			{
				_manager = manager;
			}

			/// <summary>
			/// Reads one row by name. Example: if project A lacks 'Teaser' and the next project B
			/// in its chain has it, Bubble returns B's style; if B lacks it too, the search
			/// continues until GetNextWebProjectInBubbleChain returns null, and the result is null.
			/// </summary>
			public WebArticleStyle GetArticleStyleByName(string name, WebStyleLookupKind lookupKind)
			{
				const string SQL = @"SELECT *
						FROM [ArticleStyle]
						WHERE [Name]=@Style";

				DataRow row = this._manager.WebProject.DataQuerier.ExecuteRow(
					SQL,
					this._manager.WebProject.DataQuerier.CreateParameterCollection(this._manager.WebProject.DataQuerier.CreateParameter("@Style", name)),
					new DataCacheInformation("ArticleStyle"));
		
				if(row == null) // Not found in current project?
				{
					switch(lookupKind)
					{
						case WebStyleLookupKind.DirectOnly:
							return null;
						case WebStyleLookupKind.Bubble:
							// The recursion goes through the next project's StyleManager, so that
							// project's active strategy answers, and it may be the memory
							// strategy.
							WebProject nextProject = this._manager.WebProject.GetNextWebProjectInBubbleChain();
							if(nextProject != null)
							{
								WebArticleStyle style = nextProject.StyleManager.GetArticleStyleByName(name, lookupKind);
								if(style != null)
									return style;
							}
							return null;
						default:
							return null;
					}
				}
				else
				{
					// A new object is built and loaded on each call, so two lookups of the same
					// name return different instances.
					WebArticleStyle style = new WebArticleStyle(this._manager.WebProject);
					style.Load(row);
					return style;
				}
			}

			/// <summary>
			/// metaInfo must not be null, because its ToString supplies the value compared with the
			/// PageItemMetaInfo column. The Bubble fallback works as in GetArticleStyleByName.
			/// </summary>
			public WebArticleStyle GetArticleStyleByMetaInfo(PageItemMetaInfo metaInfo, WebStyleLookupKind lookupKind)
			{
				const string SQL = @"SELECT *
						FROM [ArticleStyle]
						WHERE [PageItemMetaInfo]=@Style";

				DataRow row = this._manager.WebProject.DataQuerier.ExecuteRow(
					SQL,
					this._manager.WebProject.DataQuerier.CreateParameterCollection(this._manager.WebProject.DataQuerier.CreateParameter("@Style", metaInfo.ToString())),
					new DataCacheInformation("ArticleStyle"));
		
				if(row == null) // Not found in current project?
				{
					switch(lookupKind)
					{
						case WebStyleLookupKind.DirectOnly:
							return null;
						case WebStyleLookupKind.Bubble:
							WebProject nextProject = this._manager.WebProject.GetNextWebProjectInBubbleChain();
							if(nextProject != null)
							{
								WebArticleStyle style = nextProject.StyleManager.GetArticleStyleByMetaInfo(metaInfo, lookupKind);
								if(style != null)
									return style;
							}
							return null;
						default:
							return null;
					}
				}
				else
				{
					WebArticleStyle style = new WebArticleStyle(this._manager.WebProject);
					style.Load(row);
					return style;
				}
			}

			/// <summary>
			/// Collects this project's non-empty CategoryName values and, for Bubble, those of the
			/// whole chain, then sorts with the default string comparison. Each level adds the
			/// standard name when asked, and the set keeps a single copy.
			/// </summary>
			public string[] GetAllDistinctArticleStyleCategoryNames(bool addStandard, WebStyleLookupKind lookupKind)
			{
				var result = new HashSet<string>();
				if(addStandard)
					result.Add(StandardCategoryName);

				const string SQL = @"SELECT DISTINCT [CategoryName]
							FROM [ArticleStyle] 
							WHERE [CategoryName] IS NOT NULL AND [CategoryName]<>''
							ORDER BY [CategoryName]";

				result.UnionWith(Base.WebObjectBase.LoadSimpleArrayFromTable<string>(this._manager.WebProject.DataQuerier.ExecuteTable(
					SQL,
					new DataCacheInformation("ArticleStyle"))));

				switch(lookupKind)
				{
					case WebStyleLookupKind.DirectOnly:
						break;
					case WebStyleLookupKind.Bubble:
						WebProject nextProject = this._manager.WebProject.GetNextWebProjectInBubbleChain();
						if(nextProject != null)
						{
							result.UnionWith(nextProject.StyleManager.GetAllDistinctArticleStyleCategoryNames(addStandard, lookupKind));
						}
						break;
					default:
						break;
				}

				var resultList = result.ToList();
				resultList.Sort();
				return resultList.ToArray();
			}

			/// <summary>
			/// Counts rows with the name that are flagged user-selectable. A hit returns true at
			/// once; otherwise Bubble hands the whole answer to the next project, so the result is
			/// true if any project in the chain marks the style selectable.
			/// </summary>
			public bool IsArticleStyleUserSelectable(string styleName, WebStyleLookupKind lookupKind)
			{
				const string SQL = @"SELECT COUNT(*)
						FROM [ArticleStyle]
						WHERE [Name]=@Style AND [IsUserSelectable]=$(true)";

				int id = Convert.ToInt32(this._manager.WebProject.DataQuerier.ExecuteValue(
					SQL,
					this._manager.WebProject.DataQuerier.CreateParameterCollection(this._manager.WebProject.DataQuerier.CreateParameter("@Style", styleName)),
					new DataCacheInformation("ArticleStyle")));

				bool result = (id > 0);
				if(result)
					return true;

				switch(lookupKind)
				{
					case WebStyleLookupKind.DirectOnly:
						break;
					case WebStyleLookupKind.Bubble:
						WebProject nextProject = this._manager.WebProject.GetNextWebProjectInBubbleChain();
						if(nextProject != null)
						{
							return nextProject.StyleManager.IsArticleStyleUserSelectable(styleName, lookupKind);
						}
						break;
					default:
						break;
				}
				return false;
			}

			/// <summary>
			/// Reuses this provider's GetAllArticleStyles, with its visibility filter and bubble
			/// walk, and keeps the names of styles whose TreatAsWidget flag is set.
			/// </summary>
			public string[] GetAllWidgetArticleStyleNamesThatCountAsWidgets(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind)
			{
				WebArticleStyle[] allStyles = GetAllArticleStyles(visibilityKind, lookupKind);
				HashSet<string> result = new HashSet<string>();

				if(allStyles != null && allStyles.Length > 0)
				{
					foreach(WebArticleStyle style in allStyles)
					{
						if(style.TreatAsWidget)
						{
							result.Add(style.Name);
						}
					}
				}
				return result.ToArray();
			}

            /// <summary>
            /// All skips the filter; any other kind is compared with the Type column as its integer
            /// value. Names from the chain are merged with case-sensitive string equality, so
            /// 'Teaser' and 'teaser' from two projects both appear.
            /// </summary>
            public string[] GetAllArticleStyleNames(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind)
            {
                HashSet<string> result;
                if (visibilityKind == WebStyleVisibilityKind.All)
                {
                    const string SQL = @"SELECT [Name]
								FROM [ArticleStyle]
								ORDER BY [OrderPosition], [Name]";
                    result = new HashSet<string>(Base.WebObjectBase.LoadSimpleArrayFromTable<string>(this._manager.WebProject.DataQuerier.ExecuteTable(
                        SQL,
                        this._manager.WebProject.DataQuerier.CreateParameterCollection(),
                        new DataCacheInformation("ArticleStyle"))));
                }
                else
                {
                    const string SQL = @"SELECT [Name]
								FROM [ArticleStyle]
								WHERE [Type]=@Type
								ORDER BY [OrderPosition], [Name]";
                    result = new HashSet<string>(Base.WebObjectBase.LoadSimpleArrayFromTable<string>(this._manager.WebProject.DataQuerier.ExecuteTable(
                        SQL,
                        this._manager.WebProject.DataQuerier.CreateParameterCollection(this._manager.WebProject.DataQuerier.CreateParameter("@Type", (int)visibilityKind)),
                        new DataCacheInformation("ArticleStyle"))));
                }

                switch (lookupKind)
                {
                    case WebStyleLookupKind.DirectOnly:
                        break;
                    case WebStyleLookupKind.Bubble:
                        WebProject nextProject = this._manager.WebProject.GetNextWebProjectInBubbleChain();
                        if (nextProject != null)
                        {
                            result.UnionWith(nextProject.StyleManager.GetAllArticleStyleNames(visibilityKind, lookupKind));
                        }
                        break;
                    default:
                        break;
                }

                return result.ToArray();
            }

			/// <summary>
			/// Same filtering and bubble walk as GetAllArticleStyleNames, but returns loaded
			/// objects. Whether a later project's style is dropped as a duplicate depends on
			/// WebArticleStyle equality, and an element already in the set is kept.
			/// </summary>
			public WebArticleStyle[] GetAllArticleStyles(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind)
			{
				DataTable table;
				if(visibilityKind == WebStyleVisibilityKind.All)
				{
					const string SQL = @"SELECT *
						FROM [ArticleStyle]
						ORDER BY [OrderPosition], [Name]";

					table = this._manager.WebProject.DataQuerier.ExecuteTable(
						SQL,
						this._manager.WebProject.DataQuerier.CreateParameterCollection(),
						new DataCacheInformation("ArticleStyle"));
				}
				else
				{
					const string SQL = @"SELECT *
						FROM [ArticleStyle]
						WHERE [Type]=@Type
						ORDER BY [OrderPosition], [Name]";

					table = this._manager.WebProject.DataQuerier.ExecuteTable(
						SQL,
						this._manager.WebProject.DataQuerier.CreateParameterCollection(this._manager.WebProject.DataQuerier.CreateParameter("@Type", (int)visibilityKind)),
						new DataCacheInformation("ArticleStyle"));
				}


				HashSet<WebArticleStyle> result = new HashSet<WebArticleStyle>();
				if(table != null)
				{
					foreach(DataRow row in table.Rows)
					{
						WebArticleStyle style = new WebArticleStyle(this._manager.WebProject);
						style.Load(row);
						result.Add(style);
					}
				}

				switch(lookupKind)
				{
					case WebStyleLookupKind.DirectOnly:
						break;
					case WebStyleLookupKind.Bubble:
						WebProject nextProject = this._manager.WebProject.GetNextWebProjectInBubbleChain();
						if(nextProject != null)
						{
							result.UnionWith(nextProject.StyleManager.GetAllArticleStyles(visibilityKind, lookupKind));
						}
						break;
					default:
						break;
				}

				return result.ToArray();
			}


			/// <summary>
			/// Database-style counterpart of the article category query: it reads the DatabaseStyle
			/// table and applies the same standard-name, bubble and sorting rules.
			/// </summary>
			public string[] GetAllDistinctDatabaseStyleCategoryNames(bool addStandard, WebStyleLookupKind lookupKind)
			{
				var result = new HashSet<string>();
				if(addStandard)
					result.Add(StandardCategoryName);

				const string SQL = @"SELECT DISTINCT [CategoryName]
							FROM [DatabaseStyle] 
							WHERE [CategoryName] IS NOT NULL AND [CategoryName]<>''
							ORDER BY [CategoryName]";

				result.UnionWith(Base.WebObjectBase.LoadSimpleArrayFromTable<string>(this._manager.WebProject.DataQuerier.ExecuteTable(
					SQL,
					new DataCacheInformation("DatabaseStyle"))));

				switch(lookupKind)
				{
					case WebStyleLookupKind.DirectOnly:
						break;
					case WebStyleLookupKind.Bubble:
						WebProject nextProject = this._manager.WebProject.GetNextWebProjectInBubbleChain();
						if(nextProject != null)
						{
							result.UnionWith(nextProject.StyleManager.GetAllDistinctDatabaseStyleCategoryNames(addStandard, lookupKind));
						}
						break;
					default:
						break;
				}

				var resultList = result.ToList();
				resultList.Sort();
				return resultList.ToArray();
			}

			/// <summary>
			/// Same count-then-bubble logic as IsArticleStyleUserSelectable, applied to the
			/// DatabaseStyle table.
			/// </summary>
			public bool IsDatabaseStyleUserSelectable(string styleName, WebStyleLookupKind lookupKind)
			{
				const string SQL = @"SELECT COUNT(*)
						FROM [DatabaseStyle]
						WHERE [Name]=@Style AND [IsUserSelectable]=$(true)";

				int id = Convert.ToInt32(this._manager.WebProject.DataQuerier.ExecuteValue(
					SQL,
					this._manager.WebProject.DataQuerier.CreateParameterCollection(this._manager.WebProject.DataQuerier.CreateParameter("@Style", styleName)),
					new DataCacheInformation("DatabaseStyle")));

				bool result = (id > 0);
				if(result)
					return true;

				switch(lookupKind)
				{
					case WebStyleLookupKind.DirectOnly:
						break;
					case WebStyleLookupKind.Bubble:
						WebProject nextProject = this._manager.WebProject.GetNextWebProjectInBubbleChain();
						if(nextProject != null)
						{
							return nextProject.StyleManager.IsDatabaseStyleUserSelectable(styleName, lookupKind);
						}
						break;
					default:
						break;
				}
				return false;
			}


			/// <summary>
			/// Same row lookup and bubble fallback as GetArticleStyleByName, building a new
			/// WebDatabaseStyle on each hit.
			/// </summary>
			public WebDatabaseStyle GetDatabaseStyleByName(string name, WebStyleLookupKind lookupKind)
			{
				const string SQL = @"SELECT *
						FROM [DatabaseStyle]
						WHERE [Name]=@Style";

				DataRow row = this._manager.WebProject.DataQuerier.ExecuteRow(
					SQL,
					this._manager.WebProject.DataQuerier.CreateParameterCollection(this._manager.WebProject.DataQuerier.CreateParameter("@Style", name)),
					new DataCacheInformation("DatabaseStyle"));
		
				if(row == null) // Not found in current project?
				{
					switch(lookupKind)
					{
						case WebStyleLookupKind.DirectOnly:
							return null;
						case WebStyleLookupKind.Bubble:
							WebProject nextProject = this._manager.WebProject.GetNextWebProjectInBubbleChain();
							if(nextProject != null)
							{
								WebDatabaseStyle style = nextProject.StyleManager.GetDatabaseStyleByName(name, lookupKind);
								if(style != null)
									return style;
							}
							return null;
						default:
							return null;
					}
				}
				else
				{
					WebDatabaseStyle style = new WebDatabaseStyle(this._manager.WebProject);
					style.Load(row);
					return style;
				}
			}


			/// <summary>
			/// Same visibility filter and case-sensitive merge of chain names as
			/// GetAllArticleStyleNames.
			/// </summary>
			public string[] GetAllDatabaseStyleNames(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind)
			{
				HashSet<string> result;
				if(visibilityKind == WebStyleVisibilityKind.All)
				{
					const string SQL = @"SELECT [Name]
								FROM [DatabaseStyle]
								ORDER BY [OrderPosition], [Name]";

					result = new HashSet<string>(Base.WebObjectBase.LoadSimpleArrayFromTable<string>(this._manager.WebProject.DataQuerier.ExecuteTable(
						SQL,
						this._manager.WebProject.DataQuerier.CreateParameterCollection(),
						new DataCacheInformation("DatabaseStyle"))));
				}
				else
				{
					const string SQL = @"SELECT [Name]
								FROM [DatabaseStyle]
								WHERE [Type]=@Type
								ORDER BY [OrderPosition], [Name]";

					result = new HashSet<string>(Base.WebObjectBase.LoadSimpleArrayFromTable<string>(this._manager.WebProject.DataQuerier.ExecuteTable(
						SQL,
						this._manager.WebProject.DataQuerier.CreateParameterCollection(this._manager.WebProject.DataQuerier.CreateParameter("@Type", (int)visibilityKind)),
						new DataCacheInformation("DatabaseStyle"))));
				}

				switch(lookupKind)
				{
					case WebStyleLookupKind.DirectOnly:
						break;
					case WebStyleLookupKind.Bubble:
						WebProject nextProject = this._manager.WebProject.GetNextWebProjectInBubbleChain();
						if(nextProject != null)
						{
							result.UnionWith(nextProject.StyleManager.GetAllDatabaseStyleNames(visibilityKind, lookupKind));
						}
						break;
					default:
						break;
				}
				return result.ToArray();
			}

			/// <summary>
			/// Same visibility filter, loading and bubble merge as GetAllArticleStyles, for
			/// database styles.
			/// </summary>
			public WebDatabaseStyle[] GetAllDatabaseStyles(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind)
			{
				DataTable table;
				if(visibilityKind == WebStyleVisibilityKind.All)
				{
					const string SQL = @"SELECT *
						FROM [DatabaseStyle]
						ORDER BY [OrderPosition], [Name]";

					table = this._manager.WebProject.DataQuerier.ExecuteTable(
						SQL,
						this._manager.WebProject.DataQuerier.CreateParameterCollection(),
						new DataCacheInformation("DatabaseStyle"));
				}
				else
				{
					const string SQL = @"SELECT *
						FROM [DatabaseStyle]
						WHERE [Type]=@Type
						ORDER BY [OrderPosition], [Name]";

					table = this._manager.WebProject.DataQuerier.ExecuteTable(
						SQL,
						this._manager.WebProject.DataQuerier.CreateParameterCollection(this._manager.WebProject.DataQuerier.CreateParameter("@Type", (int)visibilityKind)),
						new DataCacheInformation("DatabaseStyle"));
				}


				HashSet<WebDatabaseStyle> result = new HashSet<WebDatabaseStyle>();
				if(table != null)
				{
					foreach(DataRow row in table.Rows)
					{
						WebDatabaseStyle style = new WebDatabaseStyle(this._manager.WebProject);
						style.Load(row);
						result.Add(style);
					}
				}

				switch(lookupKind)
				{
					case WebStyleLookupKind.DirectOnly:
						break;
					case WebStyleLookupKind.Bubble:
						WebProject nextProject = this._manager.WebProject.GetNextWebProjectInBubbleChain();
						if(nextProject != null)
						{
							result.UnionWith(nextProject.StyleManager.GetAllDatabaseStyles(visibilityKind, lookupKind));
						}
						break;
					default:
						break;
				}

				return result.ToArray();
			}

		}

		/// <summary>
		/// Strategy of caching all styles retrieved by memory cache, which will delegate to database if no cache hit was possible.
		/// </summary>
		private sealed class ReadFromMemoryProvider : IReadProvider
		{
			/// <summary>
			/// The owning manager, whose sets, lock and lookup-set selectors every method here
			/// uses.
			/// </summary>
			private readonly WebStyleManager _manager;

			public ReadFromMemoryProvider(WebStyleManager manager)
			{
				_manager = manager;
			}

			/// <summary>
			/// Names are compared ordinally, ignoring case, so 'teaser' finds 'Teaser'. When two
			/// entries match, the set's enumeration order decides which one is returned.
			/// </summary>
			public WebArticleStyle GetArticleStyleByName(string name, WebStyleLookupKind lookupKind)
			{
				lock(this._manager._cacheLock)
				{
					return this._manager.getLookupArticleStyleSet(lookupKind).
						FirstOrDefault(item => string.Compare(item.Name, name, StringComparison.OrdinalIgnoreCase)==0);
				}
			}

			/// <summary>
			/// Matches with == on PageItemMetaInfo. Here Bubble searches the merged set of this
			/// project and the widgets project, not a bubble chain of further projects.
			/// </summary>
			public WebArticleStyle GetArticleStyleByMetaInfo(PageItemMetaInfo metaInfo, WebStyleLookupKind lookupKind)
			{
				lock(this._manager._cacheLock)
				{
					return this._manager.getLookupArticleStyleSet(lookupKind).
						FirstOrDefault(item => item.PageItemMetaInfo==metaInfo);
				}
			}

			/// <summary>
			/// Like the database provider, this adds the standard category on request and sorts. It
			/// collects ChildCategoryInternalName values rather than the [CategoryName] column the
			/// database provider reads.
			/// </summary>
			public string[] GetAllDistinctArticleStyleCategoryNames(bool addStandard, WebStyleLookupKind lookupKind)
			{
				HashSet<string> result = new HashSet<string>();
				if(addStandard)
					result.Add(StandardCategoryName);

				lock(this._manager._cacheLock)
				{
					foreach(WebArticleStyle style in this._manager.getLookupArticleStyleSet(lookupKind))
					{
						if(!string.IsNullOrEmpty(style.ChildCategoryInternalName))
						{
							result.Add(style.ChildCategoryInternalName);
						}
					}
				}
				// OrderBy uses the default string comparer, so ordering matches the database
				// strategy's List.Sort.
				return result.OrderBy(name => name).ToArray();
			}


			/// <summary>
			/// True when some style in the selected set matches the name, ignoring case, and has
			/// IsUserSelectable set.
			/// </summary>
			public bool IsArticleStyleUserSelectable(string name, WebStyleLookupKind lookupKind)
			{
				lock(this._manager._cacheLock)
				{
					return this._manager.getLookupArticleStyleSet(lookupKind).
						FirstOrDefault(item => item.IsUserSelectable && (string.Compare(item.Name, name, StringComparison.OrdinalIgnoreCase)==0))!=null;
				}
			}

            /// <summary>
            /// Filters on each style's VisibilityKind property, where the database strategy filters
            /// on the Type column. The names are collected with case-sensitive equality.
            /// </summary>
            public string[] GetAllArticleStyleNames(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind)
            {
                HashSet<string> result = new HashSet<string>();

                lock (this._manager._cacheLock)
                {
                    foreach (WebArticleStyle style in this._manager.getLookupArticleStyleSet(lookupKind))
                    {
                        if (visibilityKind == WebStyleVisibilityKind.All || style.VisibilityKind == visibilityKind)
                        {
                            result.Add(style.Name);
                        }
                    }
                }
                return result.ToArray();
            }

			/// <summary>
			/// Applies the same visibility filter as GetAllArticleStyleNames, then keeps only
			/// styles whose TreatAsWidget flag is set.
			/// </summary>
			public string[] GetAllWidgetArticleStyleNamesThatCountAsWidgets(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind)
			{
				HashSet<string> result = new HashSet<string>();

				lock(this._manager._cacheLock)
				{
					foreach(WebArticleStyle style in this._manager.getLookupArticleStyleSet(lookupKind))
					{
						if(visibilityKind == WebStyleVisibilityKind.All || style.VisibilityKind == visibilityKind)
						{
							if(style.TreatAsWidget)
							{
								result.Add(style.Name);
							}
						}
					}
				}
				return result.ToArray();
			}

            /// <summary>
            /// The array holds the cached instances themselves, so changes made to them are seen by
            /// later memory lookups until the sets are cleared.
            /// </summary>
            public WebArticleStyle[] GetAllArticleStyles(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind)
            {
                HashSet<WebArticleStyle> result = new HashSet<WebArticleStyle>();

                lock (this._manager._cacheLock)
                {
                    foreach (WebArticleStyle style in this._manager.getLookupArticleStyleSet(lookupKind))
                    {
                        if (visibilityKind == WebStyleVisibilityKind.All || style.VisibilityKind == visibilityKind)
                        {
                            result.Add(style);
                        }
                    }
                }
                return result.ToArray();
            }

			/// <summary>
			/// As with article categories, the standard category is added on request and the result
			/// is sorted.
			/// </summary>
			public string[] GetAllDistinctDatabaseStyleCategoryNames(bool addStandard, WebStyleLookupKind lookupKind)
			{
				// Collects ChildCategoryInternalName values from the selected database-style set,
				// skipping null or empty ones.
				HashSet<string> result = new HashSet<string>();
				if(addStandard)
					result.Add(StandardCategoryName);

				lock(this._manager._cacheLock)
				{
					foreach(WebDatabaseStyle style in this._manager.GetLookupDatabaseStyleSet(lookupKind))
					{
						if(!string.IsNullOrEmpty(style.ChildCategoryInternalName))
						{
							result.Add(style.ChildCategoryInternalName);
						}
					}
				}
				return result.OrderBy(name => name).ToArray();
			}


			/// <summary>
			/// Same matching rule as IsArticleStyleUserSelectable, over the database-style set.
			/// </summary>
			public bool IsDatabaseStyleUserSelectable(string name, WebStyleLookupKind lookupKind)
			{
				lock(this._manager._cacheLock)
				{
					return this._manager.GetLookupDatabaseStyleSet(lookupKind).
						FirstOrDefault(item => item.IsUserSelectable && (string.Compare(item.Name, name, StringComparison.OrdinalIgnoreCase)==0))!=null;
				}
			}


			/// <summary>
			/// Case-insensitive ordinal name match over the selected database-style set; returns
			/// null when nothing matches.
			/// </summary>
			public WebDatabaseStyle GetDatabaseStyleByName(string name, WebStyleLookupKind lookupKind)
			{
				lock(this._manager._cacheLock)
				{
					return this._manager.GetLookupDatabaseStyleSet(lookupKind).
						FirstOrDefault(item => string.Compare(item.Name, name, StringComparison.OrdinalIgnoreCase)==0);
				}
			}


			/// <summary>
			/// Same in-memory visibility filter as GetAllArticleStyleNames, over the database-style
			/// set.
			/// </summary>
			public string[] GetAllDatabaseStyleNames(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind)
			{
				HashSet<string> result = new HashSet<string>();

				lock(this._manager._cacheLock)
				{
					foreach(WebDatabaseStyle style in this._manager.GetLookupDatabaseStyleSet(lookupKind))
					{
						if(visibilityKind == WebStyleVisibilityKind.All || style.VisibilityKind == visibilityKind)
						{
							result.Add(style.Name);
						}
					}
				}
				return result.ToArray();
			}

			/// <summary>
			/// Like GetAllArticleStyles here, this returns the cached database-style instances
			/// themselves.
			/// </summary>
			public WebDatabaseStyle[] GetAllDatabaseStyles(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind)
			{
				HashSet<WebDatabaseStyle> result = new HashSet<WebDatabaseStyle>();

				lock(this._manager._cacheLock)
				{
					foreach(WebDatabaseStyle style in this._manager.GetLookupDatabaseStyleSet(lookupKind))
					{
						if(visibilityKind == WebStyleVisibilityKind.All || style.VisibilityKind == visibilityKind)
						{
							result.Add(style);
						}
					}
				}
				return result.ToArray();
			}
		}
	}
}
