/*
 * Reads paragraph columns and their articles from the ParagraphColumn and PageItem tables through
 * the project's DataQuerier. Each column row becomes a WebParagraphColumn through Load, and each
 * article row becomes an article through the project's ArticleManager. Every query passes a
 * DataCacheInformation naming the tables it reads. List methods return an empty collection instead
 * of null when the querier gives no table. Column lists are ordered by OrderPosition and then ID,
 * and article lists by Position and then ID.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Data.Caching;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns
{
    public class WebParagraphColumnManager : WebManagerBase
    {
        public WebParagraphColumnManager(WebProject webProject)
            : base(webProject)
        {
        }

        public WebParagraphColumn GetParagraphColumnByID(int paragraphColumnID)
        {
            // Zero or negative IDs return null at once, without running a query.
            if (paragraphColumnID <= 0)
                return null;

            // The int is formatted straight into the SQL text, so the statement can only ever
            // contain digits in that spot.
            DataRow rowColumn = WebProject.DataQuerier.ExecuteRow(string.Format("SELECT * FROM [ParagraphColumn] WHERE [ID]={0}", paragraphColumnID),
                                                              new DataCacheInformation("ParagraphColumn"));
            if (rowColumn == null)
                return null;

            WebParagraphColumn result = new WebParagraphColumn(WebProject);
            result.Load(rowColumn);
            // A row that loads into a column judged empty by EmptyHelper is treated like a missing
            // row, so the caller gets null.
            if (EmptyHelper.IsNullOrEmpty(result))
                return null;

            return result;
        }

        public List<WebArticle> GetArticlesForParagraphColumn(int paragraphColumnID, ArticleActiveMode activeMode)
        {
            // Only Active adds a condition to the query. For any other mode, Inactive included, no
            // Active filter is added, so every PageItem row of the column is returned. The ID is a
            // secondary sort key, which keeps the order fixed for items that share a Position.
            DataTable table = WebProject.DataQuerier.ExecuteTable(string.Format(
@"SELECT *
                    FROM [PageItem]
                    WHERE [ParagraphColumnID]=@ID
                    {0}
                    ORDER BY [Position], [ID]", activeMode == ArticleActiveMode.Active ? "AND [Active]=$(true)" : string.Empty),
                WebProject.DataQuerier.CreateParameterCollection(((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@ID", paragraphColumnID)), 
                new DataCacheInformation("PageItem"));

            if (table == null)
                return new List<WebArticle>();

            List<WebArticle> result = new List<WebArticle>();
            // Each row is turned into an article by ArticleManager.CreateAndLoad, in query order.
            result.AddRange(table.Rows.Cast<DataRow>().Select(row => WebProject.ArticleManager.CreateAndLoad(row)));

            return result;
        }

        public int CountArticlesForParagraphColumn(int paragraphColumnID, ArticleActiveMode activeMode)
        {
            // Applies the same Active-only filter as GetArticlesForParagraphColumn, so for a given
            // mode the count matches the number of rows that method would load.
            return ConvertHelper.ToInt32(WebProject.DataQuerier.ExecuteValue(string.Format(
@"SELECT COUNT(*)
                            FROM [PageItem]
                            WHERE [ParagraphColumnID]=@ID
                            {0}", activeMode == ArticleActiveMode.Active ? "AND [Active]=$(true)" : string.Empty),
                WebProject.DataQuerier.CreateParameterCollection(((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@ID", paragraphColumnID)),
                new DataCacheInformation("PageItem")));
        }

        public WebParagraphColumnCollection GetParagraphColumns(int paragraphID)
        {
            DataTable table = WebProject.DataQuerier.ExecuteTable(
@"SELECT *
                FROM [ParagraphColumn]
                WHERE [ParagraphID]=@ID
                ORDER BY [OrderPosition], [ID]",
                WebProject.DataQuerier.CreateParameterCollection(((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@ID", paragraphID)),
                new DataCacheInformation("ParagraphColumn"));

            // A missing table yields an empty collection, so callers can loop over the result
            // without a null check.
            if (table == null)
                return new WebParagraphColumnCollection();

            WebParagraphColumnCollection result = new WebParagraphColumnCollection();
            foreach (DataRow rowColumn in table.Rows)
            {
                WebParagraphColumn column = new WebParagraphColumn(WebProject);
                column.Load(rowColumn);
                result.Add(column);
            }

            return result;
        }

        /// <summary>
        /// Has no paragraph filter, so it loads every column row in the table.
        /// </summary>
        public WebParagraphColumnCollection GetParagraphColumns()
        {
            DataTable table = WebProject.DataQuerier.ExecuteTable(
@"SELECT *
                FROM [ParagraphColumn]
                ORDER BY [OrderPosition], [ID]",
                new DataCacheInformation("ParagraphColumn"));
            if (table == null)
                return new WebParagraphColumnCollection();

            WebParagraphColumnCollection result = new WebParagraphColumnCollection();
            foreach (DataRow rowColumn in table.Rows)
            {
                WebParagraphColumn column = new WebParagraphColumn(WebProject);
                column.Load(rowColumn);
                result.Add(column);
            }

            return result;
        }

        public int CountParagraphColumns(int paragraphID)
        {
            // Counts every column row of the paragraph, whatever the state of its articles.
            return ConvertHelper.ToInt32(WebProject.DataQuerier.ExecuteValue(
@"SELECT COUNT(* )
                        FROM [ParagraphColumn]
                        WHERE [ParagraphID]=@ID",
                WebProject.DataQuerier.CreateParameterCollection(((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@ID", paragraphID)),
                new DataCacheInformation("ParagraphColumn")));
        }

        public WebParagraphColumnCollection GetParagraphColumns(int paragraphID, ArticleActiveMode activeMode)
        {
            // All needs no join with PageItem, so it reuses the plain paragraph query.
            if (activeMode == ArticleActiveMode.All)
                return GetParagraphColumns(paragraphID);

            // For Active, and also for Inactive, this keeps only the columns of the paragraph that
            // have at least one active PageItem with the same ParagraphID. For example, if
            // paragraph 7 has column A with one active item and column B with only inactive items,
            // only A is returned. The DataCacheInformation names both tables because the result
            // depends on both.
            DataTable table = WebProject.DataQuerier.ExecuteTable(string.Format(
@"SELECT [ParagraphColumn].*
                        FROM [ParagraphColumn]
                        WHERE [ParagraphColumn].[ID] IN
                        (
                            SELECT [PageItem].[ParagraphColumnID]
                            FROM [PageItem]
                            WHERE [PageItem].[Active]=$(true)
                            AND [PageItem].[ParagraphID]={0}
                        )
                        AND [ParagraphColumn].[ParagraphID]={0}
                        ORDER BY [ParagraphColumn].[OrderPosition], [ParagraphColumn].[ID]", paragraphID),
                new DataCacheInformation("ParagraphColumn", "PageItem"));

            if (table == null)
                return new WebParagraphColumnCollection();

            WebParagraphColumnCollection result = new WebParagraphColumnCollection();
            foreach (DataRow rowColumn in table.Rows)
            {
                WebParagraphColumn column = new WebParagraphColumn(WebProject);
                column.Load(rowColumn);
                result.Add(column);
            }

            return result;
        }

        /// <summary>
        /// Selects by PageID, so the result covers the columns of every paragraph on the page, not
        /// just one paragraph.
        /// </summary>
        public WebParagraphColumnCollection GetParagraphColumnsForPage(int pageID)
        {
            DataTable table = WebProject.DataQuerier.ExecuteTable(
@"SELECT *
                FROM [ParagraphColumn]
                WHERE [PageID]=@ID
                ORDER BY [OrderPosition], [ID]",
                WebProject.DataQuerier.CreateParameterCollection(((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@ID", pageID)),
                new DataCacheInformation("ParagraphColumn"));

            // As in the other list methods, a missing table gives an empty collection, not null.
            if (table == null)
                return new WebParagraphColumnCollection();

            WebParagraphColumnCollection result = new WebParagraphColumnCollection();
            foreach (DataRow rowColumn in table.Rows)
            {
                WebParagraphColumn column = new WebParagraphColumn(WebProject);
                column.Load(rowColumn);
                result.Add(column);
            }

            return result;
        }
    }
}
