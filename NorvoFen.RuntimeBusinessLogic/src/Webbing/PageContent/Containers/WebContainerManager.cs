/*
 * Reads containers and their contents from the database for one project. Each method runs a query
 * tagged with cache information for its table and loads every returned row into a new object. When
 * the querier yields no table, the list methods return an empty collection, while GetContainerByID
 * returns null for a missing or invalid ID. Lists are ordered by position and then ID, so rows
 * with equal positions still come back in a fixed order. WebContainer calls back into this manager
 * for its paragraphs and articles, and WebContainer.Delete relies on GetParagraphsForContainer to
 * find what to remove first.
 */
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers
{
    /// <summary>
    /// Datenbank-basierender Manager für WebContainer-Objekte.
    /// </summary>
    public class WebContainerManager : WebManagerBase
    {
        /// <summary>
        /// Ct.
        /// </summary>
        public WebContainerManager(WebProject webProject)
            : base(webProject)
        {
        }

        /// <summary>
        /// Returns a web DataContainer object with the given ID.
        /// </summary>
        public WebContainer GetContainerByID(int containerID)
        {
            // IDs of zero or less mark unsaved containers, so no query is run for them.
            if (containerID <= 0)
            {
                return null;
            }

            // Being an int, the ID is formatted as digits only; for example, 42 gives WHERE
            // [ID]=42.
            var query = string.Format(@"SELECT * FROM [Container] WHERE [ID]={0}", containerID);

            // Returns null when no row matches, which is passed on to the caller as null.
            var row = WebProject.DataQuerier.ExecuteRow(query, new DataCacheInformation("Container"));

            if (row == null)
            {
                return null;
            }

            var container = new WebContainer(WebProject);

            container.Load(row);

            // Covers a row whose ID column reads as zero or less after Load.
            if (container.IsEmpty)
            {
                return null;
            }

            return container;
        }

        /// <summary>
        /// Returns the articles of the container, or an empty list if none could be found.
        /// </summary>
        public List<WebArticle> GetArticlesForContainer(int containerID, ArticleActiveMode activeMode)
        {
            // Only ArticleActiveMode.Active adds the Active filter; every other mode, All
            // included, also returns inactive articles.
            var query =
                @"SELECT *
                FROM [PageItem]
                WHERE [ContainerID]=@ID
                " + (activeMode == ArticleActiveMode.Active ? "AND [Active]=$(true)" : string.Empty) + @"
                ORDER BY [Position], [ID]";

            var table = WebProject.DataQuerier.ExecuteTable(
                query,
                WebProject.DataQuerier.CreateParameterCollection(
                    WebProject.DataQuerier.CreateParameter("@ID", containerID)),
                new DataCacheInformation("PageItem"));

            // An empty list, never null, so callers such as the Count check in
            // ArticleDeletionController can use the result directly.
            if (table == null)
            {
                return new List<WebArticle>();
            }

            var list = new List<WebArticle>();

            // The ArticleManager builds each article from its row, keeping the query's
            // Position-then-ID order.
            list.AddRange(table.Rows.Cast<System.Data.DataRow>().Select(row => WebProject.ArticleManager.CreateAndLoad(row)));

            return list;
        }

        /// <summary>
        /// Returns the web page container objects for <paramref name="pageID"/>.
        /// </summary>
        public WebContainerCollection GetContainersForPage(int pageID)
        {
            // Lists every container of the page in OrderPosition-then-ID order, whatever its area.
            var query = @"SELECT *
                FROM [Container]
                WHERE [PageID]=@ID
                ORDER BY [OrderPosition], [ID]";

            var table = WebProject.DataQuerier.ExecuteTable(query, WebProject.DataQuerier.CreateParameterCollection(
                WebProject.DataQuerier.CreateParameter("@ID", pageID)), new DataCacheInformation("Container"));

            // An empty collection, never null, when the querier yields no table.
            if (table == null)
            {
                return new WebContainerCollection();
            }

            var list = new WebContainerCollection();

            foreach (System.Data.DataRow row in table.Rows)
            {
                var container = new WebContainer(WebProject);

                // Each container is loaded from its row, which also parses its FieldValues and
                // DynamicSettings XML.
                container.Load(row);

                list.Add(container);
            }

            return list;
        }

        /// <summary>
        /// Returns all containers of a page which contain the given area name.
        /// </summary>
        public WebContainerCollection GetContainersForPageAndArea(int pageID, string areaName)
        {
            // The same as GetContainersForPage but limited to one area, with the area name passed
            // as a parameter.
            var query = @"SELECT *
                FROM [Container]
                WHERE [PageID]=@ID
                AND [AreaName]=@AreaName
                ORDER BY [OrderPosition], [ID]";

            var table = WebProject.DataQuerier.ExecuteTable(query, WebProject.DataQuerier.CreateParameterCollection(
                WebProject.DataQuerier.CreateParameter("@ID", pageID),
                WebProject.DataQuerier.CreateParameter("@AreaName", areaName)), new DataCacheInformation("Container"));

            if (table == null)
            {
                // An empty collection, never null, when no table is returned.
                return new WebContainerCollection();
            }

            var list = new WebContainerCollection();

            foreach (System.Data.DataRow row in table.Rows)
            {
                var container = new WebContainer(WebProject);

                container.Load(row);

                list.Add(container);
            }

            return list;
        }

        /// <summary>
        /// Returns the web paragraph objects for <paramref name="containerID"/>.
        /// </summary>
        public WebParagraphCollection GetParagraphsForContainer(int containerID)
        {
            // The ID is formatted into the SQL text without a range check, so 0 or a negative ID
            // simply queries for paragraphs with that ContainerID.
            var query = string.Format(@"SELECT [Paragraph].*
                    FROM [Paragraph]
                    WHERE [Paragraph].[ContainerID] = {0}
                    ORDER BY [OrderPosition], [ID]", containerID);

            var table = WebProject.DataQuerier.ExecuteTable(query, new DataCacheInformation("Paragraph"));

            if (table == null)
            {
                // An empty collection rather than null, which lets WebContainer.Paragraphs and
                // Delete iterate the result directly.
                return new WebParagraphCollection();
            }

            var list = new WebParagraphCollection();

            foreach (System.Data.DataRow row in table.Rows)
            {
                // Each row becomes a new WebParagraph, so the objects are not shared between
                // calls.
                var paragraph = new WebParagraph(WebProject);

                paragraph.Load(row);

                list.Add(paragraph);
            }

            return list;
        }
    }
}
