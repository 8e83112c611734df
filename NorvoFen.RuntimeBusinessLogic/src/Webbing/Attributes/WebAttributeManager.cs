/*
 * Reads and writes named attribute rows of one web project: a row with neither PageID nor
 * PageItemID is global, and a row with a PageID belongs to a page. Some reads go straight through
 * WebProject.DataQuerier with the "Attribute" cache tag. Others go through the swappable
 * _queryProvider, whose type SwitchToQueryProviderForRendering and IsCacheActive choose.
 * Inheritance lookups climb ParentPageOrProjectFolder from a page upward and end at the global
 * rows, counting a page's own attributes but those of ancestors only when Entail is set. A
 * separate in-memory list of the global rows, guarded by _cacheLock, serves
 * LookupGlobalAttributeValue and is reloaded on settings stores, ClearCache and rate-limited
 * scavenges. Widget-aware overloads fall back to WebProject.WidgetsWebProject's own manager for
 * names this project lacks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Common;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes.Provider;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Attributes
{
	/// <summary>
	/// Implements IDataCacheManagerNotification so the data cache can report scavenges, which
	/// OnScavenged turns into rate-limited ClearCache calls.
	/// </summary>
	public class WebAttributeManager: WebManagerBase, IDataCacheManagerNotification, IDisposable
	{
		#region "Fields"

		/// <summary>
		/// In-memory copy of the global rows, used only by LookupGlobalAttributeValue; after
		/// construction it is read and rebuilt only inside lock(_cacheLock).
		/// </summary>
		private readonly WebGlobalAttributeManagerCache _cacheForGlobalAttributes;
		/// <summary>
		/// Mirrors which provider IsCacheActive last installed; SwitchToQueryProviderForRendering
		/// replaces the provider without updating this flag.
		/// </summary>
		private bool _isCacheActive;

		/// <summary>
		/// Serves the name-based lookups (GetAttributeByName, GetNonInheritedAttributesByNames,
		/// GetAllAttributesWithName); starts as the OleDB provider and is replaced by a new
		/// instance whenever the wanted provider type changes.
		/// </summary>
		private AttributeQueryProviderBase _queryProvider;

		/// <summary>
		/// Minimum gap between two scavenge-triggered cache clears in OnScavenged.
		/// </summary>
		private readonly static TimeSpan _scavengeDelta = new TimeSpan(0, 30, 0);
		/// <summary>
		/// MinValue makes the first scavenge notification always clear the cache.
		/// </summary>
		private DateTime _lastScavengeTime = DateTime.MinValue;

		/// <summary>
		/// Guards _cacheForGlobalAttributes, whose list has no locking of its own.
		/// </summary>
		private readonly object _cacheLock = new object();

		/// <summary>
		/// Counts the scavenge notifications that actually cleared the cache.
		/// </summary>
		private int _scavengeCount = 0;

		#endregion

		#region Constructor

		public WebAttributeManager(WebProject webProject)
			: base(webProject)
		{
			// The handler holds a reference to this manager until doDispose removes it again.
			WebProject.SettingsGeneral.ItemStored.Add(settings_ItemStored);

			_queryProvider = new AttributeOleDBQueryProvider(WebProject);

			// Built last because its constructor already loads the global rows through
			// GetAttributes, which needs the WebProject set by the base constructor.
			_cacheForGlobalAttributes = new WebGlobalAttributeManagerCache(this);
		}

		/// <summary>
		/// Runs doDispose when Dispose was never called.
		/// </summary>
		~WebAttributeManager()
		{
			doDispose();
		}


		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			doDispose();
			// Suppressing finalization after detaching keeps the finalizer from removing the
			// handler a second time.
			GC.SuppressFinalize(this);
		}

		private void doDispose()
		{
			WebProject.SettingsGeneral.ItemStored.Remove(settings_ItemStored);
		}

		#endregion

		#region switching to appropiate QueryProvider

		
		/// <summary>
		/// Chooses the provider by batch size: above five pages (e.g. 6) the DataTable provider,
		/// five or fewer (e.g. 5 or 0) the OleDB one. An existing provider of the wanted type is
		/// kept with its state, and IsCacheActive is not changed.
		/// </summary>
		public void SwitchToQueryProviderForRendering(int numberOfPagesToRender)
		{
			if (numberOfPagesToRender > 5)
			{
				if (_queryProvider is AttributeDataTableQueryProvider)
				{
					// do nothing;
				}
				else
				{
					_queryProvider = new AttributeDataTableQueryProvider(WebProject);
				}
			}
			else
			{
				if (_queryProvider is AttributeOleDBQueryProvider)
				{
					// do nothing;
				}
				else
				{
					_queryProvider = new AttributeOleDBQueryProvider(WebProject);
				}
			}
		}

		#endregion

		#region "GetNames..."

		/// <summary>
		/// Names of all rows, global and page-bound alike, since the query has no PageID filter;
		/// null when the querier returns no table.
		/// </summary>
		public string[] GetDistinctNames()
		{
			DataTable dt = WebProject.DataQuerier.ExecuteTable(@"SELECT DISTINCT ([Name])
				FROM [Attribute] 
				ORDER BY [Name]", new DataCacheInformation("Attribute"));

			if (dt == null)
			{
				return null;
			}

			List<string> items = new List<string>();

			foreach (DataRow dr in dt.Rows)
			{
				string name;

				DBHelper.ReadField(out name, dr["Name"]);

				items.Add(name);
			}

			return items.ToArray();
		}

		/// <summary>
		/// Categories of global and page-bound rows alike, leaving out NULL and empty ones; null
		/// when no table comes back.
		/// </summary>
		public string[] GetDistinctCategories()
		{
			DataTable dt = WebProject.DataQuerier.ExecuteTable(@"SELECT DISTINCT ([Category])
				FROM [Attribute] 
				WHERE [Category] IS NOT NULL AND [Category]<>''
				ORDER BY [Category]", new DataCacheInformation("Attribute"));

			if (dt == null)
			{
				return null;
			}

			List<string> items = new List<string>();

			foreach (DataRow dr in dt.Rows)
			{
				string name;

				DBHelper.ReadField(out name, dr["Category"]);

				items.Add(name);
			}

			return items.ToArray();
		}

		/// <summary>
		/// Collects categories from the page, then from each ParentPageOrProjectFolder in turn, and
		/// after the chain ends from the unfiltered GetDistinctCategories() query. Duplicates are
		/// dropped case-insensitively, keeping the first spelling met: page 'News', parent 'news'
		/// and 'Shop', final query 'Shop' and 'Misc' give News, Shop, Misc.
		/// </summary>
		public string[] GetDistinctCumulatedEffectiveCategories(WebPage page)
		{
			List<string> result = new List<string>();

			doGetDistinctCumulatedEffectiveCategories(result, page);

			return result.ToArray();
		}

		/// <summary>
		/// The FindIndex scan makes each insert linear in the result size; unlike the attribute
		/// version, no Entail filter applies at any level.
		/// </summary>
		private void doGetDistinctCumulatedEffectiveCategories(List<string> result, WebPage page)
		{
			string[] names = (null == page) ? GetDistinctCategories() : GetDistinctCategories(page);

			if (null != names)
			{
				foreach (string name in names)
				{
					if (result.FindIndex(delegate(string x)
						{
							return 0 == string.Compare(x, name, true);
						}) < 0)
					{
						result.Add(name);
					}
				}
			}

			if (null != page)
			{
				doGetDistinctCumulatedEffectiveCategories(result, page.ParentPageOrProjectFolder);
			}
		}

		#endregion

		public string[] GetDistinctCategories(WebPage page)
		{
			DataTable dt = WebProject.DataQuerier.ExecuteTable(@"SELECT DISTINCT ([Category])
				FROM [Attribute] 
				WHERE [Category] IS NOT NULL AND [Category]<>'' AND [PageID]=@PageID 
				ORDER BY [Category]",
				WebProject.DataQuerier.CreateParameterCollection(
				 WebProject.DataQuerier.CreateParameter("@PageID", page.ID)),
				new DataCacheInformation("Attribute"));

			if (dt == null)
			{
				return null;
			}

			List<string> items = new List<string>();

			foreach (DataRow dr in dt.Rows)
			{
				string name;

				DBHelper.ReadField(out name, dr["Category"]);

				items.Add(name);
			}

			return items.ToArray();
		}

		/// <summary>
		/// Matches any row by ID, whether global or page-bound; null when no row comes back.
		/// </summary>
		public WebAttribute GetAttributeByID(int id)
		{
			DataRow dr = WebProject.DataQuerier.ExecuteRow(@"SELECT *
				FROM [Attribute] 
				WHERE [ID]=@ID",
				WebProject.DataQuerier.CreateParameterCollection(
				 WebProject.DataQuerier.CreateParameter("@ID", id)),
				new DataCacheInformation("Attribute"));

			if (dr == null)
			{
				return null;
			}

			WebAttribute attribute = new WebAttribute(WebProject);
			attribute.Load(dr);
			return attribute;
		}

		#region GetGlobalAttribute/SetGlobalAttribute Stuff

		/// <summary>
		/// Answers from the in-memory global list, not the database, matching the name
		/// case-sensitively; a missing name yields an empty string, so absent and empty values look
		/// alike.
		/// </summary>
		public string LookupGlobalAttributeValue(string name)
		{
			lock(_cacheLock)
			{
				WebAttribute attribute = _cacheForGlobalAttributes.FindByName(name);

				if (null == attribute)
				{
					return string.Empty;
				}

				return attribute.Value;
			}
		}

		/// <summary>
		/// Null or empty names return null without reaching the provider; which provider answers
		/// depends on the last switch or IsCacheActive change.
		/// </summary>
		public WebAttribute GetAttributeByName(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}

			return _queryProvider.GetAttributeByName(name);
		}

		public WebAttributeCollection GetNonInheritedAttributesByNames(ICollection<string> attributeNames, WebPage page)
		{
			return _queryProvider.GetNonInheritedAttributesByNames(attributeNames, page);
		}

		public WebAttribute GetAttributeByName(string name, WebPage page)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}

			return _queryProvider.GetAttributeByName(name, page);
		}

		/// <summary>
		/// Global rows only, sorted by name; a missing table gives an empty collection, never null.
		/// Refill also loads the in-memory global list through this method.
		/// </summary>
		public WebAttributeCollection GetAttributes()
		{
			DataTable dt = WebProject.DataQuerier.ExecuteTable(@"SELECT *
					FROM [Attribute] 
					WHERE [PageID] IS NULL AND [PageItemID] IS NULL
					ORDER BY [Name]",
				WebProject.DataQuerier.CreateParameterCollection(), new DataCacheInformation("Attribute"));

			if (dt == null)
			{
				return new WebAttributeCollection();
			}

			WebAttributeCollection result = new WebAttributeCollection();

			foreach (DataRow dr in dt.Rows)
			{
				WebAttribute a = new WebAttribute(WebProject);
				a.Load(dr);
				result.Add(a);
			}

			return result;
		}

		/// <summary>
		/// The attributes of all pages (the rows that belong to a page), as GetAttributes() gives the project's own.
		/// </summary>
		public WebAttributeCollection GetAllPageAttributes()
		{
			// Unlike GetAttributes(page), rows that also carry a PageItemID are not filtered out
			// here.
			DataTable dt = WebProject.DataQuerier.ExecuteTable(@"SELECT * FROM [Attribute] WHERE [PageID] IS NOT NULL ORDER BY [Name]",
				WebProject.DataQuerier.CreateParameterCollection(), new DataCacheInformation("Attribute"));

			WebAttributeCollection result = new WebAttributeCollection();
			// A null table yields the empty sequence, so the result is then an empty collection.
			foreach (DataRow dr in dt?.Rows.Cast<DataRow>() ?? [])
			{
				WebAttribute a = new WebAttribute(WebProject);
				a.Load(dr);
				result.Add(a);
			}

			return result;
		}


		/// <summary>
		/// The page's own rows, excluding those bound to a page item; page must not be null.
		/// </summary>
		public WebAttributeCollection GetAttributes(WebPage page)
		{
			DataTable dt = WebProject.DataQuerier.ExecuteTable(@"SELECT *
				FROM [Attribute] 
				WHERE [PageID]=@PageID AND [PageItemID] IS NULL
				ORDER BY [Name]",
				WebProject.DataQuerier.CreateParameterCollection(
				 WebProject.DataQuerier.CreateParameter("@PageID", page.ID)),
				new DataCacheInformation("Attribute"));

			if (dt == null)
			{
				return new WebAttributeCollection();
			}

			WebAttributeCollection result = new WebAttributeCollection();

			foreach (DataRow dr in dt.Rows)
			{
				WebAttribute a = new WebAttribute(WebProject);
				a.Load(dr);
				result.Add(a);
			}

			return result;
		}

		public WebAttributeCollection GetAttributesByCategory(string category)
		{
			// A null or empty category short-circuits to an empty collection without querying.
			if (string.IsNullOrEmpty(category))
			{
				return new WebAttributeCollection();
			}

			DataTable dt = WebProject.DataQuerier.ExecuteTable(@"SELECT *
					FROM [Attribute] 
					WHERE [Category]=@CategoryName AND [PageID] IS NULL AND [PageItemID] IS NULL
					ORDER BY [Name]",
				 WebProject.DataQuerier.CreateParameterCollection(
				 WebProject.DataQuerier.CreateParameter("@CategoryName", category)),
				 new DataCacheInformation("Attribute"));

			if (dt == null)
			{
				return new WebAttributeCollection();
			}

			WebAttributeCollection result = new WebAttributeCollection();

			foreach (DataRow dr in dt.Rows)
			{
				WebAttribute a = new WebAttribute(WebProject);
				a.Load(dr);
				result.Add(a);
			}

			return result;
		}

		/// <summary>
		/// No empty-category check here, and page must not be null.
		/// </summary>
		public WebAttributeCollection GetAttributesByCategory(string category, WebPage page)
		{
			DataTable dt = WebProject.DataQuerier.ExecuteTable(@"SELECT *
				FROM [Attribute] 
				WHERE [Category]=@CategoryName AND [PageID]=@PageID AND [PageItemID] IS NULL
				ORDER BY [Name]",
				WebProject.DataQuerier.CreateParameterCollection(
				 WebProject.DataQuerier.CreateParameter("@CategoryName", category),
				 WebProject.DataQuerier.CreateParameter("@PageID", page.ID)),
				new DataCacheInformation("Attribute"));

			if (dt == null)
			{
				return new WebAttributeCollection();
			}

			WebAttributeCollection result = new WebAttributeCollection();

			foreach (DataRow dr in dt.Rows)
			{
				WebAttribute a = new WebAttribute(WebProject);
				a.Load(dr);
				result.Add(a);
			}

			return result;
		}


		/// <summary>
		/// SearchInheritance climbs ancestors starting at nesting level 0, DoNotSearchInheritance
		/// looks only at the page's own row, and any other enum value throws ApplicationException.
		/// </summary>
		public WebAttribute GetAttributeByName(WebPage page, string name, AttributeSearchMode searchMode)
		{
			switch (searchMode)
			{
				case AttributeSearchMode.SearchInheritance:
					return doGetAttributeByNameWithInheritance(page, name, 0);

				case AttributeSearchMode.DoNotSearchInheritance:
					return GetAttributeByName(name, page);

				default:
					throw new ApplicationException(string.Format("Unknown search mode '{0}'.", searchMode));
			}
		}

		public string GetGlobalAttribute(string name)
		{
			// The name goes into the SQL text with its quotes doubled by escapeSqlString (O'Neil
			// becomes O''Neil), not as a parameter.
			object value = WebProject.DataQuerier.ExecuteValue(
				string.Format(@"SELECT [Value] 
					FROM [Attribute]
					WHERE [PageItemID] IS NULL
					AND [PageID] IS NULL
					AND [Name]='{0}'",
				escapeSqlString(name)),
				new DataCacheInformation("Attribute"));

			string result;

			DBHelper.ReadField(out result, value);

			// A missing row and a stored NULL both come back as an empty string.
			return result ?? string.Empty;
		}


		/// <summary>
		/// Only the page's own attribute through the provider, no inheritance; empty string when
		/// there is none.
		/// </summary>
		public string GetPageAttribute(WebPage page, string name)
		{
			WebAttribute attribute = GetAttributeByName(name, page);

			if (null != attribute)
			{
				return attribute.Value;
			}

			return string.Empty;
		}

	
		/// <summary>
		/// The global attribute's value, or the fall-back when it is missing or empty.
		/// </summary>
		public string GetGlobalAttribute(string name, string fallBack)
		{
			var value = GetGlobalAttribute(name);
			return string.IsNullOrEmpty(value) ? fallBack : value;
		}

		/// <summary>
		/// The newer callers' form: unless ignoreSubValues is set, a name the project lacks is
		/// looked up in its widgets project (as the older two-argument form did). The two trailing
		/// flags are passed by the callers but nothing tells what they select; they are not read.
		/// </summary>
		public string GetGlobalAttribute(string name, string fallBack, bool ignoreSubValues, bool flag2 = false, bool flag3 = false)
		{
			var value = GetGlobalAttribute(name);
			// The IsWidgetWebProject check keeps the widgets project from asking itself, and its
			// answer comes from the one-argument form, so the lookup never chains further.
			if (string.IsNullOrEmpty(value) && !ignoreSubValues && !WebProject.IsWidgetWebProject)
			{
				value = WebProject.WidgetsWebProject.AttributeManager.GetGlobalAttribute(name);
			}
			return string.IsNullOrEmpty(value) ? fallBack : value;
		}

		/// <summary>
		/// Global attribute; with SearchInheritance and without ignoreSubValues the widgets project's
		/// attribute stands in for a missing one.
		/// </summary>
		public WebAttribute GetAttributeByName(string name, AttributeSearchMode searchMode, bool ignoreSubValues = false)
		{
			var attribute = GetAttributeByName(name);
			// Only SearchInheritance triggers the widgets fallback; the widgets project is asked
			// with the plain name lookup, so its own widgets project is never reached.
			if (attribute == null && searchMode == AttributeSearchMode.SearchInheritance && !ignoreSubValues && !WebProject.IsWidgetWebProject)
			{
				attribute = WebProject.WidgetsWebProject.AttributeManager.GetAttributeByName(name);
			}
			return attribute;
		}

		/// <summary>
		/// The page's attribute by search mode; ignoreSubValues as in the global form.
		/// </summary>
		public WebAttribute GetAttributeByName(WebPage page, string name, AttributeSearchMode searchMode, bool ignoreSubValues)
		{
			var attribute = GetAttributeByName(page, name, searchMode);
			// With a page, a miss stays null; only a null page repeats the lookup with the widgets
			// fallback. Example: page null, SearchInheritance, name only in the widgets project:
			// the first call misses the global row, the second finds the widgets row.
			return attribute ?? (page == null ? GetAttributeByName(name, searchMode, ignoreSubValues) : null);
		}

		/// <summary>
		/// The value of the (global) attribute of that name; null when there is none.
		/// </summary>
		public string GetAttributeValueByName(string name)
		{
			return GetAttributeByName(name)?.Value;
		}

		/// <summary>
		/// Writes the global attribute only when its stored value differs.
		/// </summary>
		public void SetGlobalAttributeIfModified(string name, string value, string categoryName = null)
		{
			// GetGlobalAttribute gives '' for a missing row and null is treated as '', so writing
			// null or '' to a missing attribute stores nothing. The comparison is case-sensitive,
			// so 'A' against stored 'a' triggers a write.
			if (GetGlobalAttribute(name) != (value ?? string.Empty))
			{
				SetGlobalAttribute(name, value, categoryName);
			}
		}

		/// <summary>
		/// Writes the page's attribute only when its stored value differs.
		/// </summary>
		public void SetPageAttributeIfModified(WebPage page, string name, string value, string categoryName = null)
		{
			// Same rule as the global form, read without inheritance, so an inherited value does
			// not count as already set.
			if (GetPageAttribute(page, name) != (value ?? string.Empty))
			{
				SetPageAttribute(page, name, value, categoryName);
			}
		}

		/// <summary>
		/// Every attribute of that name, on any page or global.
		/// </summary>
		public WebAttributeCollection GetAllAttributesWithName(string name)
		{
			return _queryProvider.GetAllAttributesWithName(name);
		}

		/// <summary>
		/// The attributes of that name on the pages below the given page (all levels).
		/// </summary>
		public WebAttributeCollection GetAllChildAttributesWithName(int pageID, string name)
		{
			// Passes All for the active, dirty and store filters, then hands the collected
			// descendant IDs to the provider.
			var childPageIDs = WebProject.PageManager.GetAllChildPageIDsDeep(pageID, PageActiveMode.All, PageDirtyMode.All, StoreInformation.All);
			return _queryProvider.GetAllAttributesWithName(childPageIDs, name);
		}

		/// <summary>
		/// Deletes the page's own attribute of that name, if it has one.
		/// </summary>
		public void DeletePageAttribute(WebPage page, string name)
		{
			// DoNotSearchInheritance keeps an ancestor's or global row of that name from being
			// deleted; nothing happens when the page has none.
			GetAttributeByName(page, name, AttributeSearchMode.DoNotSearchInheritance)?.Delete(StoreInformation.All);
		}

		/// <summary>
		/// The newer callers' form: ignoreSubValues as in GetAttributeByName.
		/// </summary>
		public void DeletePageAttribute(WebPage page, string name, bool ignoreSubValues)
		{
			// Through the ignoreSubValues overload, a null page that yields no match falls back to
			// the global attribute of that name, which is then deleted.
			GetAttributeByName(page, name, AttributeSearchMode.DoNotSearchInheritance, ignoreSubValues)?.Delete(StoreInformation.All);
		}

		public void SetGlobalAttribute(string name, string value)
		{	
			SetGlobalAttribute(name, value, null);
		}

		public void SetGlobalAttribute(string name, string value, string categoryName)
		{
			// The using block disposes the updater even when Open or Update throws.
			using(IAdoNetUpdater updater = WebProject.DataQuerier.CreateUpdater())
			{
				updater.Open(new DataCacheInformation("Attribute"),
					string.Format(@"SELECT *
						FROM [Attribute]
						WHERE [PageItemID] IS NULL
						AND [PageID] IS NULL
						AND [Name]='{0}'",
						escapeSqlString(name)));

				// Takes the row the query selected or adds a new one, so the call acts as insert
				// or update.
				DataRow row = updater.CheckGetOrAddNewRow();

				row["Name"] = DBHelper.WriteField(name);
				row["Value"] = DBHelper.WriteField(value);
				row["PageItemID"] = DBNull.Value;
				row["PageID"] = DBNull.Value;
				// Global rows are always written with Entail true.
				row["Entail"] = DBHelper.WriteField(true);
				// Each write stamps a new Guid, also when an existing row is updated.
				row["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());

				// A null categoryName leaves an existing row's category as it was.
				if (null != categoryName)
				{
					row["Category"] = DBHelper.WriteField(categoryName);
				}

				updater.Update(IdentityControl.AssignGeneratedValueToRow);
			}
		}

		public void SetPageAttribute(WebPage page, string name, string value)
		{
			SetPageAttribute(page, name, value, null);
		}

		public void SetPageAttribute(WebPage page, string name, string value, string categoryName)
		{
			SetPageAttribute(page, name, value, categoryName, null);
		}

		/// <summary>
		/// The newer callers' form (WebAttributeExtensions.SetAttribute, WebPage's layout values): a
		/// uiName that is not null and the Entail flag are written as well. What isCalculated and
		/// the two trailing flags select, nothing in the callers or the legacy business logic tells; they are not read.
		/// </summary>
		public void SetPageAttribute(WebPage page, string name, string value, string categoryName, string uiName,
			bool entail = true, bool isCalculated = false, bool flag8 = true, bool flag9 = false)
		{
			using (IAdoNetUpdater updater = WebProject.DataQuerier.CreateUpdater())
			{
				// page.ID goes into the SQL as a formatted number and the name with its quotes
				// doubled; page must not be null.
				updater.Open(new DataCacheInformation("Attribute"),
					string.Format(@"SELECT *
						FROM [Attribute]
						WHERE [PageItemID] IS NULL
						AND [PageID] = {0}
						AND [Name]='{1}'",
						page.ID, escapeSqlString(name)));

				DataRow row = updater.CheckGetOrAddNewRow();

				row["Name"] = DBHelper.WriteField(name);
				row["Value"] = DBHelper.WriteField(value);
				row["PageItemID"] = DBNull.Value;
				row["PageID"] = DBHelper.WriteField(page.ID);
				// Entail comes from the caller, true by default, unlike global rows, which always
				// get true.
				row["Entail"] = DBHelper.WriteField(entail);
				row["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());

				if (null != categoryName)
				{
					row["Category"] = DBHelper.WriteField(categoryName);
				}

				// A null uiName keeps the stored UIName.
				if (null != uiName)
				{
					row["UIName"] = DBHelper.WriteField(uiName);
				}

				updater.Update(IdentityControl.AssignGeneratedValueToRow);
			}
		}

		/// <summary>
		/// Doubles each single quote for use inside a quoted SQL literal; null stays null.
		/// </summary>
		private static string escapeSqlString(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// The page's own rows all count, ancestors' only when Entail is set, and then the global
		/// Entail rows. Entries are keyed by ID, so same-named rows at different levels are all
		/// returned, unlike GetAllCumulatedEffectiveAttributes, which keeps one per name. webPage
		/// must not be null.
		/// </summary>
		public WebAttributeCollection GetAllAttributesDeep(WebPage webPage)
		{
			Dictionary<int, WebAttribute> attributes = new Dictionary<int, WebAttribute>();

			doGetAllAttributesDeep(ref attributes, webPage, false);

			WebAttributeCollection globalAttributes = GetAttributes(); 

			foreach(WebAttribute attribute in globalAttributes)
			{
				if(attribute.Entail && !attributes.ContainsKey(attribute.ID))
				{
					attributes[attribute.ID] = attribute;
				}
			}

			return new WebAttributeCollection(attributes.Values);
		}

		public WebAttributeCollection GetAllAttributesByCategoryDeep(string category, WebPage webPage)
		{
			Dictionary<int, WebAttribute> attributes = new Dictionary<int, WebAttribute>();

			doGetAllAttributesByCategoryDeep(ref attributes, category, webPage, false);

			WebAttributeCollection globalAttributes = GetAttributes();

			foreach (WebAttribute attribute in globalAttributes)
			{
				// The category match is case-insensitive, as in the recursive part.
				if (0==string.Compare(attribute.CategoryName, category, true)
					&& attribute.Entail 
					&& !attributes.ContainsKey(attribute.ID))
				{
					attributes[attribute.ID] = attribute;
				}
			}

			return new WebAttributeCollection(attributes.Values);
		}


		#region Cache activation

		public bool IsCacheActive
		{
			get { return _isCacheActive; }
			set 
			{
				// Only a real change swaps the provider, and each swap builds a fresh instance,
				// discarding whatever the old one held.
				if (IsCacheActive != value)
				{
					if (value)
					{
						_isCacheActive = true;

						_queryProvider = new AttributeDataTableQueryProvider(WebProject);
					}
					else
					{
						_isCacheActive = false;

						_queryProvider = new AttributeOleDBQueryProvider(WebProject);
					}				
				}
			}
		}

		/// <summary>
		/// The global list is cleared and reloaded only while the cache is active; the query
		/// provider is reset in every case, outside the lock.
		/// </summary>
		public void ClearCache()
		{
			lock (_cacheLock)
			{
				if (IsCacheActive)
				{
					// Refill appends without clearing, so Clear must come first or every entry
					// would appear twice.
					_cacheForGlobalAttributes.Clear();
					_cacheForGlobalAttributes.Refill();
				}
			}

			_queryProvider.Reset();
		}

		public DataCacheManagerStatusInformation StatusInformation
		{
			get
			{
				return null;
			}
		}

		#endregion

		/// <summary>
		/// Reloads the global list whenever the project's general settings store an item, whether
		/// or not IsCacheActive is set; Clear precedes Refill for the same reason as in ClearCache.
		/// </summary>
		private void settings_ItemStored(object sender, EventArgs e)
		{
			lock (_cacheLock)
			{
				_cacheForGlobalAttributes.Clear();
				_cacheForGlobalAttributes.Refill();
			}
		}

		/// <summary>
		/// onlyInherited is false for the starting page and true for every ancestor, so only the
		/// first level ignores Entail; the walk ends when ParentPageOrProjectFolder returns null,
		/// and ContainsKey keeps the first object stored for an ID.
		/// </summary>
		private static void doGetAllAttributesDeep(ref Dictionary<int, WebAttribute> attributes, WebPage webPage, bool onlyInherited)
		{
			var atts = webPage.Attributes;

			foreach(WebAttribute attribute in atts)
			{
				if(!onlyInherited || attribute.Entail)
				{
					if(!attributes.ContainsKey(attribute.ID))
					{
						attributes[attribute.ID] = attribute;
					}
				}
			}

			webPage = webPage.ParentPageOrProjectFolder;
			if(null != webPage)
			{
				doGetAllAttributesDeep(ref attributes, webPage, true);
			}
		}

		/// <summary>
		/// Same walk as doGetAllAttributesDeep, with a case-insensitive category filter applied
		/// before the Entail rule.
		/// </summary>
		private static void doGetAllAttributesByCategoryDeep(ref Dictionary<int, WebAttribute> attributes, string category, WebPage webPage, bool onlyInherited)
		{
			var atts = webPage.Attributes;

			foreach (WebAttribute attribute in atts)
			{
				if (0 == string.Compare(attribute.CategoryName, category, true))
				{
					if (!onlyInherited || attribute.Entail)
					{
						if (!attributes.ContainsKey(attribute.ID))
						{
							attributes[attribute.ID] = attribute;
						}
					}
				}
			}

			webPage = webPage.ParentPageOrProjectFolder;
			if (null != webPage)
			{
				doGetAllAttributesByCategoryDeep(ref attributes, category, webPage, true);
			}
		}

		/// <summary>
		/// Level 0 is the requested page, whose own attribute is returned whatever its Entail flag;
		/// higher levels return a found attribute only when Entail is set. Example: page C has
		/// none, parent B has one with Entail false, grandparent A has one with Entail true, so A's
		/// is returned; had C its own with Entail false, C's would be returned.
		/// </summary>
		private WebAttribute doGetAttributeByNameWithInheritance(WebPage page, string name, int nestingLevel)
		{
			WebAttribute attribute;

			if ((page == null || page.IsEmpty))
			{
				attribute = null;
			}
			else
			{
				attribute = GetAttributeByName(name, page);
			}

			if ((attribute == null || attribute.IsEmpty))
			{
				// A miss on a null or empty page, or on a page whose ParentPageID is zero or less,
				// ends the climb at the global row, so the project folder above a top-level page
				// is not consulted here; the global row is returned whatever its Entail flag.
				if ((page == null || page.IsEmpty) || page.ParentPageID <= 0)
				{
					WebAttribute attributeFound = GetAttributeByName(name);

					if ((attributeFound == null || attributeFound.IsEmpty))
					{
						return null;
					}

					return attributeFound;
				}
				else
				{
					return doGetAttributeByNameWithInheritance(page.ParentPageOrProjectFolder, name, nestingLevel+1);
				}
			}
			else
			{
				if (0 >= nestingLevel)
				{
					return attribute;
				}

				if (attribute.Entail)
				{
					return attribute;
				}
				else
				{	// bypass Entail=FALSE
					// This climb does not check ParentPageID; when the parent is null, the next
					// call goes straight to the global row.
					return doGetAttributeByNameWithInheritance(page.ParentPageOrProjectFolder, name, nestingLevel + 1);
				}
			}
		}

		#endregion

		#region IDataCacheManagerNotification Members

		void IDataCacheManagerNotification.OnInvalidatedData(object sender, InvalidatedDataEventArgs args)
		{
			
		}

		void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args)
		{
			// If the first notification clears at minute 0, one at minute 20 is ignored and one at
			// minute 31 clears again. DateTime.Now is local time, so a clock change shifts the
			// window.
			if((_lastScavengeTime+_scavengeDelta) < DateTime.Now)
			{
				ClearCache();

				_lastScavengeTime = DateTime.Now;

				_scavengeCount++;
			}
		}

		#endregion

		public WebAttribute GetSimilarEntailedAttributeForPage(WebPage page, WebAttribute attribute)
		{
			// The search starts at the parent, so the page's own attributes are skipped, and page
			// must not be null. The first ancestor with an Entail attribute of the same name
			// (case-insensitive) wins, then a global Entail one, else null.
			page = page.ParentPageOrProjectFolder;

			while (null != page)
			{
				var wac = page.Attributes;

				if (wac != null)
				{
					List<WebAttribute> list = new List<WebAttribute>(wac);

					WebAttribute result = list.Find(delegate(WebAttribute a)
					{
						return (a.Entail && (0 == string.Compare(a.Name, attribute.Name, true)));
					});


					if (null != result)
					{
						return result;
					}
				}

				page = page.ParentPageOrProjectFolder;
			}

			{
				WebAttributeCollection wac = GetAttributes();

				if (wac != null)
				{
					List<WebAttribute> list = new List<WebAttribute>(wac);

					WebAttribute result = list.Find(delegate(WebAttribute a)
					{
						return (a.Entail && (0 == string.Compare(a.Name, attribute.Name, true)));
					});


					if (null != result)
					{
						return result;
					}
				}
			}


			return null;
		}

		/// <summary>
		/// Returns one attribute per name (case-insensitive), nearest level first: the page's own
		/// rows regardless of Entail, then ancestors' and global rows only when Entail is set.
		/// Example: page has Title with Entail false, parent has Title and Color with Entail true,
		/// giving the page's Title and the parent's Color.
		/// </summary>
		public WebAttributeCollection GetAllCumulatedEffectiveAttributes(WebPage page)
		{
			List<WebAttribute> result = new List<WebAttribute>();

			doGetAllCumulatedEffectiveAttributes(0, result, page);

			return new WebAttributeCollection(result.ToArray());
		}

		private void doGetAllCumulatedEffectiveAttributes(int level, List<WebAttribute> result, WebPage page)
		{
			// A null page stands for the level above the last folder, where the global rows are
			// read and the recursion stops. A null starting page is level 0, so all global rows
			// count.
			WebAttributeCollection attributes = (null == page) ? GetAttributes() : GetAttributes(page);

			if (null != attributes)
			{
				foreach (WebAttribute attribute in attributes)
				{
					if (0 == level || attribute.Entail)
					{
						if (result.FindIndex(delegate(WebAttribute x)
								{
									return 0 == string.Compare(x.Name, attribute.Name, true);
								}) < 0)
						{
							result.Add(attribute);
						}
					}
				}
			}

			if (null != page)
			{
				doGetAllCumulatedEffectiveAttributes(level + 1, result, page.ParentPageOrProjectFolder);
			}
		}

		/// <summary>
		/// Same rules as GetAllCumulatedEffectiveAttributes within one category; a null or empty
		/// category yields nothing at the global level.
		/// </summary>
		public WebAttributeCollection GetAllCumulatedEffectiveAttributesByCategory(string categoryName, WebPage page)
		{
			List<WebAttribute> result = new List<WebAttribute>();

			doGetAllCumulatedEffectiveAttributesByCategory(0, result, categoryName, page);

			return new WebAttributeCollection(result.ToArray());
		}

		private void doGetAllCumulatedEffectiveAttributesByCategory(int level, List<WebAttribute> result, string categoryName, WebPage page)
		{
			WebAttributeCollection attributes = (null == page) ? GetAttributesByCategory(categoryName) : GetAttributesByCategory(categoryName, page);

			if (null != attributes)
			{
				foreach (WebAttribute attribute in attributes)
				{
					if (0 == level || attribute.Entail)
					{
						if (result.FindIndex(delegate(WebAttribute x)
						{
							return 0 == string.Compare(x.Name, attribute.Name, true);
						}) < 0)
						{
							result.Add(attribute);
						}
					}
				}
			}

			if (null != page)
			{
				doGetAllCumulatedEffectiveAttributesByCategory(level + 1, result, categoryName, page.ParentPageOrProjectFolder);
			}
		}

		#region WebGlobalAttributeManagerCache

		/// <summary>
		/// Plain list of the global rows without its own locking; WebAttributeManager calls it
		/// under _cacheLock except during its own construction.
		/// </summary>
		internal class WebGlobalAttributeManagerCache
		{
			private readonly WebAttributeManager _manager;
			private readonly List<WebAttribute> _cachedItems = new List<WebAttribute>();

			public WebGlobalAttributeManagerCache(WebAttributeManager manager)
			{
				_manager = manager;

				// Loads at once, so creating the cache already queries the database.
				Refill();
			}

			public void Refill()
			{
				// Appends every current global row without removing old ones, so callers clear
				// first.
				WebAttributeCollection col = _manager.GetAttributes();

				foreach (WebAttribute attribute in col)
				{
					_cachedItems.Add(attribute);
				}
			}


			public void Clear()
			{
				_cachedItems.Clear();
			}


			public WebAttributeCollection All
			{
				// Builds a new WebAttributeCollection from the list on every read.
				get { return new WebAttributeCollection(_cachedItems); }
			}

			public WebAttribute FindByID(int id)
			{
				return _cachedItems.Find(delegate(WebAttribute item)
					{
						return item.ID == id;
					});
			}

			/// <summary>
			/// Exact, case-sensitive name match returning the first hit in load order, which is
			/// name order from GetAttributes.
			/// </summary>
			public WebAttribute FindByName(string name)
			{
				return _cachedItems.Find(delegate(WebAttribute item)
				{
					return item.Name == name;
				});	
			}

			public WebAttributeCollection FindByNames(ICollection<string> names)
			{
				// Membership follows names.Contains, so case sensitivity depends on the collection
				// passed in.
				List<WebAttribute> result = _cachedItems.FindAll(delegate(WebAttribute item)
				{
					return names.Contains(item.Name);
				});

				return new WebAttributeCollection(result);
			}


			public WebAttributeCollection FindByCategory(string category)
			{
				WebAttributeCollection result = new WebAttributeCollection();

				// Find is used only to visit every item: the predicate adds case-insensitive
				// category matches to result and returns false, so the search never stops early
				// and its own return value is null.
				_cachedItems.Find(delegate(WebAttribute item)
				{
					if (0 == string.Compare(item.CategoryName, category, true))
					{
						result.Add(item);
					}

					return false;
				});

				return result;
			}
		}

		#endregion
	} // of class
} // of namespace
