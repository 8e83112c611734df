/*
 * Supplies the rendering pipeline with three things: the articles to place in a page area, the
 * file a rendered page is written to, and whether rendered pages join publishing. Two variants
 * provide them. The normal variant reads a page's area articles, filtered by an active mode
 * derived from the output flavor, or one article when an item ID is given, and writes to the
 * project's page output path. The printing variant merges active articles from a fixed list of
 * pages, writes into the temp folder and opts out of publishing. ActiveModeCalculator maps a
 * flavor to the article filter.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.InputOutputContexts;

internal static class ActiveModeCalculator
{
    /// <summary>
    /// Preview lists every article whether active or not, and Output lists only active ones. None,
    /// All and any undefined value throw, so callers must pass one concrete flavor.
    /// </summary>
    internal static ArticleActiveMode CalculateActiveMode(OutputFlavor currentlyRenderedOutputFlavor, WebProject project)
    {
        return currentlyRenderedOutputFlavor switch
        {
            OutputFlavor.Preview => ArticleActiveMode.All,
            OutputFlavor.Output => ArticleActiveMode.Active,
            OutputFlavor.None => throw new ArgumentOutOfRangeException(nameof(currentlyRenderedOutputFlavor)),
            OutputFlavor.All => throw new ArgumentOutOfRangeException(nameof(currentlyRenderedOutputFlavor)),
            _ => throw new ArgumentOutOfRangeException(nameof(currentlyRenderedOutputFlavor)),
        };
    }
}

/// <summary>
/// Partial implementation of IRenderingInputOutputContexts - see derived types.
/// </summary>
public abstract class BaseRenderingInputOutputContexts : IRenderingInputOutputContexts
{
    /// <summary>
    /// Returns the articles to render for one named area; each override decides how the page and
    /// the integer ID are used.
    /// </summary>
    public abstract IEnumerable<WebArticle> GetArticlesForArea(OutputFlavor currentlyRenderedOutputFlavor,
                                                               WebPage page, int articleID, string areaName);

    public abstract FileInfo GetOutputFilePath(WebPage page, Layout layout,
                                               StoreInformation? storeInformation);
    
    /// <summary>
    /// Tells callers whether pages rendered through this context are added to publishing: true for
    /// the normal context, false for the printing one.
    /// </summary>
    public abstract bool AllAddRenderedPagesToBeAddedToPublishing { get; }

    /// <summary>
    /// Set once by the constructor; the overrides use it to reach the page and article managers and
    /// the general settings.
    /// </summary>
    protected WebProject Project { get; }

    protected BaseRenderingInputOutputContexts(WebProject project)
    {
        Project = project;
    }
}

/// <summary>
/// Renders pages and articles for the normal output and the preview render scenarios.
/// </summary>
public class NormalRenderingInputOutputContexts : BaseRenderingInputOutputContexts
{
    public NormalRenderingInputOutputContexts(WebProject project) : base(project)
    {
    }

    public override bool AllAddRenderedPagesToBeAddedToPublishing => true;

    public override IEnumerable<WebArticle> GetArticlesForArea(
        OutputFlavor currentlyRenderedOutputFlavor,
        WebPage page, int pageItemID, string areaName)
    {
        // Zero or a negative ID means no specific item, so all articles of the area are fetched
        // under the flavor's active mode. E.g. Preview with ID 0 returns the area's articles,
        // active or not.
        if (pageItemID <= 0)
        {
            return Project.PageManager.GetArticles(
                page,
                areaName,
                ActiveModeCalculator.CalculateActiveMode(currentlyRenderedOutputFlavor, Project));
        }

        // A positive ID ignores page and area name and returns just that article as a one-element
        // list.
        return new List<WebArticle> { Project.ArticleManager.GetArticleByID(pageItemID)! };
    }

    public override FileInfo GetOutputFilePath(WebPage page, Layout layout,
                                               StoreInformation? storeInformation)
    {
        return Project.PageManager.GetAbsolutePageOutputFilePath(page, layout, storeInformation);
    }
}

/// <summary>
/// Suppresses the AddRenderedPage logic so that data structures of rendered only pages etc
/// don't get polluted and the intended collections/sets are not modified by it.
/// </summary>
public class PrintingRenderingInputOutputContexts : BaseRenderingInputOutputContexts
{
    /// <summary>
    /// Pages whose articles are merged for every requested area, in array order.
    /// </summary>
    private readonly int[] pageIDs;

    public PrintingRenderingInputOutputContexts(WebProject project, int[] pageIDs) : base(project)
    {
        this.pageIDs = pageIDs;
    }

    /// <summary>
    /// False keeps print-only renders out of the publishing collections.
    /// </summary>
    public override bool AllAddRenderedPagesToBeAddedToPublishing => false;

    public override IEnumerable<WebArticle> GetArticlesForArea(OutputFlavor currentlyRenderedOutputFlavor,
        WebPage page, int pageItemID, string areaName)
    {
        var articles = new List<WebArticle>();

        // The page and item ID arguments are ignored. Each configured page adds its active
        // articles for the same area name, concatenated in array order. E.g. pageIDs {3, 7} yields
        // page 3's articles followed by page 7's, and an empty array yields an empty list.
        foreach(var pageID in pageIDs)
        {
            var otherPage = Project.PageManager.GetPageByID(pageID);

            // Active mode is fixed here, whatever flavor is being rendered.
            articles.AddRange(Project.PageManager.GetArticles(otherPage, areaName, ArticleActiveMode.Active));
        }

        return articles;
    }

    public override FileInfo GetOutputFilePath(WebPage page, Layout layout,
                                               StoreInformation? storeInformation)
    {
        // The file is named from the page's file name plus file type inside the general settings'
        // temp folder; layout and store information play no part, so printing renders do not write
        // to the project's page output paths.
        return new FileInfo(ZetaShortPaths.ZspPathHelper.Combine(Project.SettingsGeneral.TempFolder.FullName,
                                           page.FileName + page.FileType));
    }
}
