/*
 * Copies a stored paragraph column under a destination paragraph. The copy gets a new row whose
 * area and page come from that paragraph. It then copies each of the source column's page items,
 * active or not, into the new column, including their assets.
 */
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

// ReSharper disable once CheckNamespace
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Paragraphs
{
    /// <summary>
    /// ParagraphColumnCloneController
    /// </summary>
    public static class ParagraphColumnCloneController
    {
        /// <summary>
        /// CopyParagraphColumnToParagraph
        /// </summary>
        /// <param name="webProject"></param>
        /// <param name="sourceColumn"></param>
        /// <param name="destinationParagraph"></param>
        public static void CopyParagraphColumnToParagraph(
            WebProject webProject,
            WebParagraphColumn sourceColumn,
            WebParagraph destinationParagraph)
        {
            // copy column

            var p = new WebParagraphColumn(webProject);

            p.CopyFrom(sourceColumn, StoreInformation.All);
            p.ResetID();
            p.ResetUnique();

            // Area and page are taken from the destination paragraph, not the source, so the
            // copied column matches where its paragraph now sits.
            p.AreaName = destinationParagraph.AreaName;
            p.PageID = destinationParagraph.PageID;
            // Needs a destination paragraph that has already been stored; an unstored one would
            // pass its ID of 0.
            p.ParagraphID = destinationParagraph.ID;

            p.Store();

            // copy its page items (with images for the article containers)

            foreach (WebPageItem pageItem in sourceColumn.GetPageItems(PageItemRetrieveActiveMode.ActiveAndInactive))
            {
                // Items are copied after the column is stored, so each copy can refer to the
                // column's new ID. Inactive items are included.
                ArticleCloneController.CopyPageItemToParagraphColumnIncludingAssets(webProject, pageItem, p);
            }
        }
    }
}
