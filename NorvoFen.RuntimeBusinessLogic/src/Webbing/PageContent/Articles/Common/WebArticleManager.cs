/*
 * Reads and counts article rows of the PageItem table through the project's DataQuerier and turns
 * each row into a WebArticle, bound either to the project or to a given page. Every query is
 * tagged with a DataCacheInformation naming PageItem, and the RSS query also names Page, so the
 * querier can tie cached results to those tables. Lookups by numeric ID, by object ID and by
 * "lazy" strings that may hold either all end in GetArticleByID or GetArticleByObjectID. Static
 * helpers fill an article's Values dictionary from caller values, style defaults and
 * field-definition defaults. When DataQuerier is null, the null-conditional calls skip the query,
 * so list methods return empty lists and counts convert the null result to 0.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;

using System.Data;
using System.Data.Common;
using MoreLinq;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBase.Sys.Json;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Reading;
using NorvoFen.RuntimeBusinessLogic.Hierarchy;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Files;
using Ralvenor.VoyagerLibrary.Data;

/// <summary>
/// Dient der Datenbankkommunikation von WebArticle.
/// </summary>
public class WebArticleManager : WebManagerBase
{
    #region Constructor

    /// <summary>
    /// The project goes to the base class; every query below reaches the database through its
    /// WebProject.DataQuerier.
    /// </summary>
    public WebArticleManager(WebProject webProject) : base(webProject)
    {
    }

    #endregion

    #region Public Static

    /// <summary>
    /// Prüft, ob ein Artikel gerade aktiv ist in der Datenbank
    /// </summary>
    /// <returns>True, wenn Artikel aktiv in der Datenbank steht</returns>
    public static bool IsItemActive(WebArticle? article)
    {
        // A null article counts as inactive. Otherwise the active flag and the optional
        // ActiveBegin/ActiveEnd window together decide, through WebHelper.IsActive.
        return article is { } articleNonNull && WebHelper.IsActive(articleNonNull.IsActive, articleNonNull.ActiveBegin, articleNonNull.ActiveEnd);
    }

    /// <summary>
    /// Ermittelt eine Collection von Artikeln, die in einer SQL-Anweisung zurückgegeben werden
    /// </summary>
    /// <param name="sql">SQL-Anweisung als Query</param>
    public IEnumerable<WebArticle?> GetItemsBySql(string sql, PageActiveMode activeMode)
    {
        // The caller's SQL runs exactly as given, with no parameters. A null table, for example
        // when DataQuerier is null, gives an empty list.
        DataTable? dt = WebProject.DataQuerier?.ExecuteTable(sql, new DataCacheInformation("PageItem"));
        if (dt == null)
        {
            return new List<WebArticle?>();
        }

        List<WebArticle?> result = new();

        foreach (DataRow row in dt.Rows)
        {
            // Every row is loaded into a project-bound article before filtering. Unless activeMode
            // is All, articles that IsItemActive rejects are then dropped.
            WebArticle? newDat = CreateAndLoad(row);
            if (activeMode == PageActiveMode.All || IsItemActive(newDat))
            {
                result.Add(newDat);
            }
        }

        return result;
    }

    /// <summary>
    /// Returns MAX(Position) for one page and area, and a null page queries with ID 0. An empty or
    /// null area name matches rows whose Area is NULL or an empty string, so both forms count as
    /// the default area.
    /// </summary>
    public int GetHighestArticlePosition(WebPage page, string areaName)
    {
        if (string.IsNullOrEmpty(areaName))
        {
            return Convert.ToInt32(WebProject.DataQuerier?.ExecuteValue(@"SELECT MAX([Position]) 
                        FROM [PageItem] 
                        WHERE [PageID]=@ID AND ([Area] IS NULL OR [Area]='')", WebProject.DataQuerier.CreateParameterCollection(
            [
                WebProject.DataQuerier.CreateParameter("@ID", page?.ID ?? 0),
            ]), new DataCacheInformation("PageItem")));
        }

        // A named area is compared exactly through the @Area parameter.
        return Convert.ToInt32(WebProject.DataQuerier?.ExecuteValue(@"SELECT MAX([Position]) 
                        FROM [PageItem] 
                        WHERE [PageID]=@ID AND ([Area]=@Area)", WebProject.DataQuerier.CreateParameterCollection(
        [
            WebProject.DataQuerier.CreateParameter("@ID", page?.ID ?? 0),
            WebProject.DataQuerier.CreateParameter("@Area", areaName),
        ]), new DataCacheInformation("PageItem")));
    }

    /// <summary>
    /// Tries the candidates "{base}_01" to "{base}_10" and returns the first that no other row
    /// holds. For example, with a base of "Teaser" and "Teaser_01" taken by another article, the
    /// second round returns "Teaser_02". Passing the article's own ID as ignoreID keeps its current
    /// object ID from counting as a collision.
    /// </summary>
    public string GenerateArticleObjectID(string name, int ignoreID = -1)
    {
        string oidBase = ProducerStringHelper.MakeValidObjectID(name, "_");
        int counter = 1;
        
        // At most ten database queries are made, one per counter value.
        while (counter <= 10) // Max 10 retries
        {
            // The format "00" pads the counter to two digits, so 1 becomes "_01" and 10 becomes
            // "_10".
            string candidate = $"{oidBase}_{counter:00}";
            
            // Check uniqueness using DB (Checking ALL pages, cross-page safe)
            int count = Convert.ToInt32(
                WebProject.DataQuerier?.ExecuteValue(
                    @"SELECT COUNT(*)
                            FROM [PageItem] 
                            WHERE [ObjectID]=@Oid AND [ID]<>@ID",
                    WebProject.DataQuerier.CreateParameterCollection(new DbParameter[]
                    {
                        WebProject.DataQuerier.CreateParameter("@Oid", candidate),
                        WebProject.DataQuerier.CreateParameter("@ID", ignoreID)
                    }), new DataCacheInformation("PageItem")));
                   
            // A count of zero means no row other than ignoreID holds the candidate.
            if (count == 0)
            {
                return candidate;
            }
            counter++;
        }
        
        // Fallback if too many collisions (should be mostly unreachable)
        return Guid.NewGuid().ToString();
    }

    /// <summary>
    /// Liefert alle WebArticles für den entsprechenden Artikelstyle-Namen (Case insensitive)
    /// </summary>
    public List<WebArticle> GetArticlesByArticleStyleName(string styleName)
    {
        // An empty or null style name returns an empty list without running a query.
        if (string.IsNullOrEmpty(styleName))
        {
            return new List<WebArticle>();
        }
        // The style name is compared in SQL through the @StyleName parameter.
        DataTable? dt = WebProject.DataQuerier?.ExecuteTable("SELECT *\r\n" +
                             "FROM [PageItem]\r\n" +
                             "WHERE [Style] = @StyleName", WebProject.DataQuerier.CreateParameterCollection(
        [
            WebProject.DataQuerier.CreateParameter("@StyleName", styleName),
        ]), new DataCacheInformation("PageItem"));

        if (dt == null)
        {
            return new List<WebArticle>();
        }

        List<WebArticle> result = new List<WebArticle>();

        foreach (DataRow row in dt.Rows)
        {
            // These articles are bound to the project, not to a page, unlike the ones GetArticles
            // builds.
            WebArticle dat = new WebArticle(WebProject);
            dat.Load(row);
            result.Add(dat);
        }

        return result;
    }


    /// <summary>
    /// Liefert alle WebArticles für den entsprechenden Artikelstyle-Namen (Case insensitive) und Projektfolder
    /// </summary>
    public List<WebArticle> GetArticlesByArticleStyleName(int projectFolderID, string styleName)
    {
        // Only articles on pages whose ProjectFolderID equals the given folder ID are returned.
        // The folder ID is formatted into the statement text, while the style name goes in as a
        // parameter.
        DataTable? dt = WebProject.DataQuerier?.ExecuteTable(
            "SELECT *\r\n" +
            "FROM [PageItem]\r\n" +
            "WHERE [PageID] IN\r\n" +
            "(\r\n" +
            $"    SELECT [Page].[ID]\r\n" +
            $"    FROM [Page]\r\n" +
            $"    WHERE [Page].[ProjectFolderID] = {projectFolderID}\r\n" +
            ")\r\n" +
            "AND [Style] = @StyleName", WebProject.DataQuerier.CreateParameterCollection(
            [
                WebProject.DataQuerier.CreateParameter("@StyleName", styleName),
            ]),
            new DataCacheInformation("PageItem"));

        if (dt == null)
        {
            return new List<WebArticle>();
        }

        List<WebArticle> result = new List<WebArticle>();

        foreach (DataRow row in dt.Rows)
        {
            WebArticle dat = new WebArticle(WebProject);
            dat.Load(row);
            result.Add(dat);
        }

        return result;
    }

    /// <summary>
    /// Ermittelt Collection der Artikel mit den angegebenen ID's. Bei Fehler oder nichts gefunden ist collection mit 0 Elementen.
    /// </summary>
    public ICollection<WebArticle> GetArticlesByIDs(IEnumerable<int> articleIDs)
    {
        // The IDs are joined with commas into the IN list, so {3, 7, 12} becomes "IN (3,7,12)".
        // Rows come back ordered by Position and then ID, not in the order the IDs were passed.
        DataTable? dt = WebProject.DataQuerier?.ExecuteTable(
            "SELECT *\r\n" +
            "FROM [PageItem]\r\n" +
            "WHERE [ID] IN (" + articleIDs.JoinToString(",") + ")\r\n" +
            "ORDER BY [Position], [ID]", new DataCacheInformation("PageItem"));

        if (dt == null)
        {
            return new List<WebArticle>();
        }

        List<WebArticle> result = new List<WebArticle>();

        // Each row goes through the static project-bound CreateAndLoad, so the articles have no
        // page parent.
        result.AddRange(dt.Rows.Cast<DataRow>()
            .Select(row => CreateAndLoad(WebProject, row)));

        return result;
    }

    /// <summary>
    /// <para>Versucht Artikel mit OID zu laden; falls OID numerisch ist, wird es als AID interpretiert.</para>
    /// </summary>
    /// <returns>Die entsprechende Instanz- oder null, wenn nicht found</returns>
    public WebArticle GetArticleByObjectIDLazy(string objectIDLazy)
    {
        // An empty or null input returns null at once.
        if (string.IsNullOrEmpty(objectIDLazy))
        {
            return null;
        }

        // A numeric string is first tried as an article ID. If no article has that ID, control
        // falls through and the same string is looked up as an object ID, so "42" can still find
        // an article whose ObjectID is "42".
        if (ConvertHelper.IsInt32(objectIDLazy))
        {
            WebArticle article = GetArticleByID(ConvertHelper.ToInt32(objectIDLazy));
            if (article != null)
            {
                return article;
            }
        }

        if (objectIDLazy.StartsWith("oid://"))
        {
            objectIDLazy = WebHelper.ExtractObjectIDString(objectIDLazy, ObjectType.Article);
        }

        return GetArticleByObjectID(objectIDLazy);
    }

    /// <summary>
    /// <para>Fast - Versucht Artikel mit OID zu laden</para>
    /// </summary>
    /// <param name="oid">OID</param>
    /// <returns>Die entsprechende Instanz- oder null, wenn nicht found</returns>
    public WebArticle GetArticleByObjectID(string oid)
    {
        // An empty or null object ID returns null without a query.
        if (string.IsNullOrEmpty(oid))
        {
            return null;
        }

        // ExecuteRow yields a single row, and a missing row gives null.
        DataRow? dr = WebProject.DataQuerier?.ExecuteRow("SELECT *\r\n" +
                          "FROM [PageItem]\r\n" +
                          "WHERE [ObjectID]=@Oid", WebProject.DataQuerier.CreateParameterCollection(
            [
                WebProject.DataQuerier.CreateParameter("@Oid", oid),
            ]), new DataCacheInformation("PageItem"));

        if (dr != null)
        {
            // The article is bound to the project, not to its page.
            return CreateAndLoad(dr);
        }

        return null;
    }

    /// <summary>
    /// Prüft, ob ein Wert als ObjectID bereits vergeben ist
    /// </summary>
    /// <param name="objectID"></param>
    /// <param name="ignoreID">Optional: ID eines Artikels, dessen ID ignoriert werden soll (zum Beispiel, weil es der zu prüfende Artikel selbst ist)</param>
    /// <returns></returns>
    public bool IsArticleObjectIDInUse(string objectID, int ignoreID = 0)
    {
        // An empty or null object ID counts as free without querying.
        if (string.IsNullOrEmpty(objectID))
        {
            return false;
        }
        // Counts rows with this ObjectID other than the row whose ID equals ignoreID. Any count
        // above zero means the ID is in use.
        return Convert.ToInt32(WebProject.DataQuerier?.ExecuteValue("SELECT COUNT(*)\r\n" +
                             "FROM [PageItem]\r\n" +
                             "WHERE [ObjectID]=@Oid AND [ID]<>@ID", WebProject.DataQuerier.CreateParameterCollection(
            [
                WebProject.DataQuerier.CreateParameter("@Oid", objectID),
                WebProject.DataQuerier.CreateParameter("@ID", ignoreID),
            ]), new DataCacheInformation("PageItem"))) > 0;
    }

    /// <summary>
    /// Ermittelt alle Artikel einer Seite
    /// </summary>
    public List<WebArticle> GetArticles(WebPage page, bool sortCorrectly = false)
    {
        // With sortCorrectly set, the order follows the layout: template areas in the order
        // PageTemplateInfo lists them, then that area's containers, their paragraphs and their
        // columns. Each column adds its articles in ArticleActiveMode.All, so inactive ones are
        // kept. Articles on the page that no area, container, paragraph or column reaches are left
        // out.
        if (sortCorrectly)
        {
            List<WebArticle> resultList = new List<WebArticle>();

            PageTemplateInfo pageInfo = PageTemplateFileManager.GetPageTemplateInfo(page);
            // The list stays empty when the page has no template info, the template lists no
            // areas, or the page is null.
            if (pageInfo is { AreaInfos: not null })
            {
                if (page != null)
                {
                    foreach (PageTemplateAreaInfo areaInfo in pageInfo.AreaInfos)
                    {
                        foreach (WebContainer webContainer in WebProject.ContainerManager.GetContainersForPageAndArea(page.ID, areaInfo.Name))
                        {
                            // Containers without paragraphs and paragraphs without columns are
                            // skipped.
                            WebParagraphCollection? paragraphs = webContainer.Paragraphs;
                            if (paragraphs != null)
                            {
                                foreach (WebParagraph webParagraph in paragraphs)
                                {
                                    WebParagraphColumnCollection? columns = webParagraph.Columns;
                                    if (columns != null)
                                    {
                                        foreach (WebParagraphColumn webPararagraphColumn in columns)
                                        {
                                            List<WebArticle> paragraphColumnArticleList = webPararagraphColumn.GetArticles(ArticleActiveMode.All);
                                            resultList.AddRange(paragraphColumnArticleList);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return resultList;
        }

        // Without sortCorrectly, the page's rows are read flat and ordered by Position, with ID
        // breaking ties. A null page queries with ID 0.
        DataTable? dt = WebProject.DataQuerier?.ExecuteTable("SELECT *\r\n" +
                             "FROM [PageItem]\r\n" +
                             "WHERE [PageID]=@ID\r\n" +
                             "ORDER BY [Position], [ID]", WebProject.DataQuerier.CreateParameterCollection(
        [
            WebProject.DataQuerier.CreateParameter("@ID", page?.ID ?? 0),
        ]), new DataCacheInformation("PageItem"));

        // A null page yields an empty list even if rows came back, because each article here is
        // bound to the page object.
        if (dt != null && page != null)
        {
            return dt.Rows.Cast<DataRow>()
                .Select(row => CreateAndLoad(page, row))
                .ToList();
        }
        else
        {
            return new List<WebArticle>();
        }
    }

    /// <summary>
    /// Copies each non-null value into article.Values, overwriting any value already stored under
    /// that name. A null or empty dictionary, or a null article, leaves nothing changed.
    /// </summary>
    public static void FillInitialValues(WebArticle article, StringObjectDictionary additionalValues)
    {
        if (additionalValues != null && additionalValues.Count > 0)
        {
            foreach (string name in additionalValues.Keys)
            {
                object value = additionalValues[name];
                if (value != null && article != null)
                {
                    article.Values[name] = value;
                }
            }
        }
    }

    /// <summary>
    /// This is the same copy for string values: null strings are skipped and existing keys are
    /// overwritten.
    /// </summary>
    public static void FillInitialValues(WebArticle article, StringStringDictionary additionalValues)
    {
        if (additionalValues != null && additionalValues.Count > 0)
        {
            foreach (string name in additionalValues.Keys)
            {
                string value = additionalValues[name];
                if (value != null && article != null)
                {
                    article.Values[name] = value;
                }
            }
        }
    }

    /// <summary>
    /// Without an explicit style, the article's own style is used. Style defaults are applied first
    /// and field-definition defaults second, and both only add keys that are still missing. For
    /// example, if Values already holds "Title" and the style defaults "Color", then "Color" is
    /// added, a field definition defaulting "Color" is ignored, and a field "Size" with RawDefaults
    /// "10" is added.
    /// </summary>
    public static void FillDefaultValuesFromStyle(WebArticle article, WebArticleStyle? style = null)
    {
        if (style == null)
        {
            style = article?.GetStyle();
        }
        
        fillDefaultsFromStyle(article, style);

        if (style != null)
        {
            // Walks the style's field definitions as one flat sequence, and an empty or null
            // RawDefaults adds nothing.
            foreach (WebStyleFieldDefinitionBase fieldDefinition in style.GetFieldDefinitionsAllFlat())
            {
                if (fieldDefinition.Name != null && article != null && !article.Values.ContainsKey(fieldDefinition.Name))
                {
                    string defaultValue = fieldDefinition.RawDefaults;
                    if (!string.IsNullOrEmpty(defaultValue))
                    {
                        article.Values[fieldDefinition.Name] = defaultValue;
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Adds each named style default whose name does not start with "_" and is not yet a key in
    /// Values. The value is converted with ValueLazy&lt;string&gt;. A null style or article leaves
    /// Values unchanged.
    /// </summary>
    private static void fillDefaultsFromStyle(IArticleLike? article, IStyleDefaultHolder? articleStyle)
    {
        if (articleStyle != null)
        {
            foreach (StyleDefault styleDefault in articleStyle.Defaults.Where(styleDefault => styleDefault.Name != null && !styleDefault.Name.StartsWith("_")))
            {
                if (styleDefault.Name != null && article != null && !article.Values.ContainsKey(styleDefault.Name))
                {
                    article.Values[styleDefault.Name] = styleDefault.Value.ValueLazy<string>();
                }
            }
        }
    }

    /// <summary>
    /// The article is built with the page as parent and then filled from the row.
    /// </summary>
    public WebArticle CreateAndLoad(WebPage parent, DataRow row)
    {
        WebArticle result = new WebArticle(parent);
        result.Load(row);
        return result;
    }

    /// <summary>
    /// The article is built with this manager's project as parent and no page.
    /// </summary>
    public WebArticle CreateAndLoad(DataRow row)
    {
        return CreateAndLoad(WebProject, row);
    }

    /// <summary>
    /// This static form needs only a project, so callers without a manager instance can build
    /// project-bound articles.
    /// </summary>
    internal static WebArticle CreateAndLoad(WebProject webProject, DataRow row)
    {
        WebArticle result = new WebArticle(webProject);
        result.Load(row);
        return result;
    }

    /// <summary>
    /// Ermittelt alle Artikel
    /// </summary>
    public IEnumerable<WebArticle> GetAllArticles(ArticleActiveMode filter)
    {
        // The $(true) and $(false) tokens stay in the SQL text as written and go to ExecuteTable
        // unchanged. Any filter value other than Active or Inactive selects every row.
        string sql = filter switch
        {
            ArticleActiveMode.Active => @"SELECT * 
                        FROM [PageItem]
                        WHERE [Active]=$(true)",
            ArticleActiveMode.Inactive => @"SELECT * 
                        FROM [PageItem]
                        WHERE [Active]=$(false)",
            _ => @"SELECT *
                        FROM [PageItem]",
        };
        DataTable? dt = WebProject.DataQuerier?.ExecuteTable(sql, new DataCacheInformation("PageItem"));

        if (dt == null)
        {
            return new List<WebArticle>();
        }

        List<WebArticle> result = new List<WebArticle>();

        foreach (DataRow row in dt.Rows)
        {
            WebArticle dat = new WebArticle(WebProject);
            dat.Load(row);
            // Rows that load into an article that IsNullOrEmpty reports as empty are left out.
            if (!dat.IsNullOrEmpty())
            {
                result.Add(dat);
            }
        }
        // With no articles left, a new empty list is returned.
        if (result.Count > 0)
        {
            return result;
        }
        return new List<WebArticle>();
    }

    /// <summary>
    /// Ermittelt die IDs aller Artikel
    /// </summary>
    public IEnumerable<int> GetAllArticleIDs(ArticleActiveMode filter)
    {
        // Uses the same filter switch as GetAllArticles but selects only the ID column.
        string sql = filter switch
        {
            ArticleActiveMode.Active => @"SELECT [ID] 
                        FROM [PageItem]
                        WHERE [Active]=$(true)",
            ArticleActiveMode.Inactive => @"SELECT [ID] 
                        FROM [PageItem]
                        WHERE [Active]=$(false)",
            _ => @"SELECT [ID]
                        FROM [PageItem]",
        };
        DataTable? dt = WebProject.DataQuerier?.ExecuteTable(sql, new DataCacheInformation("PageItem"));

        if (dt == null)
        {
            return new List<int>();
        }

        List<int> result = new List<int>();

        foreach (DataRow row in dt.Rows)
        {
            // Each ID is read through DBHelper.ReadFieldInteger.
            result.Add(DBHelper.ReadFieldInteger(row["ID"]));
        }
        if (result.Count > 0)
        {
            return result;
        }
        return new List<int>();
    }

    /// <summary>
    /// Ermittelt alle Artikel, welche ein Datum für ActiveBegin oder ActiveEnd oder beide gesetzt haben
    /// </summary>
    public IEnumerable<WebArticle> GetAllArticlesWithValidity()
    {
        // Selects articles with a begin date, an end date or both. Whether that window is current
        // is not checked here.
        DataTable? dt = WebProject.DataQuerier?.ExecuteTable(@"SELECT *
                FROM [PageItem]
                WHERE [ActiveBegin] IS NOT NULL OR [ActiveEnd] IS NOT NULL", new DataCacheInformation("PageItem"));

        if (dt == null)
        {
            return new List<WebArticle>();
        }

        List<WebArticle> result = new List<WebArticle>();

        foreach (DataRow row in dt.Rows)
        {
            WebArticle dat = new WebArticle(WebProject);
            dat.Load(row);
            // Articles that load as empty are skipped.
            if (!dat.IsNullOrEmpty())
            {
                result.Add(dat);
            }
        }

        return result;
    }

    /// <summary>
    /// Ermittelt alle Artikel, welche sich in der RSS-Liste befinden
    /// </summary>
    /// <remarks>Wird limitToPageAndChildPages auf null gesetzt, so werden alle Artikel, unabhängig von der Seite, zurückgegeben</remarks>
    public List<WebArticle> GetAllArticlesWithRssFlag(WebPage? limitToPageAndChildPages, ArticleActiveMode filter, bool rssFlag)
    {
        // The log entry records the query inputs, and a null page is logged as a null ID.
        LogCentral.Current["RSS"].Info("RSS-Artikelabfrage: RssFlag={0}, ActiveMode={1}, LimitPageID={2}", rssFlag, filter, limitToPageAndChildPages?.ID);
        // The flag becomes the $(true) or $(false) token that the SQL text uses for the other
        // boolean columns.
        string rssFlagStr = rssFlag ? "$(true)" : "$(false)";
        string sql = filter switch
        {
            ArticleActiveMode.Active => @"SELECT * FROM [PageItem] WHERE [PageItem].[Active]=$(true) AND [PageItem].[RssFlag]=" + rssFlagStr,
            ArticleActiveMode.Inactive => @"SELECT * FROM [PageItem] WHERE [PageItem].[Active]=$(false) AND [PageItem].[RssFlag]=" + rssFlagStr,
            _ => @"SELECT * FROM [PageItem] WHERE [PageItem].[RssFlag]=" + rssFlagStr,
        };

        // This stays empty unless a page scope is used. Its length later decides whether the
        // @ParentPageIDs parameter is passed.
        string parentPageIDs = "";

        // A null or empty page leaves the query unscoped, so articles from all pages are searched.
        if (!limitToPageAndChildPages.IsNullOrEmpty())
        {
            // A project folder scopes the query to pages whose ProjectFolderID equals the folder's
            // ID.
            if (limitToPageAndChildPages!.IsProjectFolder)
            {
                 LogCentral.Current["RSS"].Info("RSS-Artikelabfrage: Scope=Projektordner (ID={0})", limitToPageAndChildPages.ID);
                 
                 sql += $@" AND 
                    (
                        [PageItem].[PageID] IN
                        (
                            SELECT [Page].[ID]
                            FROM [Page]
                            WHERE [Page].[ProjectFolderID] = {limitToPageAndChildPages.ID}
                        )
                    )";
            }
            else
            {
                 // The LIKE pattern is built from the page's stored ParentPageIDs followed by
                 // "-{ID}({HierarchyItemTypeName})-". For example, a stored value S, ID 42 and
                 // type name T give "S-42(T)-". Pages whose ParentPageIDs contain that text are
                 // treated as descendants.
                 parentPageIDs = $"{ConvertHelper.ToString(WebProject.DataQuerier?.ExecuteValue($@"SELECT [ParentPageIDs] 
                                    FROM [Page] 
                                    WHERE [ID]={limitToPageAndChildPages.ID}", new DataCacheInformation("Page")))}-{limitToPageAndChildPages.ID}({((IHierarchy)limitToPageAndChildPages).HierarchyItemTypeName})-";
                 
                 LogCentral.Current["RSS"].Info("RSS-Artikelabfrage: ParentPageIDs='{0}'", parentPageIDs);

                 // The scope keeps articles on the page itself and on every page that the
                 // ParentPageIDs pattern matches.
                 sql += $@" AND 
                    (
                        [PageItem].[PageID] = {limitToPageAndChildPages.ID} OR
                        [PageItem].[PageID] IN
                        (
                            SELECT [Page].[ID]
                            FROM [Page]
                            WHERE [Page].[ParentPageIDs] LIKE @ParentPageIDs
                        )
                    )";
            }
        }

        // Filtere Artikel von inaktiven Eltern-Seiten heraus
        sql += $@" AND [PageItem].[PageID] IN
                (
                    SELECT [Page].[ID]
                    FROM [Page]
                    WHERE [Page].[Active]=$(true)
                )";

        // The cache information names both tables because the query reads Page as well as
        // PageItem.
        DataCacheInformation dci = new DataCacheInformation("PageItem", "Page");
        // The pattern is wrapped in % so LIKE matches it anywhere in ParentPageIDs. Without a
        // pattern, the overload without parameters is used.
        DataTable? dt = parentPageIDs.Length > 0
            ? WebProject.DataQuerier?.ExecuteTable(sql, WebProject.DataQuerier.CreateParameterCollection(
            [
                WebProject.DataQuerier.CreateParameter("@ParentPageIDs", $"%{parentPageIDs}%"),
            ]), dci)
            : WebProject.DataQuerier?.ExecuteTable(sql, dci);
        // A null table is logged with a count of 0.
        LogCentral.Current["RSS"].Info("RSS-Artikelabfrage Ergebnis: Count={0}", dt?.Rows.Count ?? 0);

        if (dt == null)
        {
            return new List<WebArticle>();
        }

        List<WebArticle> result = new List<WebArticle>();

        foreach (DataRow row in dt.Rows)
        {
            WebArticle dat = new WebArticle(WebProject);
            dat.Load(row);
            // Articles that load as empty are skipped.
            if (!dat.IsNullOrEmpty())
            {
                result.Add(dat);
            }
        }

        if (result.Count > 0)
        {
            return result;
        }

        return new List<WebArticle>();
    }

    /// <summary> 
    /// Versucht Artikel mit ID oder OID zu laden
    /// </summary> 
    /// <returns>Die entsprechende Instanz- oder null, wenn nicht found</returns> 
    public WebArticle GetArticleByIDLazy(string objectIDLazy)
    {
        // An empty or null input returns null without a query.
        if (string.IsNullOrEmpty(objectIDLazy))
        {
            return null;
        }

        // A numeric string is treated only as an ID. Unlike GetArticleByObjectIDLazy, there is no
        // fallback to an object-ID lookup when no article has that ID.
        if (ConvertHelper.IsInt32(objectIDLazy))
        {
            return GetArticleByID(ConvertHelper.ToInt32(objectIDLazy));
        }

        if (objectIDLazy.StartsWith("oid://article/"))
        {
            objectIDLazy = WebHelper.ExtractObjectIDString(objectIDLazy, ObjectType.Article);
        }

        // TrimStart removes all leading '$' characters, so "$$teaser_01" becomes "teaser_01".
        objectIDLazy = objectIDLazy?.TrimStart('$');

        return GetArticleByObjectID(objectIDLazy);
    }

    public WebArticle GetArticleByID(int? id)
    {
        // Null, zero or negative IDs return null without a query.
        if(id == null || id <= 0)
        {
            return null;
        }
        
        // The integer ID is formatted directly into the statement text.
        DataRow? dr = WebProject.DataQuerier?.ExecuteRow($"SELECT * FROM [PageItem] WHERE [ID]={id}", new DataCacheInformation("PageItem"));
        if (dr == null)
        {
            return null;
        }

        WebArticle dat = new(WebProject);
        dat.Load(dr);
        // A row that loads into an empty article is treated as not found.
        if (dat.IsNullOrEmpty())
        {
            return null;
        }

        return dat;
    }

    /// <summary>
    /// Prüft, ob der Artikel den Style eines Artikels definiert, bei
    /// dem die Seitendatei angepasst werden muss, und passt dann ggf.
    /// die Seitendatei an den Artikelstyle an.
    /// </summary>
    /// <param name="article">Der zu überprüfende Artikel</param>
    public static void CheckChangePageExtensionToMatchItemTemplate(WebArticle article)
    {
        // A null article leaves the page unchanged.
        if (article == null)
        {
            return;
        }
        
        // The first argument to GetItemTemplate is the article's ItemTemplateName and the second
        // is its StyleName.
        string styleName = article.ItemTemplateName;
        string itemTemplateStyleName = article.StyleName;
        
        // The item template comes from a manager built on the project's content provider. With no
        // template, or no required page file type, nothing changes.
        string? requiredPageFileType = new ItemTemplateManager(article.WebProject.Context.GetContentProvider(article.WebProject)).GetItemTemplate(styleName, itemTemplateStyleName)?.RequiredPageFileType;
        if (!string.IsNullOrEmpty(requiredPageFileType))
        {
            WebPage? webPage = article.Page;
            string pageFileType = webPage?.FileType ?? string.Empty;
            // Check if the file type needs adaption:
            if (webPage != null && string.Compare(pageFileType, requiredPageFileType, StringComparison.OrdinalIgnoreCase) != 0)
            {
                webPage.FileType = requiredPageFileType;
                // The page is stored only when its file type actually changed.
                webPage.Store();
            }
        }
    }

    /// <summary>
    /// Prüft, ob der Artikel schon in der Datenbank vorhanden ist
    /// </summary>
    /// <param name="articleID">ID des zu prüfenden Artikels</param>
    /// <returns>True, wenn Artikel vorhanden</returns>
    public bool ExistsArticle(int articleID)
    {
        // IDs of zero or below return false without a query.
        if (articleID > 0)
        {
            // The article exists when at least one row has this ID.
            return Convert.ToInt32(WebProject.DataQuerier?.ExecuteValue("SELECT COUNT(*) FROM [PageItem] WHERE [ID]=@ID ", WebProject.DataQuerier.CreateParameterCollection( 
            [
                WebProject.DataQuerier.CreateParameter("@ID", articleID), 
            ]), new DataCacheInformation("PageItem"))) > 0;
        }
        return false;
    }

    /// <summary>
    /// Counts articles that match page, area and style exactly. Unlike GetHighestArticlePosition,
    /// an empty area name is not widened to rows whose Area is NULL.
    /// </summary>
    public int CountArticlesWithStyleOnPageInArea(string styleName, string areaName, int pageID)
    {
        return Convert.ToInt32(WebProject.DataQuerier?.ExecuteValue(@"SELECT COUNT(*) 
FROM [PageItem] 
WHERE [PageID]=@PageID AND [Area]=@Area AND [Style]=@Style", WebProject.DataQuerier.CreateParameterCollection( 
        [
            WebProject.DataQuerier.CreateParameter("@PageID", pageID),
            WebProject.DataQuerier.CreateParameter("@Area", areaName),
            WebProject.DataQuerier.CreateParameter("@Style", styleName),
        ]), new DataCacheInformation("PageItem")));
    }

    #endregion
}
