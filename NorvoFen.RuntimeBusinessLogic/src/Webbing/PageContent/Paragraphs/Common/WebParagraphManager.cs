/*
 * Loads paragraphs and their articles through the project's data querier, turning rows into
 * WebParagraph or WebArticle objects; each query carries a DataCacheInformation naming its table.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Common
{
    public sealed class WebParagraphManager : WebManagerBase
    {
        public WebParagraphManager(WebProject webProject)
            : base(webProject) { }

        /// <summary>
        /// Returns null for IDs of 0 or less, when no row comes back (also with a null
        /// DataQuerier), and when the loaded paragraph reports IsNullOrEmpty.
        /// </summary>
        public WebParagraph GetParagraphByID(int paragraphID)
        {
            if(paragraphID<=0) return null;

            DataRow row = WebProject.DataQuerier?.ExecuteRow($"SELECT * FROM [Paragraph] WHERE [ID]={paragraphID}", new DataCacheInformation("Paragraph"));
            if(row==null) return null;

            WebParagraph paragraph = new(WebProject);
            paragraph.Load(row);
            return paragraph.IsNullOrEmpty() ? null : paragraph;
        }

        /// <summary>
        /// Unlike GetParagraphByID, this returns the loaded paragraph without an IsNullOrEmpty
        /// check.
        /// </summary>
        internal static WebParagraph CreateAndLoad(WebProject webProject, DataRow row)
        {
            WebParagraph paragraph = new(webProject);
            paragraph.Load(row);
            return paragraph;
        }
        public WebParagraph CreateAndLoad(DataRow row) => CreateAndLoad(WebProject, row);


        public List<WebArticle> GetArticlesForParagraph(int paragraphID, ArticleActiveMode activeMode)
        {
            // With a null DataQuerier the null-conditional call skips all its arguments, so DT is
            // null and an empty list is returned. Only ArticleActiveMode.Active adds the Active
            // filter; other modes return every article of the paragraph, ordered by Position then
            // ID.
            DataTable DT = WebProject.DataQuerier?.ExecuteTable(
                sql: @"SELECT *
                    FROM [PageItem]
                    WHERE [ParagraphID]=@ID
                    " + ((activeMode==ArticleActiveMode.Active) ? "AND [Active]=$(true)" : string.Empty) + @"
                    ORDER BY [Position], [ID]",
                parameters: WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", paragraphID)),
                cacheInformation: new DataCacheInformation("PageItem"));

            if(DT==null) return new List<WebArticle>();

            List<WebArticle> oList = new();
            oList.AddRange(DT.Rows.Cast<DataRow>().Select(row => WebProject.ArticleManager.CreateAndLoad(row)));
            return oList;
        }

        /// <summary>
        /// Paragraphs come out in container order, then in each container's own Paragraphs order.
        /// </summary>
        public WebParagraphCollection GetParagraphsForPage(int pageID)
        {
            //Achtung! Die hier bitte immer per Container rausgenommen und ueber DIE Collection gehen.
            return new WebParagraphCollection(WebProject.ContainerManager.GetContainersForPage(pageID).SelectMany(cont => cont.Paragraphs));
        }

        /// <summary>
        /// Reads the Paragraph table by PageID directly, without going through containers, sorted
        /// by OrderPosition then ID, and builds new objects on each call.
        /// </summary>
        public WebParagraphCollection BruteGetParagraphsForPage(int pageID)
        {
            DataTable DT = WebProject.DataQuerier?.ExecuteTable(
                sql: @"SELECT *
            FROM [Paragraph]
            WHERE [PageID]=@ID
            ORDER BY [OrderPosition], [ID]",
                parameters: WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", pageID)), cacheInformation: new DataCacheInformation("Paragraph"));
            if(DT==null) return new WebParagraphCollection();
            WebParagraphCollection oList = new();
            foreach(DataRow Row in DT.Rows)
            {
                WebParagraph paragraph = new(WebProject);
                paragraph.Load(Row);
                oList.Add(paragraph);
            }
            return oList;
        }
    }
}
