using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs
{
    /// <summary>
    /// WebParagraphManager
    /// </summary>
    public sealed class WebParagraphManager : WebManagerBase
    {
        /// <summary>
        /// Erzeugt ein neues Objekt.
        /// </summary>
        /// <param name="webProject">WebProject</param>
        public WebParagraphManager(WebProject webProject)
            : base(webProject)
        {
        }

        /// <summary>
        /// Ermittelt die Paragraph anhand ihrer ID.
        /// </summary>
        /// <param name="paragraphID">ID, für welche der <see cref="WebParagraph"/> ermittelt werden soll.</param>
        /// <returns><see cref="WebParagraph"/> Objekt.</returns>
        public WebParagraph GetParagraphByID(int paragraphID)
        {
            if (paragraphID <= 0)
            {
                return null;
            }

            // The ID is an int and is formatted straight into the SQL text.
            DataRow contentRow = WebProject.DataQuerier.ExecuteRow(string.Format("SELECT * FROM [Paragraph] WHERE [ID]={0}", paragraphID), new DataCacheInformation("Paragraph"));

            if (contentRow == null)
            {
                return null;
            }

            WebParagraph result = new WebParagraph(WebProject);
            result.Load(contentRow);

            // A loaded row whose ID is not positive is treated as not found.
            if (!result.IsNullOrEmpty())
            {
                return result;
            }

            return null;
        }

        /// <summary>
        /// Ermittelt die Artikel anhand der ID der Paragraph.
        /// </summary>
        /// <param name="paragraphID">ID der Paragraph, für welche die Artikel ermittelt werden sollen.</param>
        /// <param name="activeMode">Sollen die Artikel aktiv sein?</param>
        /// <returns>Artikel-Liste.</returns>
        public List<WebArticle> GetArticlesForParagraph(int paragraphID, ArticleActiveMode activeMode)
        {
            // Only the Active filter is added for ArticleActiveMode.Active; every other mode
            // returns all articles.
            DataTable contentTable = WebProject.DataQuerier.ExecuteTable(@"SELECT *
                    FROM [PageItem]
                    WHERE [ParagraphID]=@ID
                    " + (activeMode == ArticleActiveMode.Active ? "AND [Active]=$(true)" : string.Empty) + @"
                    ORDER BY [Position], [ID]", WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", paragraphID)),
                new DataCacheInformation("PageItem"));

            if (contentTable == null)
            {
                return new List<WebArticle>();
            }

            List<WebArticle> result = new List<WebArticle>();
            result.AddRange(contentTable.Rows.Cast<DataRow>().Select(row => WebProject.ArticleManager.CreateAndLoad(row)));
            return result;
        }

        /// <summary>
        /// Ermittelt die Paragraphen anhand der Seiten-ID.
        /// </summary>
        /// <param name="pageID">ID des WebPage-Objektes</param>
        /// <returns>WebParagraphCollection-Objekt</returns>
        public WebParagraphCollection GetParagraphsForPage(int pageID)
        {
            // Paragraphs come out grouped by container, in the order the containers are returned,
            // and not sorted by paragraph order.
            return new WebParagraphCollection(WebProject.ContainerManager.GetContainersForPage(pageID)
                .SelectMany(cont => cont.Paragraphs));
        }
    }
}
