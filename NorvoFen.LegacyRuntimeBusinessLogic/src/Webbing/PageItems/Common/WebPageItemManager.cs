using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBase.Collections;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.Hierarchy;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Forms;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Databases;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common
{
	/// <summary>
	/// This class is for handling WebPageItem instances.
	/// </summary>
	public class WebPageItemManager : WebManagerBase
	{
		//Constructor
		public WebPageItemManager(WebProject webProject)
			: base(webProject)
		{
		}

		/// <summary>
		/// Get total numbers of used widget assets (widgets can have multiple instances of itself).
		/// </summary>
		public int GetTotalNumberOfUsedWidgets()
		{
			// Only styles defined directly in the widgets project are counted. Inherited ones are
			// not, because of DirectOnly.
			string[] usedWidgetItemStyleNames =
				WebProject.WidgetsWebProject.StyleManager.GetAllWidgetArticleStyleNamesThatCountAsWidgets(WebStyleVisibilityKind.All, WebStyleLookupKind.DirectOnly);
				
			// If no style counts as a widget, the result is 0 and no query runs.
			if (usedWidgetItemStyleNames == null || usedWidgetItemStyleNames.Length <= 0)
				return 0;
			
			// Each name is escaped and single-quoted, so ['a','b'] becomes 'a','b'. The empty
			// check above is required because "IN ()" is not valid SQL.
			string widgetStyleNamesStr = string.Format("'{0}'", string.Join("','", usedWidgetItemStyleNames.Select(DBHelper.EscapeSql).ToArray()));
			string sql = string.Format(@"SELECT COUNT(*)
						FROM [PageItem] 
						WHERE [Style] IN ({0})", widgetStyleNamesStr);

			// The cache information names the PageItem table, so the cached count is tied to that
			// table.
			int numOfWidgets = Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(sql,
							   new DataCacheInformation(WebBubbleTable.TABLE_NAME_PageItem)));

			return numOfWidgets;
		}

		public static bool IsItemActive(WebPageItem pageItem)
		{
			return WebHelper.IsActive(pageItem.IsActive, pageItem.ActiveBegin, pageItem.ActiveEnd);
		}

		/// <summary>
		/// Get page item collection by sql.
		/// </summary>
		public WebPageItemCollection GetItemsBySql(string sql, PageRetrieveActiveMode activeMode)
		{
			DataTable table = WebProject.DataQuerier.ExecuteTable(sql, new DataCacheInformation(WebBubbleTable.TABLE_NAME_PageItem));
			if (table == null)
				return new WebPageItemCollection();

			WebPageItemCollection areas = new WebPageItemCollection();
			WebPageItem area;
			foreach (DataRow row in table.Rows)
			{
				area = CreateAndLoad(row);
				// Active filtering happens in memory after loading. The SQL itself returns active
				// and inactive rows alike.
				if (activeMode == PageRetrieveActiveMode.OnlyActive && !IsItemActive(area))
					continue;

				areas.Add(area);
			}
			return areas;
		}

		public int GetHighestPageItemPosition(WebPage page, string areaName)
		{
			int maxPosition;
			// An empty or null area name matches items whose Area is NULL as well as those that
			// are the empty string.
			if (string.IsNullOrEmpty(areaName))
			{
				maxPosition = Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(
									@"SELECT MAX([Position]) 
						FROM [PageItem] 
						WHERE [PageID]=@ID AND ([Area] IS NULL OR [Area]='')",
									WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", page.ID)),
									new DataCacheInformation(WebBubbleTable.TABLE_NAME_PageItem)));
			}
			else
			{
				maxPosition = Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(
									@"SELECT MAX([Position]) 
						FROM [PageItem] 
						WHERE [PageID]=@ID AND ([Area]=@Area)",
									WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", page.ID),
																					  WebProject.DataQuerier.CreateParameter("@Area", areaName)),
									new DataCacheInformation(WebBubbleTable.TABLE_NAME_PageItem)));
			}
			return maxPosition;
		}

		/// <summary>
		/// Generate an unique object id.
		/// </summary>
		/// <param name="ignoreID">Optional to ignore a page item with the spesified id. This is used while editing already existing items.</param>
		public string GeneratePageItemObjectID(string name, int ignoreID = -1)
		{
			string oidBase = ProducerStringHelper.MakeValidObjectID(name, "_");
			int counter = 1;
			string generatedOid;
			int sameOidCount;
			// The loop runs until a candidate is unused or the counter passes ten. Each pass is
			// one COUNT query.
			do
			{
				// Make sure we never enter an infinite loop, so give up after 10 iterations.
				if (counter > 10)
				{
					//Give up and return a new Guid.
					return Guid.NewGuid().ToString();
				}

				// The suffix is always two digits, so the base "news" gives "news_01", then
				// "news_02", and so on up to "news_10".
				generatedOid = string.Format("{0}_{1:00}", oidBase, counter++);

				// With the default ignoreID of -1, every row with this object id counts. Pass the
				// item's own ID when editing so its current id is not treated as taken.
				sameOidCount = Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(
														@"SELECT COUNT(*)
							FROM [PageItem] 
							WHERE [ObjectID]=@Oid AND [ID]<>@ID",
														WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@Oid", generatedOid),
																										  WebProject.DataQuerier.CreateParameter("@ID", ignoreID)),
														new DataCacheInformation(WebBubbleTable.TABLE_NAME_PageItem)));
			} while (sameOidCount > 0);

			return generatedOid;
		}

		/// <summary>
		/// Get a WebPageItem with the specified id.
		/// </summary>
		public WebPageItem GetPageItemByID(int id)
		{
			DataRow row = WebProject.DataQuerier.
							ExecuteRow(@"SELECT * FROM [PageItem] WHERE [ID]=@ID",
											WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", id)),
											new DataCacheInformation(WebBubbleTable.TABLE_NAME_PageItem));

			if (row != null)
				return CreateAndLoad(row);

			return null;
		}

		/// <summary>
		/// Get all page item articles with the specified style name.
		/// You need to assign the Page property yourself.
		/// </summary>
		public WebArticleCollection GetPageItemsByArticleStyleName(string styleName)
		{
			DataTable table = WebProject.DataQuerier.
								ExecuteTable(@"SELECT *
                    FROM [PageItem]
                    WHERE [Style] =@StyleName",
											WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@StyleName", styleName)),
											new DataCacheInformation(WebBubbleTable.TABLE_NAME_PageItem));
			if (table == null)
				return new WebArticleCollection();

			WebArticleCollection items = new WebArticleCollection();
			WebArticle item;
			foreach (DataRow row in table.Rows)
			{
				item = new WebArticle(WebProject);
				item.Load(row);
				items.Add(item);
			}
			return items;
		}

		/// <summary>
		/// This method is much faster when querying more than 1 page item.
		/// </summary>
		public WebPageItemCollection GetPageItemsByIDs(int[] pageItemIDs)
		{
			if (pageItemIDs.Length == 0)
				return new WebPageItemCollection();
			// ID is the secondary sort key, so items with equal Position come back in a stable
			// order. The IDs are joined into the statement text, so each must be a plain integer.
			DataTable table = WebProject.DataQuerier.
								ExecuteTable(string.Format(@"SELECT * 
				    FROM [PageItem] 
				    WHERE [ID] IN ({0})
				    ORDER BY [Position], [ID]", pageItemIDs.JoinToString(",")),
											new DataCacheInformation(WebBubbleTable.TABLE_NAME_PageItem));

			// If we have no results at all: Exit.
			if (table == null)
				return new WebPageItemCollection();

			WebPageItemCollection items = new WebPageItemCollection();
			// These items are created through the project overload, so no parent page is set on
			// them.
			items.AddRange(table.Rows.Cast<DataRow>().Select(row => CreateAndLoad(WebProject, row)));

			// If we got results: Use the rows to generate the array.
			return items;
		}

		/// <summary>
		/// Get a WebPageItem instance based on WebPageItem.ObjectID.
		/// </summary>
		public WebPageItem GetPageItemByObjectID(string oid)
		{
			DataRow row = WebProject.DataQuerier.
				ExecuteRow(@"SELECT *
					FROM [PageItem] 
					WHERE [ObjectID]=@Oid",
							WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@Oid", oid)),
							new DataCacheInformation(WebBubbleTable.TABLE_NAME_PageItem));

			if (row == null)
				return null;

			return CreateAndLoad(row);
		}

		/// <summary>
		/// Get a WebArticleCollection of WebBackpack's matching
		/// the specified backPackInfoKey.
		/// 
		/// <example>
		/// This method can return all articles with a certain book ISBN.
		/// </example>
		/// </summary>
		public WebArticleCollection GetArticlesWithBackpackInfoKey(string backPackInfoKey)
		{
			// Only backpack entries whose RefType is PageItem are considered. Rows of any item
			// type are then loaded as articles.
			DataTable table = WebProject.DataQuerier.
								ExecuteTable(string.Format(
									@"SELECT * 
					FROM [PageItem] 
					WHERE [ID] IN 
					(
						SELECT [RefID] 
						FROM [BackpackInfo] 
						WHERE [RefType]={0} AND [Name]='{1}'
					)", (int)BackpackInfoType.PageItem, DBHelper.EscapeSql(backPackInfoKey)),
										new DataCacheInformation(WebBubbleTable.TABLE_NAME_PageItem, WebBubbleTable.TABLE_NAME_Backpack_Info));
			if (table == null)
				return new WebArticleCollection();

			WebArticleCollection items = new WebArticleCollection();
			WebArticle item;
			foreach (DataRow row in table.Rows)
			{
				item = new WebArticle(WebProject);
				item.Load(row);
				items.Add(item);
			}
			return items;
		}

		// ReSharper disable UnusedMethodReturnValue.Global

		/// <summary>
		/// Get a single WebArticle matching the spesified key and value combination.
		/// </summary>
		public WebArticle GetArticleByBackpackInfoKeyValue(string backPackInfoKey, string backPackInfoValue)
		{
			DataRow row = WebProject.DataQuerier.
								ExecuteRow(string.Format(
									@"SELECT * 
					FROM [PageItem]
					WHERE [ID]=
					(
						SELECT TOP 1 [RefID] 
						FROM [BackpackInfo] 
						WHERE [RefType]={0} AND [Name]='{1}' AND [Value]='{2}'
						
					)", (int)BackpackInfoType.PageItem, DBHelper.EscapeSql(backPackInfoKey), DBHelper.EscapeSql(backPackInfoValue)),
											new DataCacheInformation(WebBubbleTable.TABLE_NAME_PageItem, WebBubbleTable.TABLE_NAME_Backpack_Info));
			if (row == null)
				return null;

			WebArticle article = new WebArticle(WebProject);
			article.Load(row);
			return article;
		}
		// ReSharper restore UnusedMethodReturnValue.Global

		/// <summary>
		/// This method checks if the specified objectID is in use by
		/// another WebPageItem instance.
		/// 
		/// <remarks>
		/// A WebPageItem with the specified id will be ignored in this check.
		/// </remarks>
		/// </summary>
		public bool IsPageItemObjectIDInUse(string objectID, int ignoreID = 0)
		{
			// A null or empty object id is never reported as in use, and no query runs. Note the
			// default ignoreID here is 0, not -1 as in GeneratePageItemObjectID.
			if (String.IsNullOrEmpty(objectID))
				return false;

			int res = Convert.ToInt32(WebProject.DataQuerier.
										ExecuteValue(@"SELECT COUNT(*)
						FROM [PageItem]
						WHERE [ObjectID]=@Oid AND [ID]<>@ID",
													WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@Oid", objectID),
																									  WebProject.DataQuerier.CreateParameter("@ID", ignoreID)),
													new DataCacheInformation(WebBubbleTable.TABLE_NAME_PageItem)));
			return res > 0;
		}

		public WebPageItemCollection GetPageItems(WebPage page)
		{
			DataTable table = WebProject.DataQuerier.
								ExecuteTable(@"SELECT * 
				FROM [PageItem] 
				WHERE [PageID]=@ID
				ORDER BY [Position], [ID]",
											WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", page.ID)),
											new DataCacheInformation(WebBubbleTable.TABLE_NAME_PageItem));
			if (table == null)
				return new WebPageItemCollection();

			WebPageItemCollection areas = new WebPageItemCollection();
			// These items get the given page as their parent. Here the page overload is used
			// instead of the project one.
			areas.AddRange(table.Rows.Cast<DataRow>().Select(row => CreateAndLoad(page, row)));
			return areas;
		}

		/// <summary>
		/// Fill initial values in the specified page item from the specified collection.
		/// </summary>
		public static void FillInitialValues(WebArticle item, StringObjectDictionary additionalValues)
		{
			if (additionalValues != null && additionalValues.Count > 0)
			{
				foreach (string key in additionalValues.Keys)
				{
					object val = additionalValues[key];
					// Null values are skipped, so they never clear a value already set on the
					// item. Keys in the dictionary overwrite existing values of the same name.
					if (val != null)
						item.Values[key] = val;
				}
			}
		}

		public static void FillDefaultValuesFromStyle(WebArticle item, WebStyleBase style = null, WebStyleLookupKind lookupKind = WebStyleLookupKind.Bubble)
		{
			// When no style is passed, it is resolved from the item with the given lookup kind
			// (Bubble by default). The style must resolve to non-null, since it is dereferenced
			// below.
			if (style == null)
				style = item.GetStyle(lookupKind);

			// Order matters: style defaults are written first, then field definition defaults. A
			// field default overwrites a style default with the same name.
			fillDefaultsFromStyle(item, style);

			// Fill default field values if the field definition has defined any default values.
			string defaultValue;
			foreach (WebStyleFieldDefinitionBase fieldDefinition in style.GetFieldDefinitionsAllFlat())
			{
				defaultValue = fieldDefinition.DefaultValue;
				// Empty defaults are skipped, so they never overwrite an existing value.
				if (!string.IsNullOrEmpty(defaultValue))
					item.Values[fieldDefinition.Name] = defaultValue;
			}
		}

		/// <summary>
		/// Fill default values from the specified style in the specified web page item.
		/// </summary>
		private static void fillDefaultsFromStyle(WebArticle article, WebStyleBase articleStyle)
		{
			// Defaults whose name starts with "_" are never copied. Defaults with an empty or null
			// value are skipped.
			foreach (StyleDefault styleDefault in articleStyle.Defaults.Where(d => !d.Name.StartsWith("_")).Where(styleDefault => !string.IsNullOrEmpty(styleDefault.Value)))
				article.Values[styleDefault.Name] = styleDefault.Value;
		}

		public void FillDefaultValuesFromStyle(WebDatabaseItem item)
		{
			fillDefaultValuesFromStyle(item, WebStyleLookupKind.Bubble);
		}

		private static void fillDefaultValuesFromStyle(WebDatabaseItem item, WebStyleLookupKind lookupKind)
		{
			// The style is looked up by the database's style name. A null result would fail in the
			// loop below.
			WebDatabaseStyle databaseStyle = item.WebProject.StyleManager.GetDatabaseStyleByName(item.Database.StyleName, lookupKind);
			string defaultValue;
			foreach (WebStyleFieldDefinitionBase fieldDefinition in databaseStyle.GetFieldDefinitionsAllFlat())
			{
				defaultValue = fieldDefinition.DefaultValue;
				if (!string.IsNullOrEmpty(defaultValue))
					item.Values[fieldDefinition.Name] = defaultValue;
			}
		}

		/// <summary>
		/// Returns a new WebArticle on the specified parent page
		/// that is properly setup to represent the specified form.
		/// </summary>
		public WebArticle FactoryFormArticle(WebPage parentPage, WebFormAsset form)
		{
			// Critical! Make sure the needed page item style exists.
			WebProject.StyleManager.CheckExistsArticleStyle(WebProjectHelper.MetaInfoFormArticleStyleName);

			WebArticle formArticle = new WebArticle(WebProject)
			{
				Name = WebProjectHelper.MetaInfoFormName,
				StyleName = WebProjectHelper.MetaInfoFormArticleStyleName,
				ItemTemplateName = WebProjectHelper.MetaInfoStandardName,
				MetaInfo = PageItemMetaInfo.Form,
				Page = parentPage
			};

			// This is called after the properties above are set, so the template is chosen for the
			// form style and name assigned here.
			formArticle.SetDefaultItemTemplate();

			// This stores a reference to the form built from its object id and the Form object
			// type. This is how the article is linked to the form.
			formArticle.Values[WebProjectHelper.MetaInfoFormStyleFieldName] = WebHelper.BuildObjectIDString(form.ObjectID, ObjectType.Form);

			return formArticle;
		}

		/// <summary>
		/// Create and load a WebPageItem from the specified parent and data row.
		/// This method will also determine the article type from database row results.
		/// </summary>
		public WebPageItem CreateAndLoad(WebPage parent, DataRow row)
		{
			// Get PageItemType by database result.
			int itemType;
			// The Type column decides which subclass is created. Any value other than Article or
			// Database throws, with the row dumped into the message.
			DBHelper.ReadField(out itemType, row["Type"]);
			PageItemType pageItemType = (PageItemType)itemType;

			// Get PageItem style name by database result..?
			string styleName;
			DBHelper.ReadField(out styleName, row["Style"]);

			WebPageItem item;
			switch (pageItemType)
			{
				case PageItemType.Article:
					// The page-based constructor is used here so the item gets its parent page.
					// The project overload below leaves it unset.
					item = new WebArticle(parent);
					break;
				case PageItemType.Database:
					item = new WebDatabase(parent);
					break;
				default:
					throw new ApplicationException(string.Format(Resources.Str_WebPageItemManager_UnknownPageItemType, DumpBuilder.Dump(row)));
			}
			// Load runs after construction, so the row's values are applied to an object of the
			// right subclass.
			item.Load(row);
			return item;
		}

		/// <summary>
		/// Create a WebPageItem from the specified data row, and
		/// load it with database values.
		/// </summary>
		public WebPageItem CreateAndLoad(DataRow row)
		{
			return CreateAndLoad(WebProject, row);
		}

		/// <summary>
		/// This is static so it can be called without a manager instance. The same Type dispatch
		/// rules apply as in the page overload.
		/// </summary>
		internal static WebPageItem CreateAndLoad(WebProject webProject, DataRow row)
		{
			// Get PageItemType by database result.
			int itemType;
			DBHelper.ReadField(out itemType, row["Type"]);
			PageItemType pageItemType = (PageItemType)itemType;

			// Get PageItem style name by database result..?
			string styleName;
			DBHelper.ReadField(out styleName, row["Style"]);

			WebPageItem item;
			switch (pageItemType)
			{
				case PageItemType.Article:
					item = new WebArticle(webProject);
					break;
				case PageItemType.Database:
					item = new WebDatabase(webProject);
					break;
				default:
					throw new ApplicationException(string.Format(Resources.Str_WebPageItemManager_UnknownPageItemType, DumpBuilder.Dump(row)));
			}
			item.Load(row);
			return item;
		}

		/// <summary>
		/// Get all WebArticle instances.
		/// </summary>
		public IEnumerable<WebArticle> GetAllArticles(PageItemRetrieveActiveMode filter)
		{
			string sql;

			switch (filter)
			{
				case PageItemRetrieveActiveMode.OnlyInactive:
					sql = string.Format(@"SELECT * 
 						FROM [PageItem]
						WHERE ([Type]={0}) AND [Active]=$(false)", (int)PageItemType.Article);
					break;
				case PageItemRetrieveActiveMode.OnlyActive:
					sql = string.Format(@"SELECT * 
 						FROM [PageItem]
						WHERE ([Type]={0}) AND [Active]=$(true)", (int)PageItemType.Article);
					break;
				default:
					sql = string.Format(@"SELECT *
 						FROM [PageItem]
						WHERE ([Type]={0})", (int)PageItemType.Article);
					break;
			}

			DataTable table = WebProject.DataQuerier.
								ExecuteTable(sql, new DataCacheInformation(WebBubbleTable.TABLE_NAME_PageItem));

			if (table == null)
				return new WebArticleCollection();

			WebArticleCollection items = new WebArticleCollection();
			foreach (DataRow row in table.Rows)
			{
				var item = new WebArticle(WebProject);
				item.Load(row);

				// Don't add broken page items.
				if (!EmptyHelper.IsNullOrEmpty(item))
					items.Add(item);
			}

			// An empty result comes back in two forms: an empty collection when the query yields
			// no table, and null when rows exist but none survive the filter. Callers must handle
			// both.
			return items.Count > 0 ? items : null;
		}

		/// <summary>
		/// Get all WebDatabase instances.
		/// </summary>
		public IEnumerable<WebDatabase> GetAllDatabases(PageItemRetrieveActiveMode filter)
		{
			string sql;

			switch (filter)
			{
				case PageItemRetrieveActiveMode.OnlyInactive:
					sql = string.Format(@"SELECT * 
 						FROM [PageItem]
						WHERE ([Type]={0}) AND [Active]=$(false)", (int)PageItemType.Database);
					break;
				case PageItemRetrieveActiveMode.OnlyActive:
					sql = string.Format(@"SELECT * 
 						FROM [PageItem]
						WHERE ([Type]={0}) AND [Active]=$(true)", (int)PageItemType.Database);
					break;
				default:
					sql = string.Format(@"SELECT *
 						FROM [PageItem]
						WHERE ([Type]={0})", (int)PageItemType.Database);
					break;
			}

			DataTable table = WebProject.DataQuerier.ExecuteTable(sql, new DataCacheInformation(WebBubbleTable.TABLE_NAME_PageItem));

			if (table == null)
				return new WebDatabaseCollection();

			WebDatabaseCollection items = new WebDatabaseCollection();
			foreach (DataRow row in table.Rows)
			{
				var item = new WebDatabase(WebProject);
				item.Load(row);

				// Don't add broken page items.
				if (!EmptyHelper.IsNullOrEmpty(item))
					items.Add(item);
			}

			// Same rule as for articles: null when nothing passes the filter, and an empty
			// collection when there is no table.
			return items.Count > 0 ? items : null;
		}

		/// <summary>
		/// Get a collection of WebArticle's whose style matches the specified meta info.
		/// </summary>
		public WebArticleCollection GetArticlesWithMetaInfo(PageItemMetaInfo metaInfo, PageItemRetrieveActiveMode filter)
		{
			WebArticleStyle articleStyle = WebProject.StyleManager.GetArticleStyleByMetaInfo(metaInfo, WebStyleLookupKind.Bubble);
			if (articleStyle != null)
				return getArticlesWithStyle(filter, articleStyle.Name);

			return new WebArticleCollection();
		}

		public WebArticleCollection getArticlesWithStyle(PageItemRetrieveActiveMode filter, string styleName)
		{
			string sql;

			switch (filter)
			{
				case PageItemRetrieveActiveMode.OnlyInactive:
					sql = string.Format(@"SELECT * 
 						FROM [PageItem]
						WHERE ([PageItem].[Type]={0}) AND [PageItem].[Active]=$(false)
						AND [PageItem].[Style]='{1}'",
						(int)PageItemType.Article, DBHelper.EscapeSql(styleName));
					break;
				case PageItemRetrieveActiveMode.OnlyActive:
					sql = string.Format(@"SELECT * 
 						FROM [PageItem]
						WHERE ([PageItem].[Type]={0}) AND [PageItem].[Active]=$(true)
						AND [PageItem].[Style]='{1}'",
						(int)PageItemType.Article, DBHelper.EscapeSql(styleName));
					break;
				default:
					sql = string.Format(@"SELECT *
 						FROM [PageItem]
						WHERE ([PageItem].[Type]={0})
						AND [PageItem].[Style]='{1}'",
						(int)PageItemType.Article, DBHelper.EscapeSql(styleName));
					break;
			}

			DataTable table = WebProject.DataQuerier.
								ExecuteTable(sql,
										new DataCacheInformation(WebBubbleTable.TABLE_NAME_PageItem));
			if (table == null)
				return new WebArticleCollection();

			WebArticleCollection items = new WebArticleCollection();
			foreach (DataRow row in table.Rows)
			{
				var item = new WebArticle(WebProject);
				item.Load(row);

				// Don't add broken page items.
				if (!EmptyHelper.IsNullOrEmpty(item))
					items.Add(item);
			}

			// Returns null rather than an empty collection when no loaded item passes the filter.
			return items.Count > 0 ? items : null;
		}

		/// <summary>
		/// Get a collection of WebArticle's on active pages
		/// whose Rss flag matches the specified value.
		/// </summary>
		/// <param name="limitToPageAndChildPages">Limits page items to specified page. Null to retrieve all pages.</param>
		public WebArticleCollection GetAllArticlesWithRssFlag(WebPage limitToPageAndChildPages, PageItemRetrieveActiveMode filter, bool rssFlag)
		{
			// This is the same $(…) token the Active conditions use, so the RSS flag is compared
			// the same way.
			string rssCondition = rssFlag ? "$(true)" : "$(false)";

			string sql;

			switch (filter)
			{
				case PageItemRetrieveActiveMode.OnlyInactive:
					sql = string.Format(@"SELECT * 
 						FROM [PageItem]
						WHERE ([PageItem].[Type]={0}) AND [PageItem].[Active]=$(false)
						AND [PageItem].[RssFlag]={1}",
						(int)PageItemType.Article, rssCondition);
					break;
				case PageItemRetrieveActiveMode.OnlyActive:
					sql = string.Format(@"SELECT * 
 						FROM [PageItem]
						WHERE ([PageItem].[Type]={0}) AND [PageItem].[Active]=$(true)
						AND [PageItem].[RssFlag]={1}",
						(int)PageItemType.Article, rssCondition);
					break;
				default:
					sql = string.Format(@"SELECT *
 						FROM [PageItem]
						WHERE ([PageItem].[Type]={0})
						AND [PageItem].[RssFlag]={1}",
						(int)PageItemType.Article, rssCondition);
					break;
			}

			// Limit page items to the specified page and all child pages?
			if (!EmptyHelper.IsNullOrEmpty(limitToPageAndChildPages))
			{
				string parentPageIDs = Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToString(
				WebProject.DataQuerier.ExecuteValue(string.Format(@"SELECT [ParentPageIDs] 
									FROM [Page] 
									WHERE [ID]={0}", limitToPageAndChildPages.ID),
										new DataCacheInformation(WebBubbleTable.TABLE_NAME_Page)));
				// This builds this page's own segment of the ancestor chain. With ParentPageIDs
				// "P", ID 42 and type name T, the segment is "P-42(T)-". Child pages store a chain
				// that contains this segment, so LIKE '%…%' finds every descendant at any depth.
				string parentPageIDStr = string.Format("{0}-{1}({2})-", parentPageIDs, limitToPageAndChildPages.ID, ((IHierarchy)limitToPageAndChildPages).HierarchyItemTypeName);
				// Items directly on the limiting page are matched by PageID. Items on descendant
				// pages are matched through the ParentPageIDs pattern.
				sql = sql + string.Format(@" AND 
					(
						[PageItem].[PageID] = {0} OR
						[PageItem].[PageID] IN
						(
							SELECT [Page].[ID]
							FROM [Page]
							WHERE [Page].[ParentPageIDs] LIKE '%{1}%'
						)
					)", limitToPageAndChildPages.ID, parentPageIDStr);
			}
			// Make sure associated page is active..
			sql = sql + @" AND [PageItem].[PageID] IN
				(
					SELECT [Page].[ID]
					FROM [Page]
					WHERE [Page].[Active]=$(true)
				)";

			var dataCacheInformation = new DataCacheInformation(WebBubbleTable.TABLE_NAME_PageItem, WebBubbleTable.TABLE_NAME_Page);

			DataTable table = WebProject.DataQuerier.
								ExecuteTable(sql, dataCacheInformation);
			if (table == null)
				return new WebArticleCollection();

			WebArticleCollection items = new WebArticleCollection();
			foreach (DataRow row in table.Rows)
			{
				var item = new WebArticle(WebProject);
				item.Load(row);

				// Don't add broken page items.
				if (!EmptyHelper.IsNullOrEmpty(item))
					items.Add(item);
			}

			// Returns null rather than an empty collection when no loaded item passes the filter.
			return items.Count > 0 ? items : null;
		}

		/// <summary>
		/// Get the article with the spesified id.
		/// </summary>
		public WebArticle GetArticleByID(int id)
		{
			// IDs of zero or below return null without querying.
			if (id <= 0)
				return null;

			DataRow row = WebProject.DataQuerier
										.ExecuteRow(string.Format(@"SELECT * FROM [PageItem] WHERE [ID]={0}", id), new DataCacheInformation(WebBubbleTable.TABLE_NAME_PageItem));
			if (row == null)
				return null;

			// The row is loaded as an article whatever its Type column holds.
			var item = new WebArticle(WebProject);
			item.Load(row);

			// Don't add broken page items.
			if (!EmptyHelper.IsNullOrEmpty(item))
				return item;

			return null;
		}

		/// <summary>
		/// Get the database with the spesified id.
		/// </summary>
		public WebDatabase GetDatabaseByID(int id)
		{
			// IDs of zero or below return null without querying.
			if (id <= 0)
				return null;

			DataRow row = WebProject.DataQuerier
										.ExecuteRow(string.Format(@"SELECT * 
 						FROM [PageItem]
						WHERE [ID]={0}", id), new DataCacheInformation(WebBubbleTable.TABLE_NAME_PageItem));
			if (row == null)
				return null;

			// The row is loaded as a database whatever its Type column holds.
			var item = new WebDatabase(WebProject);
			item.Load(row);

			// Don't add broken page items.
			if (!EmptyHelper.IsNullOrEmpty(item))
				return item;

			return null;
		}

		/// <summary>
		/// Check change a page's file extension to match the spesified webpage item.
		/// 
		/// <remarks>
		/// Be careful that you have write access to the page when calling this method.
		/// </remarks>
		/// </summary>
		public static void CheckChangePageExtensionToMatchItemTemplate(WebArticle article)
		{
			string itemTemplateName = article.ItemTemplateName;
			string styleName = article.StyleName;
			// The template is taken from the primary template project by template name and style
			// name. A null result would fail on the next line.
			ItemTemplate itemTemplate = article.WebProject.SettingsTemplateLink.PrimaryTemplateProject.ItemTemplateManager.GetItemTemplate(itemTemplateName, styleName);
			string requiredPageFileType = itemTemplate.RequiredPageFileType;
			// Templates with no required file type leave the page untouched.
			if (string.IsNullOrEmpty(requiredPageFileType))
				return;

			WebPage page = article.Page;
			// A null file type counts as empty, so a required type always differs from it.
			string pageFileType = page.FileType ?? string.Empty;
			// The comparison ignores case, so "HTML" and "html" match and nothing is stored.
			if (string.Compare(pageFileType, requiredPageFileType, StringComparison.OrdinalIgnoreCase) == 0)
				return;

			// The page is only written when the type really changes. Store persists it
			// immediately.
			page.FileType = requiredPageFileType;
			page.Store();
		}
	}
}
