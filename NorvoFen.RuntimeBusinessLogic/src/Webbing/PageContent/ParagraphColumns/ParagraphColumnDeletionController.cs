using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns
{
    /// <summary>
    /// ParagraphColumnDeletionController
    /// </summary>
    public static class ParagraphColumnDeletionController
    {
        /// <summary>
        /// Prüft und löscht die Spalte, wenn notwendig.
        /// </summary>
        /// <param name="column">Spalte, welche geprüft und gelöscht werden soll.</param>
        /// <returns>Gibt zurück, ob die Spalte gelöscht worden ist.</returns>
        public static bool CheckDeleteEmptyColumn(WebParagraphColumn column)
        {
            bool result = false;
            // Only a column with no articles at all, including inactive ones, is deleted.
            if (column != null && column.GetArticles(ArticleActiveMode.All).Count <= 0)
            {
                // The paragraph is read before the column is deleted, because the deleted column
                // can no longer lead to it.
                WebParagraph paragraph = column.Paragraph;
                column.Delete();
                result = true;
                // Deleting the column may leave its paragraph empty, so the check moves up one
                // level.
                ParagraphDeletionController.CheckDeleteEmptyParagraph(paragraph);
            }

            return result;
        }

        /// <summary>
        /// Er­mit­telt das Er­geb­nis über das Löschverhalten einer Spalte.
        /// </summary>
        /// <param name="itemToDelete">Spalte, welche geprüft werden soll.</param>
        /// <returns>Gibt das Resultat des zukünftigen Löschvorgangs zurück.</returns>
        public static FutureParagraphColumnDeletionResult CalcResultOnFutureDeletion(WebParagraphColumn itemToDelete)
        {
            // Only predicts what would be removed; nothing is deleted. With one column in the
            // paragraph and one paragraph in the container, the container goes too.
            WebParagraph paragraph = itemToDelete.Paragraph;

            if (paragraph.Columns.Count > 1)
            {
                return new FutureParagraphColumnDeletionResult { What = ParagraphColumnDeletionEffect.OnlyColumn };
            }

            if (paragraph.Container.Paragraphs.Count > 1)
            {
                return new FutureParagraphColumnDeletionResult { What = ParagraphColumnDeletionEffect.AlsoParagraph };
            }

            return new FutureParagraphColumnDeletionResult { What = ParagraphColumnDeletionEffect.AlsoContainer };
        }
    }
}
