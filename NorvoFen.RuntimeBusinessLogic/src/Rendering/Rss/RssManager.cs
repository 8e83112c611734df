/*
 * Finds pages that define RSS feeds and collects one feed info per distinct feed URL, comparing
 * URLs without regard to case. GetAllRssRelevantPages queries pages that carry an rss_filename or
 * rss_foldername attribute, optionally limited to one project folder, and loads each row into a
 * page. When none are found, it falls back to the given or default project folder and logs the
 * resulting list. GetAllFeedInfosForProjectFolder walks that list in reverse, asks an
 * RssGeneratorBase per page for its feed info, and keeps the first info for each lower-cased URL.
 * The manager also stores the build date of the last RSS generation, which NeedGenerateRss
 * compares with the project's build date.
 */
using System.Data;
using System.Text;
using Newtonsoft.Json;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Rss;

public sealed class RssManager : IDisposable
{
    public RssManager(WebProject webProject)
    {
        WebProject = webProject;
    }

    [JsonIgnore]
    private WebProject WebProject { get; }

    public bool NeedGenerateRss
        => WebProject.BuildStateModified || Math.Abs((WebProject.BuildDate - LatestBuildDate).TotalSeconds) > DateTimeHelper.ToleranceSeconds;

    public DateTime LatestBuildDate
    {
        private get => WebProject.SettingsDynamic["Rss.LatestBuildDate"].ToDateTime();
        set => WebProject.SettingsDynamic["Rss.LatestBuildDate"] = value;
    }

    void IDisposable.Dispose()
    {
        doDispose();

        GC.SuppressFinalize(this);
    }

    public List<RssFeedInformation> GetAllFeedInfosForProjectFolder(WebProjectFolder projectFolder, WebPage scopePage, StoreInformation storeInformation)
    {
        var resultList = new List<RssFeedInformation>();
        var pages = GetAllRssRelevantPages(projectFolder);
        var completedUrls = new List<string>();
        // Reversing means pages that sort last by ParentPageIDs, Position and Name are seen first;
        // if pages A and B, in that order, both yield /feed.xml, B's info is kept and A's is
        // dropped.
        pages.Reverse();

        foreach (var page in pages)
        {
            // The list may contain null entries, as the logging loop in GetAllRssRelevantPages
            // also allows; these are skipped.
            if (page is null)
            {
                continue;
            }

            var rssGeneratorBase = new RssGeneratorBase(WebProject, page, storeInformation);
            var feedInfo = rssGeneratorBase.GetFeedInfo(scopePage);
            // Lower-casing makes "/Feed.xml" and "/feed.xml" count as one URL; an info without a
            // URL is never added.
            var url = feedInfo.RssFeedUrl?.ToLowerInvariant(); // WAHNSINN: Es scheint erlaubt zu sein, daß die gleiche URL mit unterschiedlicher Groß-/Kleinschreibung angelegt wird. Das soll verhindert werden.

            if (url is not null && !completedUrls.Contains(url))
            {
                completedUrls.Add(url);
                resultList.Add(feedInfo);
            }
        }
        return resultList;
    }

    public WebPageCollection GetAllRssRelevantPages()
    {
        return GetAllRssRelevantPages(null);
    }

    private WebPageCollection GetAllRssRelevantPages(WebProjectFolder? projectFolder)
    {
        // With a folder given, only pages directly under it or the folder page itself are
        // selected; the condition is appended after the attribute subquery.
        var scopeCondition = projectFolder == null ? string.Empty
            : $"AND\r\n                    (\r\n                        [Page].[ProjectFolderID]={projectFolder.ID} OR\r\n                        [Page].[ID]={projectFolder.ID}\r\n                    )";

        // If DataQuerier is null, srcTable is null and no pages are loaded, which leads to the
        // fallback below.
        var srcTable = WebProject.DataQuerier?.ExecuteTable(@"SELECT *
FROM [Page]
WHERE [Page].[ID] IN
(
    SELECT [Attribute].[PageID]
    FROM [Attribute]
    WHERE [Attribute].[Name]='rss_filename'
       OR [Attribute].[Name]='rss_foldername'
)
" + scopeCondition + @"
ORDER BY [ParentPageIDs], [Position], [Name]", new DataCacheInformation("Page", "Attribute"));

        var resultList = new WebPageCollection();
        if (srcTable != null)
        {
            foreach (DataRow row in srcTable.Rows)
            {
                var page = WebProject.PageManager.FactorNewPage();
                page.Load(row);

                // Rows that load into a page reported as null or empty are dropped.
                if (!page.IsNullOrEmpty())
                {
                    resultList.Add(page);
                }
            }
        }

        // An empty result still yields one entry, the given folder or else the default project
        // folder, so feed infos are collected at least for that page.
        if (resultList.Count <= 0)
        {
            resultList.Insert(0, projectFolder ?? GetDefaultProjectFolder());
        }

        // Logging für später!
        StringBuilder sb = new();
        foreach (var p in resultList)
        {
            if (sb.Length > 0)
            {
                sb.Append("; ");
            }
            if (p == null)
            {
                sb.Append("null");
            }
            else
            {
                sb.Append($"ID={p.ID}, Name=\"{p.Name}\", PF={p.ProjectFolderID}, IsPF={p.IsProjectFolder}");
            }
        }
        LogCentral.Current["RSS"].Info("RSS-Seiten ermittelt: Count={0}, ProjectFolder={1}, Liste={2}", resultList.Count, projectFolder?.ID, sb.ToString());

        return resultList;
    }

    ~RssManager()
    {
        // Both this finalizer and Dispose call doDispose; Dispose also suppresses finalization
        // afterwards.
        doDispose();
    }

    private static void doDispose()
    {
    }

    /// <summary>
    /// Prefers the first active and visible project folder, and falls back to the first active one
    /// of any visibility.
    /// </summary>
    private WebProjectFolder GetDefaultProjectFolder()
    {
        return WebProject.PageManager.GetFirstProjectFolder(PageActiveMode.Active, PageVisibleMode.Visible)
            ?? WebProject.PageManager.GetFirstProjectFolder(PageActiveMode.Active, PageVisibleMode.All);
    }
}
