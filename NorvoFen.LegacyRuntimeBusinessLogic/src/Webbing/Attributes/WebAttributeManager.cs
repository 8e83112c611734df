/*
 * Reads and writes named attribute rows in the project's Attribute table, both global rows (PageID
 * and PageItemID null) and page rows (PageID set, PageItemID null). Inheriting lookups start at a
 * page and climb through ParentPageOrProjectFolder, where an ancestor's attribute counts only when
 * its Entail flag is set, then fall back to the project-level rows. For a project that is not a
 * widget project, they finally fall back to the widgets web project's own attribute manager. Name
 * lookups go through a replaceable query provider: the DataTable-based one while caching is active
 * or pages are about to be rendered, the OleDB-based one otherwise. A nested list holds the global
 * attributes for LookupGlobalAttributeValue; it is filled at construction and emptied and refilled
 * under _cacheLock whenever settings are stored or the cache is cleared while active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Logging;

using NorvoFen.LegacyRuntimeBase.Caching;
using NorvoFen.LegacyRuntimeBase.Collections;
using Ralvenor.VoyagerLibrary.Data.Common;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Attributes.Provider;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Attributes
{
	public class WebAttributeManager : WebManagerBase, IActivatableCache, IDataCacheManagerNotification, IDisposable
	{
		/// <summary>
		/// Guards the global attribute list in _cacheForGlobalAttributes; every
		/// Clear/Refill/FindByName on it in this class runs while this lock is held.
		/// </summary>
		private readonly object _cacheLock = new object();

		private readonly WebGlobalAttributeManagerCache _cacheForGlobalAttributes;
		private readonly IAppCacheManagerHolder _host;

		/// <summary>
		/// Changed only through IActivatableCache.IsCacheActive; SwitchToQueryProviderForRendering
		/// can replace the provider without touching this flag.
		/// </summary>
		private bool _isCacheActive = false;
		/// <summary>
		/// Starting at MinValue makes the first scavenge notification clear the cache at once.
		/// </summary>
		private DateTime _lastScavengeTime = DateTime.MinValue;
		private AttributeQueryProviderBase _queryProvider;
		/// <summary>
		/// Thirty minutes: OnScavenged clears the cache at most once per this interval.
		/// </summary>
		private static readonly TimeSpan ScavengeDelta = new TimeSpan(0, 0, 30, 0);

		#region Lifecycle management

		/// <summary>
		/// The OleDB provider chosen here matches _isCacheActive being false. The global cache
		/// fills itself inside its constructor, so DataQuerier must already work here; registering
		/// with the host comes last, after the provider, cache and settings handler are in place.
		/// </summary>
		public WebAttributeManager(IAppCacheManagerHolder host, WebProject webProject): base(webProject)
		{
			_host = host;
			_queryProvider = new AttributeOleDBQueryProvider(WebProject);
			_cacheForGlobalAttributes = new WebGlobalAttributeManagerCache(this);
			webProject.SettingsGeneral.ItemStored.Add(handleSettingsItemStored);

			AppCacheManager.SafeRegisterCache(this._host, this);
		}

		#endregion

		#region Cache handling

		#region IActivatableCache Members

		bool IActivatableCache.IsCacheActive
		{
			get { return this._isCacheActive; }
			set
			{
				// Setting the current value again is a no-op, so the existing provider instance
				// and any state it holds are kept.
				if (((IActivatableCache) this).IsCacheActive != value)
				{
					if (value)
					{
						this._isCacheActive = true;
						this._queryProvider = new AttributeDataTableQueryProvider(WebProject);
					}
					else
					{
						this._isCacheActive = false;
						this._queryProvider = new AttributeOleDBQueryProvider(WebProject);
					}
				}
			}
		}

		void IActivatableCache.ClearCache()
		{
			// The global cache is emptied and reloaded only while caching is active. The query
			// provider is reset in either state.
			lock (this._cacheLock)
			{
				if (((IActivatableCache) this).IsCacheActive)
				{
					this._cacheForGlobalAttributes.Clear();
					this._cacheForGlobalAttributes.Refill();
				}
			}

			// The reset runs outside the lock and applies to whichever provider is current, active
			// or not.
			this._queryProvider.Reset();
		}

		#endregion

		#region IDataCacheManagerNotification Members

		/// <summary>
		/// Invalidation notices are ignored; this manager refreshes only through scavenging,
		/// ClearCache or a settings store.
		/// </summary>
		void IDataCacheManagerNotification.OnInvalidatedData(object sender, InvalidatedDataEventArgs args)
		{
		}

		void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args)
		{
			// Throttles clears: if the last clear was at minute 0, a notice at minute 20 is
			// ignored and one at minute 31 clears and restamps the time.
			if (this._lastScavengeTime + ScavengeDelta < DateTime.Now)
			{
				((IActivatableCache) this).ClearCache();
				this._lastScavengeTime = DateTime.Now;
			}
		}

		#endregion

		#endregion

		#region Lifecycle management

		#region IDisposable Members

		/// <summary>
		/// Suppressing finalization after the explicit path means the host unregistration runs once
		/// through Dispose instead of again from the finalizer.
		/// </summary>
		void IDisposable.Dispose()
		{
			this.doDispose();
			GC.SuppressFinalize(this);
		}

		~WebAttributeManager()
		{
			this.doDispose();
		}

		private void doDispose()
		{
			AppCacheManager.SafeUnregisterCache(this._host, this);
		}
		#endregion

		#endregion

		/// <summary>
		/// SearchInheritance in this overload means own provider first, then the widgets project's
		/// manager; it does not climb pages. Returns null when neither has the name.
		/// </summary>
		public string GetAttributeValueByName(string name)
		{
			var attr = this.GetAttributeByName(name, AttributeSearchMode.SearchInheritance);
			if (attr != null)
			{
				return attr.Value;
			}
			return null;
		}

        /// <summary>
        /// A positive page count selects the DataTable provider, zero or negative the OleDB one;
        /// the provider is replaced only when its type differs, so an existing one of the right
        /// type keeps its state.
        /// </summary>
        public void SwitchToQueryProviderForRendering(int numberOfPagesToRender)
        {
            if (numberOfPagesToRender > 0)
            {
                if (!(this._queryProvider is AttributeDataTableQueryProvider))
                {
                    _queryProvider = new AttributeDataTableQueryProvider(WebProject);
                }
            }
            else
            {
                if (!(this._queryProvider is AttributeOleDBQueryProvider))
                {
                    _queryProvider = new AttributeOleDBQueryProvider(WebProject);
                }
            }
        }

        #region Distinct ...

        /// <summary>
        /// Returns null when the querier yields no table; otherwise the names in the SQL's
        /// ordering, one per distinct row.
        /// </summary>
        public string[] GetDistinctNames()
        {
            var table =
                WebProject.DataQuerier.ExecuteTable(
                    @"SELECT DISTINCT ([Name])
				FROM [Attribute] 
				ORDER BY [Name]", new DataCacheInformation("Attribute"));

            if (table == null)
            {
                return null;
            }

            var result = new List<string>();
            string name;
            foreach (DataRow row in table.Rows)
            {
                DBHelper.ReadField(out name, row["Name"]);
                result.Add(name);
            }
            return (result.ToArray());
        }

        /// <summary>
        /// The HashSet removes exact duplicates (case-sensitive default comparer) and does not keep
        /// the SQL ordering once widget categories are merged in.
        /// </summary>
        public string[] GetDistinctCategories()
        {
            var table =
                WebProject.DataQuerier.ExecuteTable(
                    @"SELECT DISTINCT ([Category])
				FROM [Attribute] 
				WHERE [Category] IS NOT NULL AND [Category]<>''
				ORDER BY [Category]", new DataCacheInformation("Attribute"));

            if (table == null)
            {
                return null;
            }

            var hash = new HashSet<string>();
            string name;
            foreach (DataRow row in table.Rows)
            {
                DBHelper.ReadField(out name, row["Category"]);
                hash.Add(name);
            }
            return addWidgetCategories(hash).ToArray();
        }

        /// <summary>
        /// A widget project returns its own set; any other project unions in the widgets project's
        /// categories, and a null result there is skipped.
        /// </summary>
        private IEnumerable<string> addWidgetCategories(HashSet<string> result)
        {
            if (WebProject.IsWidgetWebProject)
            {
                return result;
            }

            var widgetCategories = WebProject.WidgetsWebProject.AttributeManager.GetDistinctCategories();
            if (widgetCategories != null)
            {
                result.UnionWith(widgetCategories);
            }

            return result;
        }

        /// <summary>
        /// Collects categories from the page up to the top of its chain and then the project-wide
        /// ones; a null page yields only the project-wide set (widget categories included).
        /// </summary>
        public string[] GetDistinctCumulatedEffectiveCategories(WebPage page)
        {
            var list = new List<string>();
            doGetDistinctCumulatedEffectiveCategories(list, page);
            return (list.ToArray());
        }

        /// <summary>
        /// Each level appends categories not yet present ignoring case, so the nearest level's
        /// spelling wins: "News" on the page hides "news" from a parent. The chain ends with a null
        /// page, whose pass reads the project-wide categories.
        /// </summary>
        private void doGetDistinctCumulatedEffectiveCategories(List<string> result, WebPage page)
        {
            var attributes = (page == null) ? GetDistinctCategories() : GetDistinctCategories(page);
            if (attributes != null)
            {
                foreach (var child in attributes)
                {
                    if (result.FindIndex(delegate(string x) { return string.Compare(x, child, StringComparison.OrdinalIgnoreCase) == 0; }) < 0)
                    {
                        result.Add(child);
                    }
                }
            }
            if (page != null)
            {
                doGetDistinctCumulatedEffectiveCategories(result, page.ParentPageOrProjectFolder);
            }
        }

        /// <summary>
        /// The page must be non-null, since its ID is read for the parameter.
        /// </summary>
        public string[] GetDistinctCategories(WebPage page)
        {
            var table =
                WebProject.DataQuerier.ExecuteTable(
                    @"SELECT DISTINCT ([Category])
				FROM [Attribute] 
				WHERE [Category] IS NOT NULL AND [Category]<>'' AND [PageID]=@PageID 
				ORDER BY [Category]", WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@PageID", page.ID)), new DataCacheInformation("Attribute"));

            if (table == null)
            {
                return null;
            }

            var result = new List<string>();
            string name;
            foreach (DataRow row in table.Rows)
            {
                DBHelper.ReadField(out name, row["Category"]);
                result.Add(name);
            }
            return (result.ToArray());
        }
        #endregion

		#region Get handling

		/// <summary>
		/// Returns null when no row matches; otherwise a new WebAttribute loaded from that single
		/// row.
		/// </summary>
		public WebAttribute GetAttributeByID(int id)
		{
			var attributeTable =
				this.WebProject.DataQuerier.ExecuteRow(
					@"SELECT *
				FROM [Attribute] 
				WHERE [ID]=@ID", this.WebProject.DataQuerier.CreateParameterCollection(base.WebProject.DataQuerier.CreateParameter("@ID", id)), new DataCacheInformation("Attribute"));
			if (attributeTable == null)
			{
				return null;
			}

			var result = new WebAttribute(this.WebProject);
			result.Load(attributeTable);

			return result;
		}

        /// <summary>
        /// The lock is held while the widgets project's manager is called, which takes that
        /// manager's own lock. A widget project answers a miss with an empty string; any other
        /// project returns whatever the widgets project answers. The cache match on Name is exact
        /// and case-sensitive.
        /// </summary>
        public string LookupGlobalAttributeValue(string name)
        {
            WebAttribute attribute;
            string value;
            lock (this._cacheLock)
            {
				attribute = this._cacheForGlobalAttributes.FindByName(name);
				if (attribute == null)
                {
					value = WebProject.IsWidgetWebProject ? string.Empty : WebProject.WidgetsWebProject.AttributeManager.LookupGlobalAttributeValue(name);
                }
				else
				{
					value = attribute.Value;
				}
            }
            return value;
        }

		/// <summary>
		/// Null or empty names return null without touching the provider. SearchInheritance here
		/// only adds the widgets project fallback (queried with DoNotSearchInheritance so it cannot
		/// recurse further); any other enum value throws ApplicationException.
		/// </summary>
		public WebAttribute GetAttributeByName(string name, AttributeSearchMode searchMode)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			switch (searchMode)
			{
				case AttributeSearchMode.SearchInheritance:
					var webAttribute = this._queryProvider.GetAttributeByName(name);
					return webAttribute ?? (WebProject.IsWidgetWebProject ? null : WebProject.WidgetsWebProject.AttributeManager.GetAttributeByName(name, AttributeSearchMode.DoNotSearchInheritance));

				case AttributeSearchMode.DoNotSearchInheritance:
					return this._queryProvider.GetAttributeByName(name);
			}
			throw new ApplicationException(string.Format("Unknown search mode '{0}'.", searchMode));
		}

		/// <summary>
		/// Same as DoNotSearchInheritance above: provider only, with no widgets project fallback.
		/// </summary>
		public WebAttribute GetAttributeByName(string name)
		{
			return string.IsNullOrEmpty(name) ? null : this._queryProvider.GetAttributeByName(name);
		}

		public WebAttributeCollection GetNonInheritedAttributesByNames(ICollection<string> attributeNames, WebPage page)
		{
			return this._queryProvider.GetNonInheritedAttributesByNames(attributeNames, page);
		}


		public WebAttribute GetAttributeByName(string name, WebPage page)
		{
			return string.IsNullOrEmpty(name) ? null : this._queryProvider.GetAttributeByName(name, page);
		}

		/// <summary>
		/// Global rows only. A missing table yields an empty collection, unlike the GetDistinct
		/// methods, which return null.
		/// </summary>
		public WebAttributeCollection GetAttributes()
		{
			var table =
				WebProject.DataQuerier.ExecuteTable(
					@"SELECT *
				FROM [Attribute] 
				WHERE [PageID] IS NULL AND [PageItemID] IS NULL
				ORDER BY [Name]",
					WebProject.DataQuerier.CreateParameterCollection(), new DataCacheInformation("Attribute"));

            if (table == null)
            {
                return new WebAttributeCollection();
	        }

			var result = new WebAttributeCollection();
			WebAttribute item;
	        foreach (DataRow row in table.Rows)
			{
				item = new WebAttribute(WebProject);
				item.Load(row);
				result.Add(item);
			}
			return result;
		}

		/// <summary>
		/// Project globals first, then widgets project globals whose names are not already present.
		/// </summary>
		public WebAttributeCollection GetAllCumulatedEffectiveAttributes()
		{
			return addWidgetAttributes(this.GetAttributes());
		}

		/// <summary>
		/// A project attribute hides a widgets project attribute of the same name ignoring case;
		/// unmatched widget attributes are appended after the project's own.
		/// </summary>
		private WebAttributeCollection addWidgetAttributes(WebAttributeCollection result)
		{
			if (WebProject.IsWidgetWebProject )
			{
				return result;
			}

			var widgetAttributes = WebProject.WidgetsWebProject.AttributeManager.GetAttributes();
			foreach (var widgetAttribute in widgetAttributes)
			{
				if (result.Find(x => String.Compare(x.Name, widgetAttribute.Name, StringComparison.OrdinalIgnoreCase) == 0) == null)
				{
					result.Add(widgetAttribute);
				}
			}
			return result;
		}

		/// <summary>
		/// Same merge as the overload above, but draws only widget attributes of the given
		/// category.
		/// </summary>
		private WebAttributeCollection addWidgetAttributes(WebAttributeCollection result, String category)
		{
			if (WebProject.IsWidgetWebProject)
			{
				return result;
			}

			var widgetAttributes = WebProject.WidgetsWebProject.AttributeManager.GetAttributesByCategory(category);
			foreach (var widgetAttribute in widgetAttributes)
			{
				if (result.Find(x => String.Compare(x.Name, widgetAttribute.Name, StringComparison.OrdinalIgnoreCase) == 0) == null)
				{
					result.Add(widgetAttribute);
				}
			}
			return result;
		}

		public WebAttributeCollection GetAttributes(WebPage page)
		{
			var table =
				WebProject.DataQuerier.ExecuteTable(
					@"SELECT *
				FROM [Attribute] 
				WHERE [PageID]=@PageID AND [PageItemID] IS NULL
				ORDER BY [Name]",
					WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@PageID", page.ID)), new DataCacheInformation("Attribute"));

			if (table == null)
			{
				return new WebAttributeCollection();
			}

			var result = new WebAttributeCollection();
			WebAttribute item;
			foreach (DataRow row in table.Rows)
			{
				item = new WebAttribute(WebProject);
				item.Load(row);
				result.Add(item);
			}
			return result;
		}

		/// <summary>
		/// Null or empty category returns an empty collection without querying; only global rows of
		/// that category are read.
		/// </summary>
		public WebAttributeCollection GetAttributesByCategory(string category)
		{
            if (string.IsNullOrEmpty(category))
            {
                return (new WebAttributeCollection());
            }

			var table =
				WebProject.DataQuerier.ExecuteTable(
					@"SELECT *
					FROM [Attribute] 
					WHERE [Category]=@CategoryName AND [PageID] IS NULL AND [PageItemID] IS NULL
					ORDER BY [Name]",
					WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@CategoryName", category)), new DataCacheInformation("Attribute"));

			if (table == null)
			{
				return new WebAttributeCollection();
			}

			var result = new WebAttributeCollection();
			WebAttribute item;
			foreach (DataRow row in table.Rows)
			{
				item = new WebAttribute(WebProject);
				item.Load(row);
				result.Add(item);
			}
			return result;
		}

		public WebAttributeCollection GetAllCumulatedEffectiveAttributes(String category)
		{
			return addWidgetAttributes(this.GetAttributesByCategory(category), category);
		}

		/// <summary>
		/// The page must be non-null; unlike the single-argument overload, an empty category is
		/// still queried.
		/// </summary>
		public WebAttributeCollection GetAttributesByCategory(string category, WebPage page)
		{
			var table =
				WebProject.DataQuerier.ExecuteTable(
					@"SELECT *
				FROM [Attribute] 
				WHERE [Category]=@CategoryName AND [PageID]=@PageID AND [PageItemID] IS NULL
				ORDER BY [Name]",
						  WebProject.DataQuerier.CreateParameterCollection(
							  WebProject.DataQuerier.CreateParameter("@CategoryName", category),
							  WebProject.DataQuerier.CreateParameter("@PageID", page.ID)), new DataCacheInformation("Attribute"));

			if (table == null)
			{
				return new WebAttributeCollection();
			}

			var result = new WebAttributeCollection();
			WebAttribute item;
			foreach (DataRow row in table.Rows)
			{
				item = new WebAttribute(WebProject);
				item.Load(row);
				result.Add(item);
			}
			return result;
		}

        /// <summary>
        /// SearchInheritance climbs the page chain starting at level 0; DoNotSearchInheritance
        /// reads only that page through the provider. Note the argument order differs from the
        /// (name, page) overload.
        /// </summary>
        public WebAttribute GetAttributeByName(WebPage page, string name, AttributeSearchMode searchMode)
        {
            switch (searchMode)
            {
                case AttributeSearchMode.SearchInheritance:
                    return doGetAttributeByNameWithInheritance(page, name, 0);

                case AttributeSearchMode.DoNotSearchInheritance:
                    return GetAttributeByName(name, page);
            }
            throw new ApplicationException(String.Format("Unknown search mode '{0}'.", searchMode));
        }

		/// <summary>
		/// Apostrophes in the name are doubled before being embedded in the quoted literal. When
		/// ReadField leaves retval null, a non-widget project returns the widgets project's cached
		/// global value instead of fallBack; only a widget project returns fallBack on that path.
		/// </summary>
		public string GetGlobalAttribute(string name, string fallBack)
		{
			object value =
				WebProject.DataQuerier.ExecuteValue(
					String.Format(
						@"SELECT [Value] 
					FROM [Attribute]
					WHERE [PageItemID] IS NULL
					AND [PageID] IS NULL
					AND [Name]='{0}'", escapeSqlLiteral(name)), new DataCacheInformation("Attribute"));

			string retval;
			DBHelper.ReadField(out retval, value, fallBack);
	        if (retval == null)
	        {
				if (! WebProject.IsWidgetWebProject)
				{
					return WebProject.WidgetsWebProject.AttributeManager.LookupGlobalAttributeValue(name);
				}
				
	        	return fallBack;
	        }
	        
	        return retval;
		}

		/// <summary>
		/// Uses an empty string as the fallback value.
		/// </summary>
		public string GetGlobalAttribute(String name)
		{
			return this.GetGlobalAttribute(name, String.Empty);
		}

		/// <summary>
		/// Reads only that page's own attribute, with no inheritance, and returns an empty string
		/// rather than null when it is missing.
		/// </summary>
		public string GetPageAttribute(WebPage page, string name)
		{
			var result = this.GetAttributeByName(name, page);

			return result != null ? result.Value : String.Empty;
		}

		/// <summary>
		/// Opens the global row with this name and writes into the row from CheckGetOrAddNewRow.
		/// Each call stores a new UniqueStoreID and forces Entail true; Category is written only
		/// when given, so a null categoryName leaves the stored category as it was. The global list
		/// cache is not refilled here.
		/// </summary>
		public void SetGlobalAttribute(String name, String value, String categoryName = null)
		{
			using (var loader = WebProject.DataQuerier.CreateUpdater())
			{
				loader.Open(new DataCacheInformation("Attribute"),
							String.Format(
								@"SELECT *
						FROM [Attribute]
						WHERE [PageItemID] IS NULL
						AND [PageID] IS NULL
						AND [Name]='{0}'", escapeSqlLiteral(name)));

				DataRow row = loader.CheckGetOrAddNewRow();

				row["Name"] = DBHelper.WriteField(name);
				row["Value"] = DBHelper.WriteField(value);
				row["PageItemID"] = DBNull.Value;
				row["PageID"] = DBNull.Value;
				row["Entail"] = DBHelper.WriteField(true);
				row["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());
				if (categoryName != null)
				{
					row["Category"] = DBHelper.WriteField(categoryName);
				}

				loader.Update(IdentityControl.FetchAndSetIdAfterwards);
			}
		}

		/// <summary>
		/// Same write pattern as SetGlobalAttribute, scoped to the page; page.ID is formatted into
		/// the query text as a number.
		/// </summary>
		public void SetPageAttribute(IWebPage page, string name, string value, String categoryName = null)
		{
			using (var loader = WebProject.DataQuerier.CreateUpdater())
			{
				loader.Open(new DataCacheInformation("Attribute"),
							String.Format(
								@"SELECT *
						FROM [Attribute]
						WHERE [PageItemID] IS NULL
						AND [PageID] = {0}
						AND [Name]='{1}'", page.ID, escapeSqlLiteral(name)));

				DataRow row = loader.CheckGetOrAddNewRow();

				row["Name"] = DBHelper.WriteField(name);
				row["Value"] = DBHelper.WriteField(value);
				row["PageItemID"] = DBNull.Value;
				row["PageID"] = DBHelper.WriteField(page.ID);
				row["Entail"] = DBHelper.WriteField(true);
				row["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());
				if (categoryName != null)
				{
					row["Category"] = DBHelper.WriteField(categoryName);
				}

				loader.Update(IdentityControl.FetchAndSetIdAfterwards);
			}
		}

        /// <summary>
        /// Keys on attribute ID, so one name defined at several levels yields several entries. The
        /// page contributes all its attributes, ancestors only Entail ones, then project globals
        /// with Entail set are added.
        /// </summary>
        public WebAttributeCollection GetAllAttributesDeep(WebPage webPage)
        {
            var result = new Dictionary<int, WebAttribute>();
            doGetAllAttributesDeep(ref result, webPage, false);

            var webAttributes = GetAttributes();
            foreach (var item in webAttributes)
            {
                if (item.Entail)
                {
                    if (!result.ContainsKey(item.ID))
                    {
                        result[item.ID] = item;
                    }
                }
            }

            return (new WebAttributeCollection(result.Values));
        }

        /// <summary>
        /// Category-filtered form of GetAllAttributesDeep; the category comparison ignores case
        /// both here and in the page walk.
        /// </summary>
        public WebAttributeCollection GetAllAttributesByCategoryDeep(string category, WebPage webPage)
        {
            var result = new Dictionary<int, WebAttribute>();
            doGetAllAttributesByCategoryDeep(ref result, category, webPage, false);

            var webAttributes = GetAttributes();
            foreach (var item in webAttributes)
            {
                if (string.Compare(item.CategoryName, category, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    continue;
                }
                if (!item.Entail)
                {
                    continue;
                }
                if (result.ContainsKey(item.ID))
                {
                    continue;
                }
                result[item.ID] = item;
            }

            return (new WebAttributeCollection(result.Values));
        }

		/// <summary>
		/// A settings store rebuilds the global list regardless of _isCacheActive, so
		/// LookupGlobalAttributeValue sees new values afterwards.
		/// </summary>
		private void handleSettingsItemStored(object sender, EventArgs e)
		{
			lock (this._cacheLock)
			{
				this._cacheForGlobalAttributes.Clear();
				this._cacheForGlobalAttributes.Refill();
			}
		}

		/// <summary>
		/// Doubles each apostrophe, so "it's" becomes "it''s"; null passes through and
		/// String.Format renders it as an empty literal.
		/// </summary>
		private static string escapeSqlLiteral(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

        #region "GetAllAttributes..." helper
        /// <summary>
        /// The starting page is read with onlyInherited false, so all its attributes count; each
        /// recursive call passes true, so ancestors add only attributes with Entail set. The walk
        /// ends when ParentPageOrProjectFolder is null.
        /// </summary>
        private static void doGetAllAttributesDeep(ref Dictionary<int, WebAttribute> attributes, WebPage webPage, bool onlyInherited)
        {
            var webAttributes = webPage.Attributes;
            foreach (var item in webAttributes)
            {
                if (!onlyInherited || item.Entail)
                {
                    if (!attributes.ContainsKey(item.ID))
                    {
                        attributes[item.ID] = item;
                    }
                }
            }

            webPage = webPage.ParentPageOrProjectFolder;
            if (webPage != null)
            {
                doGetAllAttributesDeep(ref attributes, webPage, true);
            }
        }

        /// <summary>
        /// Same walk as doGetAllAttributesDeep, skipping attributes whose category differs ignoring
        /// case; a null category matches only null CategoryName.
        /// </summary>
        private static void doGetAllAttributesByCategoryDeep(ref Dictionary<int, WebAttribute> attributes, string category, WebPage webPage, bool onlyInherited)
        {
            var webAttributes = webPage.Attributes;
            foreach (var item in webAttributes)
            {
                if (string.Compare(item.CategoryName, category, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    continue;
                }
                if (onlyInherited && !item.Entail)
                {
                    continue;
                }
                if (attributes.ContainsKey(item.ID))
                {
                    continue;
                }
                attributes[item.ID] = item;
            }

            webPage = webPage.ParentPageOrProjectFolder;
            if (webPage != null)
            {
                doGetAllAttributesByCategoryDeep(ref attributes, category, webPage, true);
            }
        }
        #endregion

        /// <summary>
        /// nestingLevel 0 is the requested page, whose own attribute is taken whether or not it is
        /// entailed; higher levels take an attribute only if Entail is set. Example: C under B
        /// under A, with ParentPageID of A at 0; C lacks the name, B has it unentailed at level 1,
        /// A has it entailed at level 2, so A's value is returned. A page with no match and
        /// ParentPageID at or below 0 stops climbing and tries the project-level lookup.
        /// </summary>
        private WebAttribute doGetAttributeByNameWithInheritance(WebPage page, string name, int nestingLevel)
        {
            var webAttribute = (page.IsNullOrEmpty()) ? null : GetAttributeByName(name, page);

			if (webAttribute.IsNullOrEmpty())
            {
				if (page.IsNullOrEmpty() || page.ParentPageID <= 0)
                {
					var webAttribute2 = GetAttributeByName(name);
					if (webAttribute2.IsNullOrEmpty())
					{
						if (!WebProject.IsWidgetWebProject)
						{
							// Search project's widget web project.
							if (String.Equals(name, "show_pagetitle", StringComparison.InvariantCultureIgnoreCase))
							{
								return (null);
							}

							var widgetAttribute = WebProject.WidgetsWebProject.AttributeManager.GetAttributeByName(name);

							if (widgetAttribute.IsNullOrEmpty())
							{
								return (null);
							}
							return (widgetAttribute);
						}
						return (null);
					}
					return (webAttribute2);
                }
                // The page has no match but has a parent, so the search continues one level up.
                return (doGetAttributeByNameWithInheritance(page.ParentPageOrProjectFolder, name, (nestingLevel + 1)));
            }
            else
            {
                if (nestingLevel <= 0)
                {
                    return (webAttribute);
                }
                if (!(webAttribute == null) && webAttribute.Entail)
                {
                    return (webAttribute);
                }
                // An unentailed ancestor match is skipped; when the chain runs out, the null page
                // leads to the project-level branch above.
                return (doGetAttributeByNameWithInheritance(page.ParentPageOrProjectFolder, name, (nestingLevel + 1)));
            }
        }

		/// <summary>
		/// Passing null skips the page walk and searches only global attributes, widgets project
		/// ones included.
		/// </summary>
		public WebAttribute GetSimilarEntailedAttributeForGlobal(WebAttribute attribute)
		{
			return GetSimilarEntailedAttributeForPage(null, attribute);
		}

		/// <summary>
		/// The walk starts at the page's parent, not the page itself, and only entailed attributes
		/// with the same name (ignoring case) qualify, in globals too. The attribute argument must
		/// be non-null.
		/// </summary>
		public WebAttribute GetSimilarEntailedAttributeForPage(WebPage page, WebAttribute attribute)
		{
			// Search first intra the page hierarchy.
			page = page == null ? null : page.ParentPageOrProjectFolder;
			while (page != null)
			{
				var siblingsInPage = page.Attributes;
				if (siblingsInPage != null)
				{
					var list = new List<WebAttribute>(siblingsInPage.ToArray());
					var result = list.Find(a => a.Entail && String.Compare(a.Name, attribute.Name, StringComparison.OrdinalIgnoreCase) == 0);
					if (result != null)
					{
						return result;
					}
				}
				page = page.ParentPageOrProjectFolder;
			}

			// Now search globals.
			var globalSiblings = this.GetAllCumulatedEffectiveAttributes();
			if (globalSiblings != null)
			{
				var list = new List<WebAttribute>(globalSiblings.ToArray());
				var result = list.Find(a => a.Entail && String.Compare(a.Name, attribute.Name, StringComparison.OrdinalIgnoreCase) == 0);
				if (result != null)
				{
					return result;
				}
			}
			return null;
		}

		/// <summary>
		/// Merges by name from the page upward; the nearest definition of a name wins.
		/// </summary>
		public WebAttributeCollection GetAllCumulatedEffectiveAttributes(WebPage page)
		{
			var attributes = new List<WebAttribute>();
			doGetAllCumulatedEffectiveAttributes(0, attributes, page);
			return new WebAttributeCollection(attributes.ToArray());
		}

		/// <summary>
		/// Level 0 takes all of the page's attributes, higher levels only entailed ones. The null
		/// page at the top supplies project globals plus widgets project globals. Example: a page
		/// defines "x", and its parent defines "x" and an entailed "y"; the result is the page's
		/// "x" and the parent's "y". Called with a null page, every global is taken because level
		/// is still 0.
		/// </summary>
		private void doGetAllCumulatedEffectiveAttributes(int level, List<WebAttribute> result, WebPage page)
		{
			var attributes = (page == null) ? this.GetAllCumulatedEffectiveAttributes() : this.GetAttributes(page);
			if (attributes != null)
			{
				foreach (var childAttribute in attributes)
				{
					if ((level == 0) || childAttribute.Entail)
					{
						if (result.FindIndex(delegate(WebAttribute x) { return string.Compare(x.Name, childAttribute.Name, StringComparison.OrdinalIgnoreCase) == 0; }) < 0)
						{
							result.Add(childAttribute);
						}
					}
				}
			}
			if (page != null)
			{
				doGetAllCumulatedEffectiveAttributes(level + 1, result, page.ParentPageOrProjectFolder);
			}
		}

		/// <summary>
		/// Category form of GetAllCumulatedEffectiveAttributes; names deduplicate ignoring case
		/// with the nearest level winning.
		/// </summary>
		public WebAttributeCollection GetAllCumulatedEffectiveAttributesByCategory(string categoryName, WebPage page)
		{
			var attributes = new List<WebAttribute>();
			doGetAllCumulatedEffectiveAttributesByCategory(0, attributes, categoryName, page);
			return new WebAttributeCollection(attributes.ToArray());
		}

        /// <summary>
        /// At the null page this reads only project globals of the category, without merging
        /// widgets project attributes as the non-category version does.
        /// </summary>
        private void doGetAllCumulatedEffectiveAttributesByCategory(int level, List<WebAttribute> result, string categoryName, WebPage page)
		{
            var attributes = page == null ? GetAttributesByCategory(categoryName) : GetAttributesByCategory(categoryName, page);
			if (attributes != null)
			{
				foreach (var childAttribute in attributes)
				{
					if ((level == 0) || childAttribute.Entail)
					{
						if (result.FindIndex(delegate(WebAttribute x) { return string.Compare(x.Name, childAttribute.Name, StringComparison.OrdinalIgnoreCase) == 0; }) < 0)
						{
							result.Add(childAttribute);
						}
					}
				}
			}
			if (page != null)
			{
                doGetAllCumulatedEffectiveAttributesByCategory(level + 1, result, categoryName, page.ParentPageOrProjectFolder);
			}
		}

		public WebAttributeCollection GetAllAttributesWithName(String name)
		{
			return this._queryProvider.GetAllAttributesWithName(name);
		}

		/// <summary>
		/// Child IDs include active and inactive, dirty and clean pages at any depth; with no
		/// children an empty collection is returned without calling the provider.
		/// </summary>
		public WebAttributeCollection GetAllChildAttributesWithName(int pageID, String name)
		{
			var childPages = WebProject.PageManager.GetAllChildPageIDsDeep(pageID, PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveDirtyMode.DirtyAndClean, StoreInformation.All);
			if (childPages.Count > 0)
			{
				return this._queryProvider.GetAllAttributesWithName(childPages.ToArray(), name);
			}
			return new WebAttributeCollection();
		}

		/// <summary>
		/// Deletes the named attribute from every page at once; the global row with that name is
		/// not matched by this filter.
		/// </summary>
		public void ClearAllPagesAttribute(String name)
		{
			WebProject.DataQuerier.ExecuteNonQuery(
				String.Format(
				@"DELETE
					FROM [Attribute]
					WHERE [PageItemID] IS NULL
					AND [PageID] IS NOT NULL
					AND [Name]='{0}'", escapeSqlLiteral(name)), new DataCacheInformation("Attribute"));
		}

		#endregion

		#region WebGlobalAttributeManagerCache Class

		/// <summary>
		/// Holds global attributes as loaded by GetAttributes. It does no locking itself; the
		/// manager calls it under _cacheLock.
		/// </summary>
		private class WebGlobalAttributeManagerCache
		{
			private readonly WebAttributeManager _manager;
			private readonly List<WebAttribute> _cachedItems;

			public WebGlobalAttributeManagerCache(WebAttributeManager manager)
			{
				this._manager = manager;
				this._cachedItems = new List<WebAttribute>();

				// Fills during the manager's constructor, so the first global lookups need no
				// extra load.
				Refill();
			}

			/// <summary>
			/// Appends without emptying first, so callers run Clear before Refill to avoid
			/// duplicate entries.
			/// </summary>
			public void Refill()
			{
				var cachedItems = this._manager.GetAttributes();
				foreach (var item in cachedItems)
				{
					this._cachedItems.Add(item);
				}
			}

			public void Clear()
			{
				this._cachedItems.Clear();
			}

			public WebAttribute FindByName(String name)
			{
				// Exact, case-sensitive name match; the first cached item with that name is
				// returned, or null.
				return this._cachedItems.Find(delegate(WebAttribute item) { return item.Name == name; });
			}


		}

		#endregion


	}
}
