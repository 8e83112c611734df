/*
 * Removes paragraph columns that hold no page items, and paragraphs that hold no columns. This is
 * done either for one column and its parent, through the entity Delete methods, or for the whole
 * project at once, through two SQL statements.
 */
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

// ReSharper disable once CheckNamespace

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Paragraphs
{
    /// <summary>
    /// ParagraphDeletionController
    /// </summary>
    public static class ParagraphDeletionController
    {
        /// <summary>
        /// CheckDeleteEmptyColumn
        /// </summary>
        /// <param name="column"></param>
        public static void CheckDeleteEmptyColumn(WebParagraphColumn column)
        {
            if (column != null &&
                column.GetPageItems(PageItemRetrieveActiveMode.ActiveAndInactive).Count <= 0)
            {
                // The parent is read before the column is deleted, so it can still be checked
                // afterwards. The column counts as empty only if it has neither active nor
                // inactive items.
                WebParagraph paragraph = column.Paragraph;
                column.Delete();
                checkDeleteEmptyParagraph(paragraph);
            }
        }

        /// <summary>
        /// checkDeleteEmptyParagraph
        /// </summary>
        /// <param name="paragraph"></param>
        public static void checkDeleteEmptyParagraph(WebParagraph paragraph)
        {
            if (paragraph != null &&
                paragraph.Columns.Count <= 0)
            {
                paragraph.Delete();
            }
        }

        /// <summary>
        /// DeleteAllEmptyParagraphsAndColumns
        /// </summary>
        /// <param name="webProject"></param>
        public static void DeleteAllEmptyParagraphsAndColumns(WebProject webProject)
        {
            // Deletes every column that no page item refers to through ParagraphColumnID. These
            // are plain statements, so they bypass the entities' read-only checks and dependency
            // checks.
            webProject.DataQuerier.ExecuteNonQuery(
                @"DELETE FROM [ParagraphColumn]
                WHERE NOT ([ID] IN 
                (
                    SELECT [PageItem].[ParagraphColumnID] 
                    FROM [PageItem]
                    WHERE [PageItem].[ParagraphColumnID]=[ParagraphColumn].[ID]
                ))");

            // Runs after the column delete, so paragraphs whose last column was removed just above
            // are also deleted in this call.
            webProject.DataQuerier.ExecuteNonQuery(
                @"DELETE FROM [Paragraph]
                WHERE NOT ([ID] IN 
                (
                    SELECT [ParagraphColumn].[ParagraphID] 
                    FROM [ParagraphColumn]
                    WHERE [ParagraphColumn].[ParagraphID]=[Paragraph].[ID]
                ))");
        }
    }
}
