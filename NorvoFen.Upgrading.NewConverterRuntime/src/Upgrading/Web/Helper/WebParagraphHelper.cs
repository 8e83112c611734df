/*
 * Adds an extension method on WebProject that loads the paragraphs of one page area as full
 * WebParagraph objects.
 */
namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web.Helper
{
    using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs;

    using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns;
    using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
    using System.Data;
    using Ralvenor.VoyagerLibrary.Data;
    using Ralvenor.VoyagerLibrary.Data.Caching;

    internal static class WebParagraphHelper
    {
        /// <summary>
        /// Page ID and area name are passed as query parameters, and results are ordered by
        /// OrderPosition, then ID. Each row is loaded into a new WebParagraph, and a missing table
        /// gives an empty collection.
        /// </summary>
        public static WebParagraphCollection GetParagraphsForPageAndArea(this WebProject project, int pageID, string areaName)
        {
            DataTable paragraphTable = project.DataQuerier.ExecuteTable(
                @"SELECT *
                    FROM [Paragraph]
                    WHERE [PageID]=@ID
                    AND [AreaName]=@AreaName
                    ORDER BY [OrderPosition], [ID]",
                project.DataQuerier.CreateParameterCollection(
                    project.DataQuerier.CreateParameter("@ID", pageID),
                    project.DataQuerier.CreateParameter("@AreaName", areaName)),
                new DataCacheInformation("Paragraph"));

            if (paragraphTable == null)
            {
                return new WebParagraphCollection();
            }

            var wpc = new WebParagraphCollection();
            foreach (DataRow row in paragraphTable.Rows)
            {
                WebParagraph w = new WebParagraph(project);
                w.Load(row);
                wpc.Add(w);
            }

            return wpc;
        }
    }
}
