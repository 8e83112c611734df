using System.Linq;
using Newtonsoft.Json.Linq;
using NorvoFen.RuntimeBase.Sys.Json;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.StyleCompatibilityAdapters;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Files;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

public sealed class SearchPageController
{
    private readonly WebProject _project;

    public SearchPageController(WebProject? project)
    {
        _project = project!;
    }

    /// <summary>
    /// Returns true when it had to set up the page and wrote the page's ObjectIDUri back to the
    /// attribute. Returns false when the link already points to a page with a search-result
    /// article, or when no site-search style or no template area exists.
    /// </summary>
    public bool CheckEnsureSearchPagePresent()
    {
        string pageObjectID = _project.AttributeManager.GetGlobalAttribute("search_location_link", string.Empty, true, true, false);

        if (!isPageObjectID(pageObjectID) || !doesPageContainSearchResult(pageObjectID))
        {
            // create page
            WebPage? searchResultsPage = _project.PageManager.GetPageByObjectIDLazy(pageObjectID);

            // When no page matches the stored value, a new hidden page is created below the first
            // project folder, after its last child; a maximum child position of 4 gives 5.
            if (searchResultsPage is null)
            {
                WebProjectFolder rootProjectFolder = _project.PageManager.GetAllProjectFolders()[0];

                searchResultsPage = _project.PageManager.FactorNewPage();
                searchResultsPage.ObjectID = string.Empty;
                searchResultsPage.Name = Properties.Resources.SearchResults;
                searchResultsPage.IsVisible = false;
                searchResultsPage.OrderPosition = _project.PageManager.GetMaxChildPosition(rootProjectFolder) + 1;
                searchResultsPage.ParentPage = rootProjectFolder;
                searchResultsPage.Store();
            }

            WebArticle? article = getSearchResultArticleOnPage(searchResultsPage);

            if (article is null)
            {
                // Picks the first article style flagged as site search; without one, no article
                // can be created.
                WebArticleStyle? webArticleStyle = _project.StyleManager.GetAllArticleStyles(false, LegacyInMemoryAdapterBehavior.Run).FirstOrDefault(isSearchResultStyle);

                if (webArticleStyle is null)
                {
                    return false;
                }

                PageTemplateInfo pageTemplateInfo = PageTemplateFileManager.GetPageTemplateInfo(searchResultsPage);

                // The article goes into the first area of the page's template; a template without
                // areas cannot host it.
                if (pageTemplateInfo.AreaInfos.Any())
                {
                    PageTemplateAreaInfo firstAreaInfo = pageTemplateInfo.AreaInfos[0];
                    article = new WebArticle(searchResultsPage) { PageID = searchResultsPage.ID, AreaName = firstAreaInfo.Name, StyleName = webArticleStyle.Name, EditorType = webArticleStyle.EditorType };
                    article.SetDefaultItemTemplate();
                    article.FillThingsFromStyle(webArticleStyle);
                    // Places the article after the last article in that area: a highest position
                    // of 2 gives 3.
                    article.OrderPosition = _project.ArticleManager.GetHighestArticlePosition(searchResultsPage, firstAreaInfo.Name) + 1;
                    WebArticleManager.FillDefaultValuesFromStyle(article);
                    article.Store();
                    // Runs after the article is stored; the helper stores it again only if it
                    // filled in a container, paragraph or column ID.
                    ensureColumnAndParagraphAndContainer(searchResultsPage, article);
                }
                else
                {
                    return false;
                }
            }

            // Also reached when an existing page already had the article but the link was not in
            // oid form, so the attribute is rewritten in that case too.
            pageObjectID = searchResultsPage.ObjectIDUri;

            _project.AttributeManager.SetGlobalAttribute("search_location_link", pageObjectID);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Fills in whichever of the article's container, paragraph and paragraph column is missing.
    /// For each one it reuses the first existing item in the page area, container or paragraph, or
    /// else creates and stores a new one. The order matters, because the paragraph needs the
    /// container's ID and the column needs both IDs. Example: an article with a container but no
    /// paragraph keeps its container, takes container.Paragraphs[0] or a new paragraph, then does
    /// the same for the column.
    /// </summary>
    private static void ensureColumnAndParagraphAndContainer(WebPage page, WebArticle article)
    {
        bool didSomething = false;

        WebContainer? container = article.Container;

        if (container is null)
        {
            WebContainerCollection containers = page.GetContainers(article.AreaName);

            if (containers.Count <= 0)
            {
                container = new WebContainer(page.WebProject) { AreaName = article.AreaName, PageID = page.ID };
                container.Store();
            }
            else
            {
                container = containers[0];
            }

            article.ContainerID = container.ID;
            didSomething = true;
        }

        WebParagraph? paragraph = article.Paragraph;

        if (paragraph is null)
        {
            WebParagraphCollection paragraphs = container.Paragraphs;

            if (paragraphs.Count <= 0)
            {
                paragraph = new WebParagraph(page.WebProject) { AreaName = article.AreaName, PageID = page.ID, ContainerID = container.ID };
                paragraph.Store();
            }
            else
            {
                paragraph = paragraphs[0];
            }

            article.ParagraphID = paragraph.ID;
            didSomething = true;
        }

        WebParagraphColumn? paragraphColumn = article.ParagraphColumn;

        if (paragraphColumn is null)
        {
            WebParagraphColumnCollection columns = paragraph.Columns;

            if (columns.Count <= 0)
            {
                paragraphColumn = new WebParagraphColumn(page.WebProject) { ContainerID = container.ID, ParagraphID = paragraph.ID, AreaName = article.AreaName, PageID = page.ID };
                paragraphColumn.Store();
            }
            else
            {
                paragraphColumn = columns[0];
            }

            article.ParagraphColumnID = paragraphColumn.ID;
            didSomething = true;
        }

        // The article is stored only when at least one of its IDs changed.
        if (didSomething)
        {
            article.Store();
        }
    }

    private WebArticle? getSearchResultArticleOnPage(WebPage page)
    {
        return _project.ArticleManager.GetArticles(page).FirstOrDefault(isSearchResult);
    }

    private bool doesPageContainSearchResult(string pageObjectID)
    {
        // Extracts the page part of the object ID before the lookup; a page that is not found
        // counts as having no search result.
        string wp = WebHelper.ExtractObjectIDString(pageObjectID, ObjectType.Page);
        WebPage? page = _project.PageManager.GetPageByObjectIDLazy(wp);
        return page is not null && _project.ArticleManager.GetArticles(page).Any(isSearchResult);
    }

    private static bool isSearchResult(WebArticle? article)
    {
        return article is not null && isSearchResultStyle((WebArticleStyle?)article.ArticleStyle);
    }

    private static bool isSearchResultStyle(WebArticleStyle? style)
    {
        if (style is not null)
        {
            // Matches when any style default is named "_internalType" and its value, read as a
            // string, equals "sitesearch".
            return style.Defaults.Any(y => y.Name == "_internalType" && y.Value?.ValueLazy<string>(null) == "sitesearch");
        }

        return false;
    }

    private static bool isPageObjectID(string? pageObjectID)
    {
        return !string.IsNullOrEmpty(pageObjectID) && pageObjectID.StartsWith("oid://page/");
    }
}
