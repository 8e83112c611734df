/*
 * Answers a project's article and database style lookups, mostly defaulting to Bubble lookup, by
 * handing each read to whichever IReadProvider is current. The provider starts as the database
 * reader and is replaced when IActivatableCache.IsCacheActive is set. The constructor registers
 * the manager through AppCacheManager, and Dispose or the finalizer unregisters it. Four style
 * sets, filled on first use, hold this project's own styles and those merged with the widget
 * project. ClearCache empties them under a lock, either when caching is switched on or, at most
 * once an hour, when the data cache reports a scavenge. The usage checks and the widget name list
 * query directly, without going through the provider.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Databases;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Styles
{
	public partial class WebStyleManager : WebManagerBase, IActivatableCache, IDataCacheManagerNotification, IDisposable
	{
		/// <summary>
		/// Supplies the AppCacheManager that IsCacheActive reads, and is the holder passed when
		/// registering and unregistering.
		/// </summary>
		private readonly IAppCacheManagerHolder _host;
		/// <summary>
		/// Target of every provider-backed lookup. It is replaced rather than changed when caching
		/// is toggled, so a call already in progress keeps the provider it started with.
		/// </summary>
		private IReadProvider _currentReadProvider;
		/// <summary>
		/// Own-project and merged sets. An empty set counts as not yet filled, so after ClearCache
		/// each set is filled again on its next read.
		/// </summary>
		private readonly HashSet<WebArticleStyle> _cacheForAllArticleStyles = new HashSet<WebArticleStyle>();
		private readonly HashSet<WebArticleStyle> _cacheForAllArticleStylesMerged = new HashSet<WebArticleStyle>();
		private readonly HashSet<WebDatabaseStyle> _cacheForAllDatabaseStyles = new HashSet<WebDatabaseStyle>();
		private readonly HashSet<WebDatabaseStyle> _cacheForAllDatabaseStylesMerged = new HashSet<WebDatabaseStyle>();
		/// <summary>
		/// Taken in ClearCache around the four Clear calls.
		/// </summary>
		private readonly object _cacheLock = new object();
		/// <summary>
		/// MinValue makes the first scavenge notification clear the caches.
		/// </summary>
		private DateTime _lastScavengeTime = DateTime.MinValue;

		/// <summary>
		/// Resource text that is added to category lists when addStandard is true.
		/// </summary>
		public static string StandardCategoryName { get { return Properties.Resources.Str_WebStyleManager_StandardCategoryName; } }
		public static string AllCategoryName { get { return Properties.Resources.Str_WebStyleManager_AllCategoryName; } }

		/// <summary>
		/// Starts on the database provider, so lookups work before any cache activation. The
		/// registration here is balanced by the unregister in doDispose.
		/// </summary>
		public WebStyleManager(IAppCacheManagerHolder host, WebProject webProject)
			: base(webProject)
		{
			this._host = host;
			this._currentReadProvider = new ReadFromDatabaseProvider(this);
			AppCacheManager.SafeRegisterCache(host, this);
		}

		#region IActivatableCache メンバ

		bool IActivatableCache.IsCacheActive
		{
			// Reports true only when the memory provider is installed and the host's cache manager
			// also has application-level caching on; either one alone gives false.
			get { return this._currentReadProvider is ReadFromMemoryProvider && this._host.AppCacheManager.UseApplicationLevelCaching; }
			set
			{
				if (value == true)
				{
					// Clearing right after the swap drops any styles left in the sets from before,
					// so they are filled again on next use, unless ClearCache skips this project.
					this._currentReadProvider = new ReadFromMemoryProvider(this);
					((IActivatableCache)this).ClearCache();
				}
				else
				{
					// Switching off does not clear the sets; they keep their contents until the
					// next ClearCache that applies.
					this._currentReadProvider = new ReadFromDatabaseProvider(this);
				}
			}
		}

		/// <summary>
		/// Does nothing for a missing, unloaded or widget project, so a widget project's sets are
		/// not emptied here. Otherwise it logs and empties all four sets under _cacheLock, so the
		/// own and merged sets are reset together.
		/// </summary>
		void IActivatableCache.ClearCache()
		{
			if (this.WebProject != null && this.WebProject.IsLoaded == true && this.WebProject.IsWidgetWebProject == false)
			{
				LogCentral.Current.LogInfo(string.Format("Refetching inside '{0}'.", this.GetType().FullName));

				lock (this._cacheLock)
				{
					this._cacheForAllArticleStyles.Clear();
					this._cacheForAllArticleStylesMerged.Clear();

					this._cacheForAllDatabaseStyles.Clear();
					this._cacheForAllDatabaseStylesMerged.Clear();
				}
			}
		}

		#endregion

		#region IDataCacheManagerNotification メンバ

		/// <summary>
		/// Invalidation notices are ignored here; the sets are reset through ClearCache instead.
		/// </summary>
		void IDataCacheManagerNotification.OnInvalidatedData(object sender, InvalidatedDataEventArgs args)
		{
		}

		/// <summary>
		/// Minimum gap of one hour between clears triggered by scavenging.
		/// </summary>
		private static readonly TimeSpan ScavengeDelta = new TimeSpan(1, 0, 0);
		void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args)
		{
			// Example: after a clear at 10:00, a scavenge at 10:40 does nothing, while one at
			// 11:05 clears again and moves the mark to 11:05. The time is recorded even when
			// ClearCache skipped the project.
			if (this._lastScavengeTime + ScavengeDelta < DateTime.Now)
			{
				((IActivatableCache)this).ClearCache();
				this._lastScavengeTime = DateTime.Now;
			}
		}

		#endregion

		#region IDisposable メンバ

		/// <summary>
		/// SuppressFinalize after unregistering stops the finalizer from running doDispose a second
		/// time.
		/// </summary>
		void IDisposable.Dispose()
		{
			doDispose();
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Unregisters instances that were never disposed.
		/// </summary>
		~WebStyleManager()
		{
			doDispose();
		}

		#endregion
		private void doDispose()
		{
			AppCacheManager.SafeUnregisterCache(this._host, this);
		}

		#region ArticleStyles
		/// <summary>
		/// Bubble by default: a name missing here is looked for in later projects of the chain.
		/// </summary>
		public WebArticleStyle GetArticleStyleByName(string name, WebStyleLookupKind lookupKind = WebStyleLookupKind.Bubble)
		{
			return this._currentReadProvider.GetArticleStyleByName(name, lookupKind);
		}

		public WebArticleStyle GetArticleStyleByMetaInfo(PageItemMetaInfo metaInfo, WebStyleLookupKind lookupKind = WebStyleLookupKind.Bubble)
		{
			return this._currentReadProvider.GetArticleStyleByMetaInfo(metaInfo, lookupKind);
		}

		#region DistinctArticleStyleCategoryNames

		/// <summary>
		/// The public entry always bubbles; the overload that takes a lookup kind is private.
		/// </summary>
		public string[] GetAllDistinctArticleStyleCategoryNames(bool addStandard)
		{
			return this.GetAllDistinctArticleStyleCategoryNames(addStandard, WebStyleLookupKind.Bubble);
		}

		private string[] GetAllDistinctArticleStyleCategoryNames(bool addStandard, WebStyleLookupKind lookupKind)
		{
			return this._currentReadProvider.GetAllDistinctArticleStyleCategoryNames(addStandard, lookupKind);
		}

		#endregion

		#region ArticleStyleUserSelectable
		/// <summary>
		/// This does not check the style tables. It counts PageItem rows whose Style column equals
		/// the name, in this project only and without the provider. A null or empty name returns
		/// false without querying.
		/// </summary>
		public bool IsArticleStyleUsed(string styleName)
		{
			if (string.IsNullOrEmpty(styleName) == true)
			{
				return false;
			}
			int intResultYes = Convert.ToInt32(this.WebProject.DataQuerier.ExecuteValue(@"SELECT COUNT(*)
							FROM [PageItem]
							WHERE [Style]=@Style",
				this.WebProject.DataQuerier.CreateParameterCollection(
					this.WebProject.DataQuerier.CreateParameter("@Style", styleName)),
				new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation("PageItem")));
			bool retval = intResultYes > 0;
			return retval;
		}

		public bool IsArticleStyleUserSelectable(string styleName)
		{
			return this.IsArticleStyleUserSelectable(styleName, WebStyleLookupKind.Bubble);
		}

		private bool IsArticleStyleUserSelectable(string styleName, WebStyleLookupKind lookupKind)
		{
			return this._currentReadProvider.IsArticleStyleUserSelectable(styleName, lookupKind);
		}
		#endregion

		public string[] GetAllArticleStyleNames(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind)
		{
			return this._currentReadProvider.GetAllArticleStyleNames(visibilityKind, lookupKind);
		}

		public string[] GetAllWidgetArticleStyleNamesThatCountAsWidgets(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind)
		{
			return this._currentReadProvider.GetAllWidgetArticleStyleNamesThatCountAsWidgets(visibilityKind, lookupKind);
		}

		public string[] GetAllArticleStyleNames(WebStyleVisibilityKind visibilityKind)
		{
			return this.GetAllArticleStyleNames(visibilityKind, WebStyleLookupKind.Bubble);
		}

		public WebArticleStyle[] GetAllArticleStyles(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind = WebStyleLookupKind.Bubble)
		{
			return this._currentReadProvider.GetAllArticleStyles(visibilityKind, lookupKind);
		}

		/// <summary>
		/// Reads only the widget project's own styles, with All visibility and DirectOnly, whatever
		/// this project defines. WidgetsWebProject must be non-null here.
		/// </summary>
		public string[] GetAllWidgetArticleStyleNames()
		{
			WebProject widgetsWebProject = this.WebProject.WidgetsWebProject;
			string[] retval = widgetsWebProject.StyleManager.GetAllArticleStyleNames(WebStyleVisibilityKind.All, WebStyleLookupKind.DirectOnly);
			return retval;
		}

		/// <summary>
		/// Uses Bubble lookup. Throws an ApplicationException with the formatted resource message
		/// when EmptyHelper reports the style as null or empty; otherwise it returns normally.
		/// </summary>
		public void CheckExistsArticleStyle(string articleStyleName)
		{
			WebArticleStyle articleStyle = this.GetArticleStyleByName(articleStyleName);
			if (EmptyHelper.IsNullOrEmpty(articleStyle) == true)
			{
				throw new ApplicationException(string.Format(Properties.Resources.Str_WebStyleManager_ArticleStyleNotFound, articleStyleName));
			}
		}
		#endregion

		#region DatabaseStyles
		#region DistinctDatabaseStyleCategoryNames

		public string[] GetAllDistinctDatabaseStyleCategoryNames(bool addStandard)
		{
			return this.GetAllDistinctDatabaseStyleCategoryNames(addStandard, WebStyleLookupKind.Bubble);
		}

		private string[] GetAllDistinctDatabaseStyleCategoryNames(bool addStandard, WebStyleLookupKind lookupKind)
		{
			return this._currentReadProvider.GetAllDistinctDatabaseStyleCategoryNames(addStandard, lookupKind);
		}
		#endregion


		#region DatabaseStyleUserSelectable

		public bool IsDatabaseStyleUserSelectable(string styleName, WebStyleLookupKind lookupKind = WebStyleLookupKind.Bubble)
		{
			return this._currentReadProvider.IsDatabaseStyleUserSelectable(styleName, lookupKind);
		}
		#endregion

		/// <summary>
		/// Runs the same PageItem.Style count as IsArticleStyleUsed, so it does not distinguish
		/// between kinds of style.
		/// </summary>
		public bool IsDatabaseStyleUsed(string styleName)
		{
			if (string.IsNullOrEmpty(styleName) == true)
			{
				return false;
			}
			int intResultYes = Convert.ToInt32(this.WebProject.DataQuerier.ExecuteValue(@"SELECT COUNT(*)
						FROM [PageItem]
						WHERE [Style]=@Style",
				this.WebProject.DataQuerier.CreateParameterCollection(
					this.WebProject.DataQuerier.CreateParameter("@Style", styleName)),
				new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation("PageItem")));
			bool retval = intResultYes > 0;
			return retval;
		}

		public WebDatabaseStyle GetDatabaseStyleByName(string name, WebStyleLookupKind lookupKind = WebStyleLookupKind.Bubble)
		{
			return this._currentReadProvider.GetDatabaseStyleByName(name, lookupKind);
		}


		public string[] GetAllDatabaseStyleNames(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind = WebStyleLookupKind.Bubble)
		{
			return this._currentReadProvider.GetAllDatabaseStyleNames(visibilityKind, lookupKind);
		}

		public WebDatabaseStyle[] GetAllDatabaseStyles(WebStyleVisibilityKind visibilityKind, WebStyleLookupKind lookupKind = WebStyleLookupKind.Bubble)
		{
			return this._currentReadProvider.GetAllDatabaseStyles(visibilityKind, lookupKind);
		}
		#endregion

		#region Private Fetch Functions
		/// <summary>
		/// Direct fetch with no set caching and no bubbling: one style object per ArticleStyle row.
		/// The merged sets also call it on the widget project's manager.
		/// </summary>
		private IEnumerable<WebArticleStyle> getAllArticleStyles()
		{
			DataTable dataTable = this.WebProject.DataQuerier.ExecuteTable(@"SELECT *
				FROM [ArticleStyle] 
				ORDER BY [OrderPosition], [Name]",
				new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation("ArticleStyle"));

			HashSet<WebArticleStyle> retval = new HashSet<WebArticleStyle>();

			if (dataTable != null)
			{
				WebArticleStyle webStyle;
				foreach (DataRow row in dataTable.Rows)
				{
					webStyle = new WebArticleStyle(this.WebProject);
					webStyle.Load(row);
					retval.Add(webStyle);
				}
			}

			return retval;
		}

		/// <summary>
		/// Database counterpart of getAllArticleStyles; it reads every DatabaseStyle row, and a
		/// null table gives an empty set.
		/// </summary>
		private IEnumerable<WebDatabaseStyle> getAllDatabaseStyles()
		{
			DataTable dataTable = this.WebProject.DataQuerier.ExecuteTable(@"SELECT *
				FROM [DatabaseStyle] 
				ORDER BY [OrderPosition], [Name]",
				new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation("DatabaseStyle"));

			HashSet<WebDatabaseStyle> retval = new HashSet<WebDatabaseStyle>();

			if (dataTable != null)
			{
				WebDatabaseStyle webStyle;
				foreach (DataRow row in dataTable.Rows)
				{
					webStyle = new WebDatabaseStyle(this.WebProject);
					webStyle.Load(row);
					retval.Add(webStyle);
				}
			}

			return retval;
		}

		/// <summary>
		/// Bubble selects the merged set; every other kind, DirectOnly included, selects this
		/// project's own set.
		/// </summary>
		private IEnumerable<WebArticleStyle> getLookupArticleStyleSet(WebStyleLookupKind lookupKind)
		{
			switch (lookupKind)
			{
				case WebStyleLookupKind.Bubble:
					return this.getCacheForAllArticleStylesMerged();

				default:
					return this.getCacheForAllArticleStyles();
			}
		}

		private IEnumerable<WebDatabaseStyle> GetLookupDatabaseStyleSet(WebStyleLookupKind lookupKind)
		{
			switch (lookupKind)
			{
				case WebStyleLookupKind.Bubble:
					return this.getCacheForAllDatabaseStylesMerged();

				default:
					return this.getCacheForAllDatabaseStyles();
			}
		}
		#endregion

		#region Caching Functions

		/// <summary>
		/// The set is refilled whenever it is empty, so a project with no article styles queries
		/// again on each call.
		/// </summary>
		private IEnumerable<WebArticleStyle> getCacheForAllArticleStyles()
		{
			if (this._cacheForAllArticleStyles.Count <= 0)
			{
				this._cacheForAllArticleStyles.UnionWith(this.getAllArticleStyles());
			}

			return this._cacheForAllArticleStyles;
		}

		/// <summary>
		/// Merges exactly two levels, this project and WidgetsWebProject, rather than walking
		/// GetNextWebProjectInBubbleChain as ReadFromDatabaseProvider does.
		/// </summary>
		private IEnumerable<WebArticleStyle> getCacheForAllArticleStylesMerged()
		{
			if (this._cacheForAllArticleStylesMerged.Count <= 0)
			{
				// Fills this project's own cache as a side effect before merging it in. Its styles
				// are added first, so a lookup by name finds them before the widget project's.
				this._cacheForAllArticleStylesMerged.UnionWith(this.getCacheForAllArticleStyles());
				// The widget project is read straight from the database rather than from its own
				// cache, and its styles are added after this project's styles.
				this._cacheForAllArticleStylesMerged.UnionWith(this.WebProject.WidgetsWebProject.StyleManager.getAllArticleStyles());
			}

			return this._cacheForAllArticleStylesMerged;
		}

		private IEnumerable<WebDatabaseStyle> getCacheForAllDatabaseStyles()
		{
			if (this._cacheForAllDatabaseStyles.Count <= 0)
			{
				this._cacheForAllDatabaseStyles.UnionWith(this.getAllDatabaseStyles());
			}

			return this._cacheForAllDatabaseStyles;
		}

		private IEnumerable<WebDatabaseStyle> getCacheForAllDatabaseStylesMerged()
		{
			if (this._cacheForAllDatabaseStylesMerged.Count <= 0)
			{
				// Same order as the article merge: this project's own set is filled and added
				// first, then the widget project's database styles are read directly.
				this._cacheForAllDatabaseStylesMerged.UnionWith(this.getCacheForAllDatabaseStyles());
				this._cacheForAllDatabaseStylesMerged.UnionWith(this.WebProject.WidgetsWebProject.StyleManager.getAllDatabaseStyles());
			}

			return this._cacheForAllDatabaseStylesMerged;
		}
		#endregion
		
		#region IsWidgetStyle
		/// <summary>
		/// Article styles take precedence. If an article style with the name exists, its
		/// TreatAsWidget alone decides, and database styles are checked only when none is found;
		/// both lookups bubble.
		/// </summary>
		public bool IsWidgetStyle(string styleName)
		{
			if (string.IsNullOrEmpty(styleName) == true)
			{
				return false;
			}
			WebArticleStyle articleStyle = this.GetArticleStyleByName(styleName);
			if (articleStyle != null)
			{
				return articleStyle.TreatAsWidget == true;
			}
			else
			{
				WebDatabaseStyle databaseStyle = this.GetDatabaseStyleByName(styleName);
				return databaseStyle != null && databaseStyle.TreatAsWidget == true;
			}
		}
		#endregion
	}
}
