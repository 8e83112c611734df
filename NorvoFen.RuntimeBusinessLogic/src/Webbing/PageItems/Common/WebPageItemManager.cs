/*
 * Reads, counts and builds page items held in the PageItem table of a web project, turning rows
 * into article or database objects. Every read goes through the project's DataQuerier together
 * with a DataCacheInformation that names the tables the query depends on: PageItem, plus Page or
 * BackpackInfo when a subquery reads them. The CreateAndLoad overloads pick the object class from
 * the Type column, while several list and lookup methods build WebArticle or WebDatabase directly
 * and drop items that EmptyHelper reports as empty. Static helpers fill an item's Values from
 * style defaults, field-definition defaults or caller-supplied values. Another helper changes a
 * page's file extension to match what an article's item template requires.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Data.Common;
	using System.Linq;

	using NorvoFen.CommonInterfaces;
	using NorvoFen.RuntimeBase.Collections;
	using NorvoFen.RuntimeBase.Model;
	using NorvoFen.RuntimeBase.Sys;
	using NorvoFen.RuntimeBusinessLogic.Hierarchy;
	using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Forms;
	using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
	using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
	using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles;
	using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Databases;
	using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
	using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
	using NorvoFen.RuntimeBusinessLogic.Webbing.Styles;
	using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions;

	using Ralvenor.VoyagerLibrary.Common;
	using Ralvenor.VoyagerLibrary.Data;
	using Ralvenor.VoyagerLibrary.Data.Base;
	using Ralvenor.VoyagerLibrary.Data.Caching;

	using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;

	/// <summary>
	/// Each instance works against the WebProject passed to the base constructor, so all queries
	/// and created items belong to that one project.
	/// </summary>
	public class WebPageItemManager : WebManagerBase
	{
		public WebPageItemManager(WebProject webProject)
			: base(webProject)
		{
		}

		/// <summary>
		/// Counts page items whose Style is one of the widget project's article style names that
		/// count as widgets, using all visibilities and direct lookup only.
		/// </summary>
		public int GetTotalNumberOfUsedWidgets()
		{
			var widgetNames = WebProject.WidgetsWebProject.StyleManager
				.GetAllWidgetArticleStyleNamesThatCountAsWidgets(WebStyleVisibilityKind.All, WebStyleLookupKind.DirectOnly);

			// With no widget names the IN list would be empty, so the method returns 0 without
			// querying.
			if (widgetNames == null || widgetNames.Length <= 0)
			{
				return 0;
			}

			// Each name is escaped, then wrapped in quotes and joined; the names Foo and Bar give
			// the list 'Foo','Bar'.
			string filter = string.Format("'{0}'", string.Join("','", widgetNames.Select(DBHelper.EscapeSql).ToArray()));

			string sql = string.Format(
					@"SELECT COUNT(*)
						FROM [PageItem] 
						WHERE [Style] IN ({0})", filter);

			var info = new DataCacheInformation(DataCacheType.PageItem);

			// COUNT(*) returns a single scalar, which Convert.ToInt32 turns into the result.
			int count = Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(sql, info));
			return count;
		}

		/// <summary>
		/// The result comes entirely from WebHelper.IsActive, given the item's active flag and its
		/// begin and end bounds.
		/// </summary>
		public static bool IsItemActive(WebPageItem pageItem)
		{
			return WebHelper.IsActive(
				pageItem.IsActive,
				pageItem.ActiveBegin,
				pageItem.ActiveEnd);
		}

		/// <summary>
		/// Runs caller-built SQL. Each row goes to CreateAndLoad, which reads the Type and Style
		/// columns, so the query must select those columns and whatever Load needs.
		/// PageActiveMode.All keeps every row; any other mode keeps only items that IsItemActive
		/// accepts.
		/// </summary>
		public WebPageItemCollection GetItemsBySql(string sql, PageActiveMode activeMode)
		{
			var info = new DataCacheInformation(DataCacheType.PageItem);
			var table = WebProject.DataQuerier.ExecuteTable(sql, info);
			// A null table gives an empty collection rather than null.
			if (table == null)
			{
				return new WebPageItemCollection();
			}
			WebPageItemCollection collection = new WebPageItemCollection();
			foreach (DataRow row in table.Rows)
			{
				var item = CreateAndLoad(row);
				if (activeMode == PageActiveMode.All || IsItemActive(item))
				{
					collection.Add(item);
				}
			}
			return collection;
		}

		/// <summary>
		/// Returns the highest Position among a page's items in one area. A null or empty areaName
		/// matches rows whose Area is NULL or an empty string, so both ways of storing no area
		/// count as the same area.
		/// </summary>
		public int GetHighestPageItemPosition(WebPage page, string areaName)
		{
			if (string.IsNullOrEmpty(areaName))
			{
				// Try to select and pick up the value somehow
				return Convert.ToInt32(
					WebProject.DataQuerier.ExecuteValue(
					@"SELECT MAX([Position]) 
						FROM [PageItem] 
						WHERE [PageID]=@ID AND ([Area] IS NULL OR [Area]='')",
					WebProject.DataQuerier.CreateParameterCollection(
						WebProject.DataQuerier.CreateParameter("@ID", page.ID)),
					new DataCacheInformation(DataCacheType.PageItem)));
			}
			else
			{
				// Try to select and pick up the value somehow
				return Convert.ToInt32(
					WebProject.DataQuerier.ExecuteValue(
					@"SELECT MAX([Position]) 
						FROM [PageItem] 
						WHERE [PageID]=@ID AND ([Area]=@Area)",
					WebProject.DataQuerier.CreateParameterCollection(
						WebProject.DataQuerier.CreateParameter("@ID", page.ID),
						WebProject.DataQuerier.CreateParameter("@Area", areaName)),
					new DataCacheInformation(DataCacheType.PageItem)));
			}
		}

		/// <summary>
		/// The name is first made into a valid object ID with "_" as the replacement text. Suffixes
		/// _01 through _10 are then tried in turn, and the first one that no other item uses is
		/// returned. The unsuffixed ID itself is never returned. ignoreID keeps the item being
		/// renamed from colliding with itself.
		/// </summary>
		public string GeneratePageItemObjectID(string name, int ignoreID = -1)
		{
			string oid = ProducerStringHelper.MakeValidObjectID(name, "_");

			int i = 1;
			while (true)
			{
				// After ten taken suffixes (i has reached 11), a new GUID string is returned
				// instead, with no database check and no link to the name.
				if (i > 10)
				{
					var guid = Guid.NewGuid();
					return guid.ToString();
				}

				// The format {1:00} pads to two digits, so i = 1 gives News_01 and i = 10 gives
				// News_10. The post-increment makes the next pass try the next number.
				string tryOid = string.Format("{0}_{1:00}", oid, i++);
				int valid =
					Convert.ToInt32(
					WebProject.DataQuerier.ExecuteValue(
						@"SELECT COUNT(*)
							FROM [PageItem] 
							WHERE [ObjectID]=@Oid AND [ID]<>@ID",
						WebProject.DataQuerier.CreateParameterCollection(
							WebProject.DataQuerier.CreateParameter("@Oid", tryOid),
							WebProject.DataQuerier.CreateParameter("@ID", ignoreID)),
						new DataCacheInformation(DataCacheType.PageItem)));
				// A count of zero means no other row has this ObjectID, so the suffixed ID is
				// taken.
				if (valid == 0)
				{
					oid = tryOid;
					break;
				}
			}
			return oid;
		}

		/// <summary>
		/// The item can be either type, because CreateAndLoad picks the class from the row. The
		/// method returns null when no row has the ID.
		/// </summary>
		public WebPageItem GetPageItemByID(int id)
		{
			DataRow row =
					WebProject.DataQuerier.ExecuteRow(
					@"SELECT * FROM [PageItem] WHERE [ID]=@ID",
					WebProject.DataQuerier.CreateParameterCollection(
						WebProject.DataQuerier.CreateParameter("@ID", id)),
					new DataCacheInformation(DataCacheType.PageItem));
			if (row != null)
			{
				return CreateAndLoad(row);
			}
			return null;
		}

		/// <summary>
		/// Every matching row is loaded as a WebArticle, whatever its Type column says, and no
		/// active or empty filtering is applied.
		/// </summary>
		public WebArticleCollection GetPageItemsByArticleStyleName(string styleName)
		{
			// Check for rows
			DataTable table =
					WebProject.DataQuerier.ExecuteTable(
					@"SELECT *
                    FROM [PageItem]
                    WHERE [Style] =@StyleName",
					WebProject.DataQuerier.CreateParameterCollection(
						WebProject.DataQuerier.CreateParameter("@StyleName", styleName)),
					new DataCacheInformation(DataCacheType.PageItem));
			if (table == null)
			{
				return new WebArticleCollection();
			}

			// Add to collection
			WebArticleCollection collection = new WebArticleCollection();
			foreach (DataRow row in table.Rows)
			{
				// Create page item
				WebArticle a = new WebArticle(WebProject);

				// Load the page item
				a.Load(row);

				// Add it
				collection.Add(a);
			}

			// Return
			return collection;
		}

		/// <summary>
		/// The IDs are joined into the IN list with commas, and rows are ordered by Position and
		/// then by ID. The project-level CreateAndLoad builds the items, so they are constructed
		/// from the project rather than from a page object.
		/// </summary>
		public WebPageItemCollection GetPageItemsByIDs(int[] pageItemIDs)
		{
			// Check for rows
			var table =
					WebProject.DataQuerier.ExecuteTable(
					string.Format(
					@"SELECT * 
				    FROM [PageItem] 
				    WHERE [ID] IN ({0})
				    ORDER BY [Position], [ID]",
					pageItemIDs.JoinToString(",")),
					new DataCacheInformation(DataCacheType.PageItem));
			if (table == null)
			{
				return new WebPageItemCollection();
			}
			var collection = new WebPageItemCollection();
			collection.AddRange(
				from DataRow row in table.Rows
				select CreateAndLoad(WebProject, row));
			return collection;
		}

		/// <summary>
		/// Looks an item up by ObjectID through CreateAndLoad, so either type can come back. The
		/// method returns null when no row matches.
		/// </summary>
		public WebPageItem GetPageItemByObjectID(string oid)
		{
			DataRow row = WebProject.DataQuerier.ExecuteRow(
					@"SELECT *
					FROM [PageItem] 
					WHERE [ObjectID]=@Oid",
					WebProject.DataQuerier.CreateParameterCollection(
						WebProject.DataQuerier.CreateParameter("@Oid", oid)),
					new DataCacheInformation(DataCacheType.PageItem));
			if (row == null)
			{
				return null;
			}
			return CreateAndLoad(row);
		}

		/// <summary>
		/// Returns articles whose ID appears as RefID in BackpackInfo rows whose RefType is
		/// PageItemArticleSummary and whose Name equals the key. The cache information lists both
		/// tables because the result depends on both.
		/// </summary>
		public WebArticleCollection GetArticlesWithBackpackInfoKey(string backPackInfoKey)
		{
			// Check for rows
			DataTable table =
					WebProject.DataQuerier.ExecuteTable(
					string.Format(
					@"SELECT * 
					FROM [PageItem] 
					WHERE [ID] IN 
					(
						SELECT [RefID] 
						FROM [BackpackInfo] 
						WHERE [RefType]={0} AND [Name]='{1}'
					)",
					(int)FactoryType.PageItemArticleSummary,
					DBHelper.EscapeSql(backPackInfoKey)),
					new DataCacheInformation(DataCacheType.PageItem, DataCacheType.BackpackInfo));
			if (table == null)
			{
				return new WebArticleCollection();
			}

			// Add to collection
			WebArticleCollection collection = new WebArticleCollection();
			foreach (DataRow row in table.Rows)
			{
				// Create page item
				WebArticle a = new WebArticle(WebProject);

				// Load the page item
				a.Load(row);

				// Add it
				collection.Add(a);
			}

			// Return
			return collection;
		}

		/// <summary>
		/// TOP 1 keeps the subquery to one RefID, so the = comparison stays valid when several
		/// BackpackInfo rows share the key and value. Without an ORDER BY, which of them wins is
		/// not fixed.
		/// </summary>
		public WebArticle GetArticleByBackpackInfoKeyValue(
			string backPackInfoKey,
			string backPackInfoValue)
		{
			DataRow row =
					WebProject.DataQuerier.ExecuteRow(
					string.Format(
					@"SELECT * 
					FROM [PageItem]
					WHERE [ID]=
					(
						SELECT TOP 1 [RefID] 
						FROM [BackpackInfo] 
						WHERE [RefType]={0} AND [Name]='{1}' AND [Value]='{2}'
						
					)",
					(int)FactoryType.PageItemArticleSummary,
					DBHelper.EscapeSql(backPackInfoKey),
					DBHelper.EscapeSql(backPackInfoValue)),
					new DataCacheInformation(DataCacheType.PageItem, DataCacheType.BackpackInfo));
			// The method returns null when no article matches. Otherwise the row is loaded as a
			// WebArticle without checking its Type.
			if (row == null)
			{
				return null;
			}
			WebArticle a = new WebArticle(WebProject);
			a.Load(row);
			return a;
		}

		/// <summary>
		/// A null or empty objectID is reported as unused without querying. Pass the item's own ID
		/// as ignoreID so it does not count itself; item 42 checking its own ObjectID Intro passes
		/// 42.
		/// </summary>
		public bool IsPageItemObjectIDInUse(string objectID, int ignoreID = 0)
		{
			if (string.IsNullOrEmpty(objectID))
			{
				return false;
			}
			var count =
					Convert.ToInt32(
					WebProject.DataQuerier.ExecuteValue(
						@"SELECT COUNT(*)
						FROM [PageItem]
						WHERE [ObjectID]=@Oid AND [ID]<>@ID",
						WebProject.DataQuerier.CreateParameterCollection(
							WebProject.DataQuerier.CreateParameter("@Oid", objectID),
							WebProject.DataQuerier.CreateParameter("@ID", ignoreID)),
						new DataCacheInformation(DataCacheType.PageItem)));
			return count > 0;
		}

		/// <summary>
		/// Items are built with the page-parent overload of CreateAndLoad, so each one is
		/// constructed with this page. Ordering by Position and then by ID keeps items with equal
		/// positions in a stable order.
		/// </summary>
		public WebPageItemCollection GetPageItems(WebPage page)
		{
			// Check for rows
			DataTable table =
					WebProject.DataQuerier.ExecuteTable(
					@"SELECT * 
				FROM [PageItem] 
				WHERE [PageID]=@ID
				ORDER BY [Position], [ID]",
					WebProject.DataQuerier.CreateParameterCollection(
						WebProject.DataQuerier.CreateParameter("@ID", page.ID)),
					new DataCacheInformation(DataCacheType.PageItem));
			if (table == null)
			{
				return new WebPageItemCollection();
			}
			WebPageItemCollection collection = new WebPageItemCollection();
			collection.AddRange(
				from DataRow row in table.Rows
				select CreateAndLoad(page, row));
			return collection;
		}

		/// <summary>
		/// Copies each non-null value into item.Values under its key, overwriting what is there. A
		/// null value is skipped, so the existing value stays. A null or empty dictionary changes
		/// nothing.
		/// </summary>
		public static void FillInitialValues(
			WebArticle item,
			StringObjectDictionary additionalValues)
		{
			if (additionalValues == null || additionalValues.Count <= 0)
			{
				return;
			}
			foreach (var key in additionalValues.Keys)
			{
				var value = additionalValues[key];
				if (value != null)
				{
					item.Values[key] = value;
				}
			}
		}

		/// <summary>
		/// When no style is given, it is resolved from the item with lookupKind, which is Bubble by
		/// default. Style Defaults are applied first and field-definition defaults second, so when
		/// both set the same name, the field-definition default wins.
		/// </summary>
		public static void FillDefaultValuesFromStyle(
			WebArticle item,
			WebStyleBase style = null,
			WebStyleLookupKind lookupKind = WebStyleLookupKind.Bubble)
		{
			if (style == null)
			{
				style = item.GetStyle(lookupKind);
			}

			// Kolla defaults
			fillDefaultsFromStyle(item, style);

			// Default value i fält-definitioner
			foreach (var fieldDefinition in style.GetFieldDefinitionsAllFlat())
			{
				var defaultValue = fieldDefinition.DefaultValue;
				if (!string.IsNullOrEmpty(defaultValue))
				{
					item.Values[fieldDefinition.Name] = defaultValue;
				}
			}
		}

		/// <summary>
		/// Skips defaults whose names start with an underscore and defaults with an empty value.
		/// Every other default overwrites the article's value of the same name.
		/// </summary>
		private static void fillDefaultsFromStyle(WebArticle article, WebStyleBase articleStyle)
		{
			foreach (var styleDefault in
				from d in articleStyle.Defaults
				where !d.Name.StartsWith("_")
				where !string.IsNullOrEmpty(d.Value)
				select d)
			{
				article.Values[styleDefault.Name] = styleDefault.Value;
			}
		}

		/// <summary>
		/// Instance entry point that always resolves the database style with Bubble lookup.
		/// </summary>
		public void FillDefaultValuesFromStyle(WebDatabaseItem item)
		{
			fillDefaultValuesFromStyle(item, WebStyleLookupKind.Bubble);
		}

		/// <summary>
		/// The style is looked up by the item's Database.StyleName. Only non-empty field-definition
		/// defaults are applied here, unlike the article path, which also applies the style's
		/// Defaults list.
		/// </summary>
		private static void fillDefaultValuesFromStyle(
			WebDatabaseItem item,
			WebStyleLookupKind lookupKind)
		{
			var style = item.WebProject.StyleManager.GetDatabaseStyleByName(
				item.Database.StyleName,
				lookupKind);
			foreach (var fieldDefinition in style.GetFieldDefinitionsAllFlat())
			{
				var defaultValue = fieldDefinition.DefaultValue;
				if (!string.IsNullOrEmpty(defaultValue))
				{
					item.Values[fieldDefinition.Name] = defaultValue;
				}
			}
		}

		/// <summary>
		/// Builds, but does not store, a form article on parentPage. Its name, style and template
		/// come from the WebProjectHelper meta-info constants, and it is marked with
		/// PageItemMetaInfo.Form.
		/// </summary>
		public WebArticle FactoryFormArticle(WebPage parentPage, WebFormAsset form)
		{
			// Called before the article is set up with this style name.
			WebProject.StyleManager.CheckExistsArticleStyle(
				WebProjectHelper.MetaInfoFormArticleStyleName);

			WebArticle result = new WebArticle(WebProject)
			{
				Name = WebProjectHelper.MetaInfoFormName,
				StyleName = WebProjectHelper.MetaInfoFormArticleStyleName,
				ItemTemplateName = WebProjectHelper.MetaInfoStandardName,
				MetaInfo = PageItemMetaInfo.Form,
				Page = parentPage
			};

			// Använda default itemmall
			result.SetDefaultItemTemplate();

			// Sätt module name
			result.Values[WebProjectHelper.MetaInfoFormStyleFieldName] =
				WebHelper.BuildObjectIDString(
					form.ObjectID,
					ObjectType.Form);

			// Färdigmeddel
			return result;
		}

		/// <summary>
		/// The integer Type column is cast to PageItemType. Article creates a WebArticle and
		/// Database creates a WebDatabase, each built with the parent page. Any other value throws
		/// ApplicationException with a dump of the row. The chosen object then loads the whole row.
		/// </summary>
		public WebPageItem CreateAndLoad(WebPage parent, DataRow row)
		{
			// Kolla pagina-objekttyp
			int itype;
			DBHelper.ReadField(out itype, row["Type"]);
			NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common.PageItemType type = (NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common.PageItemType)itype;

			// Blev style bortstädat?
			string style;
			DBHelper.ReadField(out style, row["Style"]);

			// Skapa rätt klass
			WebPageItem item;
			switch (type)
			{
				case NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common.PageItemType.Article:
					item = new WebArticle(parent);
					break;

				case NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common.PageItemType.Database:
					item = new WebDatabase(parent);
					break;

				default:
					throw new ApplicationException(
						string.Format(
						Properties.Resources.Str_WebPageItemManager_UnknownPageItemType,
						DumpBuilder.Dump(row)));
			}
			// Ladda datan
			item.Load(row);

			// Färdigmeddelanden
			return item;
		}

		/// <summary>
		/// Convenience overload that uses this manager's project.
		/// </summary>
		public WebPageItem CreateAndLoad(DataRow row)
		{
			return CreateAndLoad(WebProject, row);
		}

		/// <summary>
		/// Same type switch as the page overload, but items are built from the project. It is
		/// static so other code can build items from a row without a manager instance.
		/// </summary>
		internal static WebPageItem CreateAndLoad(WebProject webProject, DataRow row)
		{
			// Kolla pagina-objekttyp
			int itype;
			DBHelper.ReadField(out itype, row["Type"]);
			NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common.PageItemType type = (NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common.PageItemType)itype;

			// Blev style bortstädat?
			string style;
			DBHelper.ReadField(out style, row["Style"]);

			// Skapa rätt klass
			WebPageItem item;
			switch (type)
			{
				case PageItemType.Article:
					item = new WebArticle(webProject);
					break;

				case PageItemType.Database:
					item = new WebDatabase(webProject);
					break;

				default:
					throw new ApplicationException(
						string.Format(
						Properties.Resources.Str_WebPageItemManager_UnknownPageItemType,
						DumpBuilder.Dump(row)));
			}
			// Ladda datan
			item.Load(row);

			// Färdigmeddelanden
			return item;
		}

		/// <summary>
		/// ActiveAndInactive, and any unlisted filter value, add no Active condition; OnlyInactive
		/// and OnlyActive compare Active with the $(false) or $(true) token. A null table gives an
		/// empty collection, but when every loaded article is empty or there are no rows, the
		/// method returns null, so callers must handle both.
		/// </summary>
		public IEnumerable<WebArticle> GetAllArticles(PageItemRetrieveActiveMode filter)
		{
			// Hämta alla artiklar
			string sql;
			switch (filter)
			{
				case PageItemRetrieveActiveMode.ActiveAndInactive:
				default:
					sql = string.Format(
					@"SELECT *
 						FROM [PageItem]
						WHERE ([Type]={0})",
						(int)PageItemType.Article);
					break;
				case PageItemRetrieveActiveMode.OnlyInactive:
					sql = string.Format(
					@"SELECT * 
 						FROM [PageItem]
						WHERE ([Type]={0}) AND [Active]=$(false)",
						(int)PageItemType.Article);
					break;
				case PageItemRetrieveActiveMode.OnlyActive:
					sql = string.Format(
					@"SELECT * 
 						FROM [PageItem]
						WHERE ([Type]={0}) AND [Active]=$(true)",
						(int)PageItemType.Article);
					break;
			}
			DataTable table = WebProject.DataQuerier.ExecuteTable(sql, new DataCacheInformation(DataCacheType.PageItem));
			if (table == null)
			{
				return new WebArticleCollection();
			}

			// Lägg i collection
			WebArticleCollection collection = new WebArticleCollection();
			foreach (DataRow row in table.Rows)
			{
				// Skapa sidan
				WebArticle a = new WebArticle(WebProject);

				// Ladda sidan
				a.Load(row);

				// Lägg till
				if (!EmptyHelper.IsNullOrEmpty(a))
				{
					collection.Add(a);
				}
			}

			// Hela klabbet
			if (collection.Count <= 0)
			{
				return null;
			}
			return collection;
		}

		/// <summary>
		/// Same filter handling and return rules as GetAllArticles, applied to rows whose Type is
		/// Database.
		/// </summary>
		public IEnumerable<WebDatabase> GetAllDatabases(PageItemRetrieveActiveMode filter)
		{
			// Hämta alla artiklar
			string sql;
			switch (filter)
			{
				case PageItemRetrieveActiveMode.ActiveAndInactive:
				default:
					sql = string.Format(
					@"SELECT *
 						FROM [PageItem]
						WHERE ([Type]={0})",
						(int)PageItemType.Database);
					break;
				case PageItemRetrieveActiveMode.OnlyInactive:
					sql = string.Format(
					@"SELECT * 
 						FROM [PageItem]
						WHERE ([Type]={0}) AND [Active]=$(false)",
						(int)PageItemType.Database);
					break;
				case PageItemRetrieveActiveMode.OnlyActive:
					sql = string.Format(
					@"SELECT * 
 						FROM [PageItem]
						WHERE ([Type]={0}) AND [Active]=$(true)",
						(int)PageItemType.Database);
					break;
			}
			DataTable table = WebProject.DataQuerier.ExecuteTable(sql, new DataCacheInformation(DataCacheType.PageItem));
			if (table == null)
			{
				return new WebDatabaseCollection();
			}

			// Lägg i collection
			WebDatabaseCollection collection = new WebDatabaseCollection();
			foreach (DataRow row in table.Rows)
			{
				// Skapa sidan
				WebDatabase a = new WebDatabase(WebProject);

				// Ladda sidan
				a.Load(row);

				// Lägg till
				if (!EmptyHelper.IsNullOrEmpty(a))
				{
					collection.Add(a);
				}
			}

			// Hela klabbet
			if (collection.Count <= 0)
			{
				return null;
			}
			return collection;
		}

		/// <summary>
		/// The article style is resolved from the meta info with Bubble lookup. With no such style
		/// the result is an empty collection; otherwise it is whatever getArticlesWithStyle
		/// returns, which can be null.
		/// </summary>
		public WebArticleCollection GetArticlesWithMetaInfo(PageItemMetaInfo metaInfo, PageItemRetrieveActiveMode filter)
		{
			// Kolla om infon är inläst
			WebArticleStyle style = WebProject.StyleManager.GetArticleStyleByMetaInfo(metaInfo, WebStyleLookupKind.Bubble);
			if (style != null)
			{
				return getArticlesWithStyle(filter, style.Name);
			}

			// Hej då
			return new WebArticleCollection();
		}

		/// <summary>
		/// Builds the same three active-filter variants as GetAllArticles, restricted to Article
		/// rows whose Style equals the escaped, quoted style name. Empty articles are dropped, and
		/// null is returned when none remain.
		/// </summary>
		public WebArticleCollection getArticlesWithStyle(PageItemRetrieveActiveMode filter, string styleName)
		{
			// Hämta allt
			string sql;
			switch (filter)
			{
				case PageItemRetrieveActiveMode.ActiveAndInactive:
				default:
					sql = string.Format(
					@"SELECT *
 						FROM [PageItem]
						WHERE ([PageItem].[Type]={0})
						AND [PageItem].[Style]='{1}'",
						(int)PageItemType.Article,
						DBHelper.EscapeSql(styleName));
					break;
				case PageItemRetrieveActiveMode.OnlyInactive:
					sql = string.Format(
					@"SELECT * 
 						FROM [PageItem]
						WHERE ([PageItem].[Type]={0}) AND [PageItem].[Active]=$(false)
						AND [PageItem].[Style]='{1}'",
						(int)PageItemType.Article,
						DBHelper.EscapeSql(styleName));
					break;
				case PageItemRetrieveActiveMode.OnlyActive:
					sql = string.Format(
					@"SELECT * 
 						FROM [PageItem]
						WHERE ([PageItem].[Type]={0}) AND [PageItem].[Active]=$(true)
						AND [PageItem].[Style]='{1}'",
						(int)PageItemType.Article,
						DBHelper.EscapeSql(styleName));
					break;
			}
			DataTable table = WebProject.DataQuerier.ExecuteTable(sql, new DataCacheInformation(DataCacheType.PageItem));
			if (table == null)
			{
				return new WebArticleCollection();
			}

			// Lägg i collection
			WebArticleCollection collection = new WebArticleCollection();
			foreach (DataRow row in table.Rows)
			{
				// Skapa sidan
				WebArticle a = new WebArticle(WebProject);

				// Ladda sidan
				a.Load(row);

				// Lägg till
				if (!EmptyHelper.IsNullOrEmpty(a))
				{
					collection.Add(a);
				}
			}

			// Hela klabbet
			if (collection.Count <= 0)
			{
				return null;
			}
			return collection;
		}

		public WebArticleCollection GetAllArticlesWithRssFlag(
			WebPage limitToPageAndChildPages,
			PageItemRetrieveActiveMode filter,
			bool rssFlag)
		{
			// The RSS flag is written with the same $(true)/$(false) tokens that the Active
			// conditions use.
			string rssFlagString;
			if (rssFlag)
			{
				rssFlagString = "$(true)";
			}
			else
			{
				rssFlagString = "$(false)";
			}

			// Hämta alla artiklar
			string sql;
			switch (filter)
			{
				case PageItemRetrieveActiveMode.ActiveAndInactive:
				default:
					sql = string.Format(
					@"SELECT *
 						FROM [PageItem]
						WHERE ([PageItem].[Type]={0})
						AND [PageItem].[RssFlag]={1}",
						(int)PageItemType.Article,
						rssFlagString);
					break;
				case PageItemRetrieveActiveMode.OnlyInactive:
					sql = string.Format(
					@"SELECT * 
 						FROM [PageItem]
						WHERE ([PageItem].[Type]={0}) AND [PageItem].[Active]=$(false)
						AND [PageItem].[RssFlag]={1}",
						(int)PageItemType.Article,
						rssFlagString);
					break;
				case PageItemRetrieveActiveMode.OnlyActive:
					sql = string.Format(
					@"SELECT * 
 						FROM [PageItem]
						WHERE ([PageItem].[Type]={0}) AND [PageItem].[Active]=$(true)
						AND [PageItem].[RssFlag]={1}",
						(int)PageItemType.Article,
						rssFlagString);
					break;
			}

			// Begränsa till sida
			if (!EmptyHelper.IsNullOrEmpty(limitToPageAndChildPages))
			{
				// Begränsa till sida och dess barnsidor

				// Ta reda på dess PPID + dess egna ID
				// Om den är först - använder den '-' bara så detta funkar!
				string parentPage = string.Format(
					"{0}-{1}({2})-",
					Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToString(
					WebProject.DataQuerier.ExecuteValue(string.Format(
					@"SELECT [ParentPageIDs] 
									FROM [Page] 
									WHERE [ID]={0}", limitToPageAndChildPages.ID),
									new DataCacheInformation(DataCacheType.Page))),
					limitToPageAndChildPages.ID,
					((IHierarchy)limitToPageAndChildPages).HierarchyItemTypeName);

				// Matcha start
				sql += string.Format(
					@" AND 
					(
						[PageItem].[PageID] = {0} OR
						[PageItem].[PageID] IN
						(
							SELECT [Page].[ID]
							FROM [Page]
							WHERE [Page].[ParentPageIDs] LIKE '%{1}%'
						)
					)",
					limitToPageAndChildPages.ID,
					parentPage);
			}

			// Matcha slut
			sql += @" AND [PageItem].[PageID] IN
				(
					SELECT [Page].[ID]
					FROM [Page]
					WHERE [Page].[Active]=$(true)
				)";

			// Hämta alla
			DataCacheInformation info = new DataCacheInformation(DataCacheType.PageItem, DataCacheType.Page);
			// The cache information names both PageItem and Page because the subqueries read the
			// Page table.
			DataTable table = WebProject.DataQuerier.ExecuteTable(sql, info);
			if (table == null)
			{
				return new WebArticleCollection();
			}

			// Lägg i collection
			WebArticleCollection collection = new WebArticleCollection();
			foreach (DataRow row in table.Rows)
			{
				// Skapa sidan
				WebArticle a = new WebArticle(WebProject);

				// Ladda sidan
				a.Load(row);

				// Lägg till
				if (!EmptyHelper.IsNullOrEmpty(a))
				{
					collection.Add(a);
				}
			}

			// Hela klabbet
			if (collection.Count <= 0)
			{
				return null;
			}
			return collection;
		}

		/// <summary>
		/// An ID of zero or less returns null without querying. A found row is loaded as a
		/// WebArticle without checking its Type, and an empty result also gives null.
		/// </summary>
		public WebArticle GetArticleByID(int id)
		{
			if (id <= 0)
			{
				return null;
			}

			// Hämta sidan
			DataRow row = WebProject.DataQuerier.ExecuteRow(string.Format(
				@"SELECT * FROM [PageItem] WHERE [ID]={0}", id),
				new DataCacheInformation(DataCacheType.PageItem));
			if (row == null)
			{
				return null;
			}

			// Skapa artikeln
			WebArticle a = new WebArticle(WebProject);

			// Ladda artikeln
			a.Load(row);

			// Färdigmeddelad
			if (!EmptyHelper.IsNullOrEmpty(a))
			{
				return a;
			}
			return null;
		}

		/// <summary>
		/// Same rules as GetArticleByID, but the row is loaded as a WebDatabase.
		/// </summary>
		public WebDatabase GetDatabaseByID(int id)
		{
			if (id <= 0)
			{
				return null;
			}

			// Hämta artikeln
			DataRow row = WebProject.DataQuerier.ExecuteRow(string.Format(
				@"SELECT * 
 						FROM [PageItem]
						WHERE [ID]={0}", id),
				new DataCacheInformation(DataCacheType.PageItem));
			if (row == null)
			{
				return null;
			}

			// Skapa artikeln
			WebDatabase a = new WebDatabase(WebProject);

			// Ladda artikeln
			a.Load(row);

			// Färdigmeddelad
			if (!EmptyHelper.IsNullOrEmpty(a))
			{
				return a;
			}
			return null;
		}

		/// <summary>
		/// Looks up the item template by the article's template and style names in the primary
		/// template project. If that template requires a page file type and the page's type
		/// differs, ignoring case, the page's type is changed.
		/// </summary>
		public static void CheckChangePageExtensionToMatchItemTemplate(
			WebArticle article)
		{
			string itemTemplateName = article.ItemTemplateName;
			string styleName = article.StyleName;

			ItemTemplate itemTemplate =
				article.WebProject.SettingsTemplateLink.PrimaryTemplateProject
				.ItemTemplateManager.GetItemTemplate(itemTemplateName, styleName);

			// Mall kan kräva specifik sido-filändelse
			string requiredPageFileType = itemTemplate.RequiredPageFileType;
			if (!string.IsNullOrEmpty(requiredPageFileType))
			{
				WebPage webPage = article.Page;

				// A null FileType is treated as empty, so any required type then triggers the
				// change. A page type of ASPX against a required aspx causes no change.
				string pageFileType = webPage.FileType ?? string.Empty;
				if (string.Compare(pageFileType, requiredPageFileType, StringComparison.OrdinalIgnoreCase) != 0)
				{
					// Ändra ändelse på sidan
					webPage.FileType = requiredPageFileType;
					// Store is called on the page, not the article, so the page is saved here even
					// if the article never is.
					webPage.Store();
				}
			}
		}
	}
}
