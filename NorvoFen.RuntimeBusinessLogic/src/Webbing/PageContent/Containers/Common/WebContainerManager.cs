/*
 * Loads containers, their paragraphs and their articles from the project's database into model
 * objects. Each query passes a DataCacheInformation naming the table it reads, and results are
 * ordered by position with ID as tie-breaker. Every row becomes a fresh object filled through
 * Load. When the project has no data querier, the null-conditional call skips both the query and
 * its argument building, so the methods fall back to null or an empty collection.
 */
using System.Data;
using System.Data.Common;

using Ralvenor.VoyagerLibrary.Data.Base;
using NorvoFen.Data.Abstract;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Common;

public class WebContainerManager : WebManagerBase {

    public WebContainerManager (WebProject webProject)
        : base(webProject) {
    }

    /// <summary>
    /// IDs of zero or below return null without querying. A row that loads into an object
    /// EmptyHelper treats as empty also yields null, so callers see either null or a loaded
    /// container.
    /// </summary>
    public WebContainer? GetContainerByID (int containerID) {
        if (containerID <= 0) {
            return null;
        }

        var row = WebProject.DataQuerier?.ExecuteRow($"SELECT * FROM [Container] WHERE [ID]={containerID}",
            new DataCacheInformation(["Container"])
        );
        if (row == null) {
            return null;
        }

        var WebContainer = new WebContainer(WebProject);
        WebContainer.Load(row);
        return EmptyHelper.IsNullOrEmpty(WebContainer) ? null : WebContainer;
    }

    /// <summary>
    /// Static variant for callers that hold a project but no manager; the instance overload
    /// forwards to it with this manager's project.
    /// </summary>
    internal static WebContainer CreateAndLoad (WebProject webProject, DataRow row) {
        var WebContainer = new WebContainer(webProject);
        WebContainer.Load(row);

        return WebContainer;
    }

    public WebContainer CreateAndLoad (DataRow row) {
        return CreateAndLoad(WebProject, row);
    }

    /// <summary>
    /// Articles are read from the PageItem table. ArticleActiveMode.Active adds a condition on the
    /// Active column, and any other mode returns inactive articles too. Rows are ordered by
    /// Position then ID and converted through the article manager.
    /// </summary>
    public List<WebArticle> GetArticlesForContainer (int containerID, ArticleActiveMode activeMode) {
        var table = WebProject.DataQuerier?.ExecuteTable(
            $"""
                SELECT *
                FROM [PageItem]
                WHERE [ContainerID]=@ID
                {(activeMode == ArticleActiveMode.Active ? "AND [Active]=$(true)" : string.Empty)}
                ORDER BY [Position], [ID]
            """,
            WebProject.DataQuerier.CreateParameterCollection(
                WebProject.DataQuerier.CreateParameter("@ID", containerID)
            ),
            new DataCacheInformation(["PageItem"])
        );
        if (table != null) {
            return table.Rows.Cast<DataRow>().Select(delegate (DataRow row) {
                return WebProject.ArticleManager.CreateAndLoad(row);
            }).ToList();
        }

        return new List<WebArticle>();
    }

    /// <summary>
    /// Returns every container of the page across all areas. The ID tie-break keeps the order
    /// stable for containers that share a position, which matters because the renumbering helpers
    /// assign positions in list order.
    /// </summary>
    public WebContainerCollection GetContainersForPage (int pageID) {
        var table = WebProject.DataQuerier?.ExecuteTable(
            $"""
                SELECT *
                FROM [Container]
                WHERE [PageID]=@ID
                ORDER BY [OrderPosition], [ID]
            """,
            WebProject.DataQuerier.CreateParameterCollection(
                WebProject.DataQuerier.CreateParameter("@ID", pageID)
            ),
            new DataCacheInformation(["Container"])
        );
        if (table == null) {
            return new WebContainerCollection();
        }

        var containers = new WebContainerCollection();
        foreach (DataRow row in table.Rows) {
            var container = new WebContainer(WebProject);
            container.Load(row);
            containers.Add(container);
        }

        return containers;
    }

    /// <summary>
    /// Same as the page query but limited to one area, matched through the AreaName parameter. The
    /// copy controller and the previous-container lookup rely on this ordering to pick the first,
    /// last or preceding container.
    /// </summary>
    public WebContainerCollection GetContainersForPageAndArea (int pageID, string areaName) {
        var table = WebProject.DataQuerier?.ExecuteTable(
            $"""
                SELECT *
                FROM [Container]
                WHERE [PageID]=@ID
                AND [AreaName]=@AreaName
                ORDER BY [OrderPosition], [ID]
            """,
            WebProject.DataQuerier.CreateParameterCollection(
                WebProject.DataQuerier.CreateParameter("@ID", pageID),
                WebProject.DataQuerier.CreateParameter("@AreaName", areaName)
            ),
            new DataCacheInformation(["Container"])
        );
        if (table == null) {
            return new WebContainerCollection();
        }

        var containers = new WebContainerCollection();
        foreach (DataRow row in table.Rows) {
            var container = new WebContainer(WebProject);
            container.Load(row);
            containers.Add(container);
        }

        return containers;
    }

    /// <summary>
    /// Returns the container's paragraphs ordered by position then ID, or an empty collection when
    /// no table comes back.
    /// </summary>
    public WebParagraphCollection GetParagraphsForContainer (int containerID) {
        var table = WebProject.DataQuerier?.ExecuteTable(
            $"""
                SELECT [Paragraph].*
                    FROM [Paragraph]
                    WHERE [Paragraph].[ContainerID] = {containerID}
                    ORDER BY [OrderPosition], [ID]
            """,
            new DataCacheInformation(["Paragraph"])
        );
        if (table == null) {
            return [];
        }

        var paragraphs = new WebParagraphCollection();
        foreach (DataRow row in table.Rows) {
            var paragraph = new WebParagraph(WebProject);
            paragraph.Load(row);
            paragraphs.Add(paragraph);
        }

        return paragraphs;
    }

}
