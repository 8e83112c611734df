/*
 * Loads, looks up and prepares article rows from the PageItem table for one web project, which is
 * passed to the base class and reached through WebProject. Most queries go through
 * WebProject.DataQuerier, each with a DataCacheInformation naming the tables it reads, and each
 * returned row becomes a WebArticle through Load. Some readers add filtering after loading: by
 * active state, or by dropping articles that report themselves null or empty. Static helpers fill
 * an article's Values from caller-supplied values or from its style's defaults, and can change the
 * owning page's file type to match the article's item template.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Common
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Data.Common;
	using System.Linq;
	using MoreLinq;
	using RuntimeBase.Collections;
	using RuntimeBase.Model;
	using RuntimeBase.Sys;
	using RuntimeBusinessLogic.Hierarchy;
	using RuntimeBusinessLogic.Layouts.Styles.Definitions;
	using RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
	using RuntimeBusinessLogic.Webbing.Articles.Core;
	using RuntimeBusinessLogic.Webbing.Base;
	using RuntimeBusinessLogic.Webbing.Misc;
	using RuntimeBusinessLogic.Webbing.Pages;
	using RuntimeBusinessLogic.Webbing.Projects;
	using Ralvenor.VoyagerLibrary.Common;
	using Ralvenor.VoyagerLibrary.Data.Caching;

	/// <summary>
	/// Each instance works only on the WebProject given to its constructor.
	/// </summary>
	public class WebArticleManager : WebManagerBase
	{
		public WebArticleManager(WebProject webProject)
			: base(webProject)
		{
		}

		/// <summary>
		/// Combines the article's IsActive flag with its ActiveBegin and ActiveEnd values through
		/// WebHelper.IsActive.
		/// </summary>
		public static bool IsItemActive(WebArticle article)
		{
			return WebHelper.IsActive(article.IsActive, article.ActiveBegin, article.ActiveEnd);
		}

		/// <summary>
		/// Runs caller-built SQL as-is, so the text must select full PageItem rows that Load can
		/// read; PageActiveMode.All keeps every row, and any other mode keeps only articles that
		/// IsItemActive accepts.
		/// </summary>
		public IEnumerable<WebArticle> GetItemsBySql(string sql, PageActiveMode activeMode)
		{
			var dataTable = WebProject.DataQuerier.ExecuteTable(sql, new DataCacheInformation("PageItem"));
			if (dataTable == null)
			{
				return new List<WebArticle>();
			}

			var articles = new List<WebArticle>();
			foreach (DataRow row in dataTable.Rows)
			{
				var article = CreateAndLoad(row);
				if (activeMode == PageActiveMode.All || IsItemActive(article))
				{
					articles.Add(article);
				}
			}

			return articles;
		}

		/// <summary>
		/// Returns the largest Position among the page's articles in the given area, so a caller
		/// can place a new article after it.
		/// </summary>
		public int GetHighestArticlePosition(WebPage page, string areaName)
		{
			// A null or empty area name matches rows whose Area is NULL or an empty string, so
			// both ways of storing "no area" are counted together.
			if (string.IsNullOrEmpty(areaName))
			{
				return
					Convert.ToInt32(
						WebProject.DataQuerier.ExecuteValue(
							@"SELECT MAX([Position]) 
						FROM [PageItem] 
						WHERE [PageID]=@ID AND ([Area] IS NULL OR [Area]='')",
							WebProject.DataQuerier.CreateParameterCollection(
								WebProject.DataQuerier.CreateParameter("@ID", page.ID)),
							new DataCacheInformation("PageItem")));
				// Convert.ToInt32 lets us deal with DBNull.Value as well.
			}

			return
				Convert.ToInt32(
					WebProject.DataQuerier.ExecuteValue(
						@"SELECT MAX([Position]) 
						FROM [PageItem] 
						WHERE [PageID]=@ID AND ([Area]=@Area)",
						WebProject.DataQuerier.CreateParameterCollection(
							WebProject.DataQuerier.CreateParameter("@ID", page.ID),
							WebProject.DataQuerier.CreateParameter("@Area", areaName)),
						new DataCacheInformation("PageItem")));
		}

		/// <summary>
		/// Builds a unique ObjectID from a name by adding a two-digit suffix, and excludes the row
		/// with ignoreID from the uniqueness check so an article being renamed does not clash with
		/// itself.
		/// </summary>
		public string GenerateArticleObjectID(string name, int ignoreID = -1)
		{
			var baseOid = ProducerStringHelper.MakeValidObjectID(name, "_");

			var counter = 1;
			string newOid;
			int cnt;
			do
			{
				// Only suffixes 01 to 10 are tried; when counter reaches 11, a new GUID string is
				// returned instead.
				if (counter > 10)
				{
					return Guid.NewGuid().ToString();
				}

				// The counter is formatted before it is incremented, so with a base of "News" the
				// first try is "News_01", then "News_02", and so on.
				newOid = string.Format("{0}_{1:00}", baseOid, counter++);
				cnt =
					Convert.ToInt32(
						WebProject.DataQuerier.ExecuteValue(
							@"SELECT COUNT(*)
							FROM [PageItem] 
							WHERE [ObjectID]=@Oid AND [ID]<>@ID",
							WebProject.DataQuerier.CreateParameterCollection(
								WebProject.DataQuerier.CreateParameter("@Oid", newOid),
								WebProject.DataQuerier.CreateParameter("@ID", ignoreID)),
							new DataCacheInformation("PageItem")));
			} while (cnt > 0);

			return newOid;
		}

		/// <summary>
		/// Returns every article using the named style, from any page, bound to the project rather
		/// than to a page and in no set order.
		/// </summary>
		public List<WebArticle> GetArticlesByArticleStyleName(string styleName)
		{
			var dataTable = WebProject.DataQuerier.ExecuteTable(@"SELECT *
                FROM [PageItem]
                WHERE [Style] =@StyleName",
				WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@StyleName", styleName)),
				new DataCacheInformation("PageItem"));

			if (dataTable == null)
			{
				return new List<WebArticle>();
			}

			var articles = new List<WebArticle>();
			foreach (DataRow row in dataTable.Rows)
			{
				var article = new WebArticle(WebProject);
				article.Load(row);
				articles.Add(article);
			}

			return articles;
		}

		/// <summary>
		/// The IDs are joined as text into the IN list, so {3, 7} becomes "IN (3,7)"; results come
		/// back sorted by Position and then ID.
		/// </summary>
		public IEnumerable<WebArticle> GetArticlesByIDs(IEnumerable<int> articleIDs)
		{
			var dataTable =
				WebProject.DataQuerier.ExecuteTable(
				string.Format(@"SELECT * FROM [PageItem] WHERE [ID] IN ({0}) ORDER BY [Position], [ID]", articleIDs.JoinToString(",")),
				new DataCacheInformation("PageItem"));
			if (dataTable == null)
			{
				return new List<WebArticle>();
			}

			var articles = new List<WebArticle>();
			articles.AddRange(dataTable.Rows.Cast<DataRow>().Select(row => CreateAndLoad(WebProject, row)));

			return articles;
		}

		/// <summary>
		/// Returns the article with this ObjectID, or null when there is no matching row.
		/// </summary>
		public WebArticle GetArticleByObjectID(string oid)
		{
			const string SQL = @"SELECT *
					FROM [PageItem] 
					WHERE [ObjectID]=@Oid";

			var dataRow = WebProject.DataQuerier.ExecuteRow(
					SQL,
					WebProject.DataQuerier.CreateParameterCollection(
						WebProject.DataQuerier.CreateParameter("@Oid", oid)),
					new DataCacheInformation("PageItem"));

			if (dataRow != null)
			{
				return CreateAndLoad(dataRow);
			}

			return null;
		}

		/// <summary>
		/// Unlike GenerateArticleObjectID, ignoreID defaults to 0 here; a null or empty ID returns
		/// false without querying.
		/// </summary>
		public bool IsArticleObjectIDInUse(string objectID, int ignoreID = 0)
		{
			if (string.IsNullOrEmpty(objectID))
			{
				return false;
			}

			const string SQL = @"SELECT COUNT(*)
						FROM [PageItem]
						WHERE [ObjectID]=@Oid AND [ID]<>@ID";
			var cnt =
				Convert.ToInt32(
					WebProject.DataQuerier.ExecuteValue(
					SQL,
					WebProject.DataQuerier.CreateParameterCollection(
						WebProject.DataQuerier.CreateParameter("@Oid", objectID),
						WebProject.DataQuerier.CreateParameter("@ID", ignoreID)),
					new DataCacheInformation("PageItem")));

			return cnt > 0;
		}

		/// <summary>
		/// Articles are created with the page as parent and are ordered by Position and then ID.
		/// </summary>
		public List<WebArticle> GetArticles(WebPage page)
		{
			const string SQL = @"SELECT * 
				FROM [PageItem] 
				WHERE [PageID]=@ID
				ORDER BY [Position], [ID]";
			var dataTable = WebProject.DataQuerier.ExecuteTable(
				SQL,
				WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", page.ID)),
				new DataCacheInformation("PageItem"));
			if (dataTable == null)
			{
				return new List<WebArticle>();
			}

			var articles = new List<WebArticle>();
			articles.AddRange(dataTable.Rows.Cast<DataRow>().Select(row => CreateAndLoad(page, row)));

			return articles;
		}

		/// <summary>
		/// Each non-null value is copied into the article's Values, overwriting an existing entry
		/// with the same key; null values are skipped, so they never clear an entry.
		/// </summary>
		public static void FillInitialValues(WebArticle item, NorvoFen.CommonInterfaces.StringObjectDictionary additionalValues)
		{
			if (additionalValues != null && additionalValues.Count > 0)
			{
				foreach (var key in additionalValues.Keys)
				{
					var val = additionalValues[key];
					if (val != null)
					{
						item.Values[key] = val;
					}
				}
			}
		}

		/// <summary>
		/// Neither pass overwrites a key that is already set, so values that are already present
		/// stay, then style Defaults, and last each field definition's RawDefaults.
		/// </summary>
		public static void FillDefaultValuesFromStyle(WebArticle article, Layouts.Styles.Articles.WebArticleStyle style = null)
		{
			if (style == null)
			{
				style = article.GetStyle();
			}

			fillDefaultsFromStyle(article, style);

			// The field definitions come from GetFieldDefinitionsAllFlat, and only non-empty
			// RawDefaults are written.
			foreach (var fd in style.GetFieldDefinitionsAllFlat())
			{
				if (!article.Values.ContainsKey(fd.Name))
				{
					var defaultvalue = fd.RawDefaults;
					if (!string.IsNullOrEmpty(defaultvalue))
					{
						article.Values[fd.Name] = defaultvalue;
					}
				}
			}
		}

		/// <summary>
		/// Defaults whose names start with "_" and defaults with empty values are skipped.
		/// </summary>
		private static void fillDefaultsFromStyle(Layouts.Styles.Articles.IArticleLike article, IStyleDefaultHolder articleStyle)
		{
			articleStyle.Defaults.Where(
				styleDefault => !styleDefault.Name.StartsWith("_") && !string.IsNullOrEmpty(styleDefault.Value))
						.ForEach(styleDefault =>
						{
							if (!article.Values.ContainsKey(styleDefault.Name))
							{
								article.Values[styleDefault.Name] = styleDefault.Value;
							}
						});
		}

		/// <summary>
		/// The page overload creates the article with its page as parent, while the other overloads
		/// create it with only the project.
		/// </summary>
		public WebArticle CreateAndLoad(WebPage parent, DataRow row)
		{
			var item = new WebArticle(parent);
			item.Load(row);
			return item;
		}

		public WebArticle CreateAndLoad(DataRow row)
		{
			return CreateAndLoad(WebProject, row);
		}

		internal static WebArticle CreateAndLoad(WebProject webProject, DataRow row)
		{
			var item = new WebArticle(webProject);
			item.Load(row);
			return item;
		}

		/// <summary>
		/// The $(true) and $(false) tokens are passed in the SQL text as they stand.
		/// </summary>
		public IEnumerable<WebArticle> GetAllArticles(ArticleActiveMode filter)
		{
			string sql;
			switch (filter)
			{
				case ArticleActiveMode.Active:
					sql = @"SELECT * 
 						FROM [PageItem]
						WHERE [Active]=$(true)";
					break;

				case ArticleActiveMode.Inactive:
					sql = @"SELECT * 
 						FROM [PageItem]
						WHERE [Active]=$(false)";
					break;

				default:
					sql = @"SELECT *
 						FROM [PageItem]";
					break;
			}

			var dataTable = WebProject.DataQuerier.ExecuteTable(
				sql,
				new DataCacheInformation("PageItem"));

			if (dataTable == null)
			{
				return new List<WebArticle>();
			}

			var articles = new List<WebArticle>();
			foreach (DataRow row in dataTable.Rows)
			{
				var article = new WebArticle(WebProject);
				article.Load(row);

				// Articles that report themselves as null or empty after loading are dropped.
				if (!article.IsNullOrEmpty())
				{
					articles.Add(article);
				}
			}

			// Returns null when no article survives, but an empty list when the query returned no
			// table, so callers must handle both results.
			return articles.Count > 0 ? articles : null;
		}

		/// <summary>
		/// Filters by RssFlag and active state, and can limit the result to one page and the pages
		/// below it.
		/// </summary>
		public List<WebArticle> GetAllArticlesWithRssFlag(
			WebPage limitToPageAndChildPages, ArticleActiveMode filter, bool rssFlag)
		{
			var rssFlagSql = rssFlag ? "$(true)" : "$(false)";
			string sql;
			switch (filter)
			{
				case ArticleActiveMode.Active:
					sql =
						string.Format(
							@"SELECT * FROM [PageItem] WHERE  [PageItem].[Active]=$(true) AND [PageItem].[RssFlag]={0}",
							rssFlagSql);
					break;

				case ArticleActiveMode.Inactive:
					sql =
						string.Format(
							@"SELECT * FROM [PageItem] WHERE [PageItem].[Active]=$(false) AND [PageItem].[RssFlag]={0}",
							rssFlagSql);
					break;

				default:
					sql =
						string.Format(
							@"SELECT * FROM [PageItem] WHERE [PageItem].[RssFlag]={0}",
							rssFlagSql);
					break;
			}

			if (!limitToPageAndChildPages.IsNullOrEmpty())
			{
				// Builds a search fragment from the page's stored ParentPageIDs, its ID and its
				// hierarchy type name; for ParentPageIDs "P", ID 12 and type name "T" it is
				// "P-12(T)-".
				var parentpageids =
					string.Format(
						"{0}-{1}({2})-",
						ConvertHelper.ToString(
							WebProject.DataQuerier.ExecuteValue(
								string.Format(
									@"SELECT [ParentPageIDs] 
									FROM [Page] 
									WHERE [ID]={0}",
									limitToPageAndChildPages.ID),
								new DataCacheInformation("Page"))),
						limitToPageAndChildPages.ID,
						((IHierarchy)limitToPageAndChildPages).HierarchyItemTypeName);

				// A page counts as a descendant when its ParentPageIDs contains that fragment
				// anywhere; the page itself is matched by its ID.
				sql += " AND " +
						string.Format(@"
					(
						[PageItem].[PageID] = {0} OR
						[PageItem].[PageID] IN
						(
							SELECT [Page].[ID]
							FROM [Page]
							WHERE [Page].[ParentPageIDs] LIKE '%{1}%'
						)
					)", limitToPageAndChildPages.ID, parentpageids);
			}

			// Always appended, so every result comes from a page whose Active flag is true,
			// whatever filter was passed.
			sql +=
					" " + @"AND [PageItem].[PageID] IN
				(
					SELECT [Page].[ID]
					FROM [Page]
					WHERE [Page].[Active]=$(true)
				)";

			// The query reads both PageItem and Page, so both table names are given in the cache
			// information.
			var cache = new DataCacheInformation("PageItem", "Page");
			var dataTable = WebProject.DataQuerier.ExecuteTable(sql, cache);

			if (dataTable == null)
			{
				return new List<WebArticle>();
			}

			var articles = new List<WebArticle>();
			foreach (DataRow row in dataTable.Rows)
			{
				var article = new WebArticle(WebProject);
				article.Load(row);

				if (!article.IsNullOrEmpty())
				{
					articles.Add(article);
				}
			}

			return articles.Count > 0 ? articles : null;
		}

		/// <summary>
		/// Accepts the ID as a string; "42" loads article 42, while a string that is not an Int32,
		/// or a null or empty one, returns null.
		/// </summary>
		public WebArticle GetArticleByIDLazy(string objectIDLazy)
		{
			if (string.IsNullOrEmpty(objectIDLazy))
			{
				return null;
			}

			if (objectIDLazy.IsInt32())
			{
				return GetArticleByID(objectIDLazy.ToInt32());
			}

			return null;
		}

		public WebArticle GetArticleByID(int id)
		{
			// Non-positive IDs return null without querying.
			if (id <= 0)
			{
				return null;
			}

			const string SQL = @"SELECT * FROM [PageItem] WHERE [ID]={0}";
			var dataRow = WebProject.DataQuerier.ExecuteRow(string.Format(SQL, id), new DataCacheInformation("PageItem"));
			if (dataRow == null)
			{
				return null;
			}

			var item = new WebArticle(WebProject);
			item.Load(dataRow);

			// A row that loads into an article reporting itself null or empty is treated as
			// missing.
			if (item.IsNullOrEmpty())
			{
				return null;
			}

			return item;
		}

		/// <summary>
		/// Loads the item template for the article's template name and style; when it requires a
		/// page file type, the owning page's FileType is set to it and stored.
		/// </summary>
		public static void CheckChangePageExtensionToMatchItemTemplate(WebArticle article)
		{
			var itemTemplateName = article.ItemTemplateName;
			var style = article.StyleName;
			var template =
				new Layouts.Templates.Reading.ItemTemplateManager(
					WebProjectContextExtensions.GetContentProvider(article.WebProject.Context, article.WebProject)).GetItemTemplate(
					itemTemplateName, style);

			var requiredType = template.RequiredPageFileType;

			if (!string.IsNullOrEmpty(requiredType))
			{
				var page = article.Page;
				// The comparison ignores case and treats a null FileType as empty, so "htm"
				// against "HTM" stores nothing.
				if (string.Compare(page.FileType ?? string.Empty, requiredType, System.StringComparison.OrdinalIgnoreCase) != 0)
				{
					page.FileType = requiredType;
					page.Store();
				}
			}
		}

		public bool ExistsArticle(int articleID)
		{
			// Non-positive IDs return false without querying.
			if (articleID <= 0)
			{
				return false;
			}

			const string SQL = @"SELECT COUNT(*) FROM [PageItem] WHERE [ID]=@ID ";
			var cnt =
				Convert.ToInt32(
					WebProject.DataQuerier.ExecuteValue(
						SQL,
						WebProject.DataQuerier.CreateParameterCollection(
							WebProject.DataQuerier.CreateParameter("@ID", articleID)),
							new DataCacheInformation("PageItem")));

			return cnt > 0;
		}
	}
}
