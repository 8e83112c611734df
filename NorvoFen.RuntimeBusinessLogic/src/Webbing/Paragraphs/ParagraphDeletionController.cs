/*
 * Removes columns that have no articles and paragraphs that have no columns. It does this either
 * for a single column through the object model, cascading to its paragraph, or in bulk with two
 * SQL deletes.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Paragraphs;

public static class ParagraphDeletionController {
    public static void CheckDeleteEmptyColumn(WebParagraphColumn column) {
        // A null column is ignored. The parent paragraph is read before Delete so it can still be
        // checked once the column is gone.
        if (column != null && column.GetArticles(ArticleActiveMode.All).Count <= 0) {
            var paragraph = column.Paragraph;
            column.Delete();
            checkDeleteEmptyParagraph(paragraph);
        }
    }

    public static void checkDeleteEmptyParagraph(WebParagraph paragraph) {
        if (paragraph != null && paragraph.Columns.Count <= 0) {
            paragraph.Delete();
        }
    }

    public static void DeleteAllEmptyParagraphsAndColumns(WebProject webProject) {
        // Columns are deleted first so that paragraphs emptied by this statement are removed by
        // the second one; reversing the order would leave those paragraphs behind. Neither
        // statement filters by project, so they act on every row in the tables the querier
        // reaches.
        webProject.DataQuerier.ExecuteNonQuery(@"DELETE FROM [ParagraphColumn]
                WHERE NOT ([ID] IN 
                (
                    SELECT [PageItem].[ParagraphColumnID] 
                    FROM [PageItem]
                    WHERE [PageItem].[ParagraphColumnID]=[ParagraphColumn].[ID]
                ))");
        // delete paragraphs which have no columns
        webProject.DataQuerier.ExecuteNonQuery(@"DELETE FROM [Paragraph]
                WHERE NOT ([ID] IN 
                (
                    SELECT [ParagraphColumn].[ParagraphID] 
                    FROM [ParagraphColumn]
                    WHERE [ParagraphColumn].[ParagraphID]=[Paragraph].[ID]
                ))");
    }
}
