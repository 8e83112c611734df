/*
 * Loads paragraph rows for a single page from the Paragraph table through the project's data
 * querier, and turns each row into a WebParagraph with WebParagraphManager.CreateAndLoad. Every
 * query passes a DataCacheInformation keyed "Paragraph". If the querier returns no row or table,
 * the single-row lookup gives null and the list lookup gives an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Symlinks.DataAccess
{
    internal sealed class ParagraphDataAccessHelper
    {

        private WebProject project;

        public ParagraphDataAccessHelper(WebProject project)
        {
            this.project = project;
        }

        /// <summary>
        /// The OR clause matches either the paragraph whose own ID is the target ID or a symlink on
        /// this page whose TargetParagraphID points to it. ExecuteRow yields one row, so when both
        /// exist on the page, the query's result order decides which one comes back.
        /// </summary>
        public WebParagraph GetParagraphByTargetParagraphIDOnPage(int targetParagraphID, int pageID)
        {
            System.Data.DataRow dr = project.DataQuerier?.ExecuteRow($@"SELECT * FROM [Paragraph]
                WHERE [PageID]={pageID}
                AND ([ID]={targetParagraphID} OR [TargetParagraphID]={targetParagraphID})", new DataCacheInformation("Paragraph"));
            if (dr != null)
            {
                return WebParagraphManager.CreateAndLoad(project, dr);
            }

            return null;
        }

        /// <summary>
        /// A null page returns false without running a query. Otherwise it counts the rows on that
        /// page whose TargetParagraphID equals the given ID.
        /// </summary>
        public bool HasSymlinkParagraphsOnPage(WebPage page, int targetParagraphID)
        {
            if (page != null)
            {
                return ConvertHelper.ToInt32(project.DataQuerier?.ExecuteValue($@"SELECT COUNT(*) FROM [Paragraph]
                        WHERE [PageID]={page.ID}
                        AND [TargetParagraphID]={targetParagraphID}", new DataCacheInformation("Paragraph"))) > 0;
            }

            return false;
        }

        /// <summary>
        /// A row is taken if it is a symlink (TargetParagraphID &gt; 0) or if its ID is the target
        /// of any paragraph in the table. The subquery is not limited to this page, so a target is
        /// included even when its symlinks live on other pages.
        /// </summary>
        public List<WebParagraph> GetSymlinkRelatedParagraphsOnPage(int pageID)
        {
            System.Data.DataTable dt = project.DataQuerier?.ExecuteTable($@"SELECT *
                    FROM [Paragraph] 
                    WHERE [PageID]={pageID}
                    AND 
                    (
                        [TargetParagraphID] > 0 OR
                        [ID] IN 
                        (
                            SELECT [TargetParagraphID] 
                            FROM [Paragraph]
                        )
                    )", new DataCacheInformation("Paragraph"));

            List<WebParagraph> result = new List<WebParagraph>();

            if (dt != null)
            {
                result.AddRange(dt.Rows.Cast<System.Data.DataRow>().Select(row => WebParagraphManager.CreateAndLoad(project, row)));
            }

            return result;
        }

    }
}
