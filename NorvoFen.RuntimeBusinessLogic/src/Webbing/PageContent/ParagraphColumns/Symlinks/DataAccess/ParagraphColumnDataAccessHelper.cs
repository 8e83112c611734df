/*
 * Queries the ParagraphColumn table of one project for the columns on a given page that take part
 * in symlinks. It turns the result rows into WebParagraphColumn objects through
 * WebParagraphColumnManager.CreateAndLoad. A symlink is a row whose TargetParagraphColumnID holds
 * another column's ID, and a target is a row whose ID appears in some TargetParagraphColumnID.
 * Every query runs through the project's DataQuerier, with cache information naming the
 * ParagraphColumn table.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Symlinks.DataAccess
{
    sealed class ParagraphColumnDataAccessHelper
    {
        /// <summary>
        /// Set once in the constructor and used by every query to reach the DataQuerier and to
        /// build columns.
        /// </summary>
        private readonly WebProject _project;

        public ParagraphColumnDataAccessHelper(WebProject project)
        {
            _project = project;
        }

        /// <summary>
        /// Returns the paragraph column that is either target of a symlink on the specified page, or has the specified ID itself.
        /// Null is returned if nothing could be found.
        /// </summary>
        /// <param name="targetParagraphColumnID"></param>
        /// <param name="pageID"></param>
        public WebParagraphColumn GetParagraphColumnByTargetParagraphColumnIDOnPage(int targetParagraphColumnID, int pageID)
        {
            // Matches the column itself or a symlink pointing at it, limited to one page. For
            // example, target 12 on page 5 matches row ID 12 or a row with TargetParagraphColumnID
            // 12 on page 5.
            var row = _project.DataQuerier?.ExecuteRow(
                $@"SELECT * FROM [ParagraphColumn]
                WHERE [PageID]={pageID}
                AND ([ID]={targetParagraphColumnID} OR [TargetParagraphColumnID]={targetParagraphColumnID})",
                new DataCacheInformation(new[] { "ParagraphColumn" }));

            // A missing row, or a missing DataQuerier, gives null instead of a column.
            return row != null ? WebParagraphColumnManager.CreateAndLoad(_project, row) : null;
        }

        /// <summary>
        /// Returns true, if any symlinks on the specified page reference the specified paragraph column.
        /// </summary>
        /// <param name="page"></param>
        /// <param name="targetParagraphColumnID"></param>
        public bool HasSymlinkParagraphColumnsOnPage(WebPage page, int targetParagraphColumnID)
        {
            // A null page short-circuits to false before any query runs. Otherwise any count above
            // zero means at least one symlink on that page targets the column.
            return (page != null) && (ConvertHelper.ToInt32(_project.DataQuerier?.ExecuteValue(
                $@"SELECT COUNT(*) FROM [ParagraphColumn]
                        WHERE [PageID]={page.ID}
                        AND [TargetParagraphColumnID]={targetParagraphColumnID}",
                new DataCacheInformation(new[] { "ParagraphColumn" }))) > 0);
        }

        /// <summary>
        /// Returns both sides of symlinks on one page: columns that are symlinks
        /// (TargetParagraphColumnID above 0), and columns that any row in the table targets.
        /// </summary>
        public List<WebParagraphColumn> GetSymlinkRelatedParagraphColumnsOnPage(int pageID)
        {
            var dt = _project.DataQuerier?.ExecuteTable(
                $@"SELECT *
                    FROM [ParagraphColumn] 
                    WHERE [PageID]={pageID}
                    AND 
                    (
                        [TargetParagraphColumnID] > 0 OR
                        [ID] IN 
                        (
                            SELECT [TargetParagraphColumnID] 
                            FROM [ParagraphColumn]
                        )
                    )",
                new DataCacheInformation(new[] { "ParagraphColumn" }));

            var paragraphColumns = new List<WebParagraphColumn>();

            if (dt != null)
            {
                // Each row becomes a loaded column, in the order the returned table delivers them.
                paragraphColumns.AddRange(dt.Rows.Cast<DataRow>().Select(row => WebParagraphColumnManager.CreateAndLoad(_project, row)));
            }

            // Never null: the list is empty when the query yields no table.
            return paragraphColumns;
        }
    }
}
