using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Deletion;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Deletion
{
    public static class ParagraphColumnDeletionController
    {
		/// <summary>
		/// Checks if we can delete the specified paragraph column automatically, which is the case if it contains no contents.
		/// If it can be deleted, performs deletion and returns true. If not, returns false.
		/// </summary>
		public static bool CheckDeleteEmptyColumn(WebParagraphColumn column, StoreInformation storeInformation = null)
		{		
			// Stays false when the column is null or still holds articles, inactive ones included.
			bool retval = false;

			if (column != null && column.GetArticles(ArticleActiveMode.All).Count <= 0)
			{
				// if paragraph column is empty
				
				var paragraph = column.Paragraph;
				// The paragraph is captured before deletion so it can still be checked for
				// emptiness afterwards.
				column.Delete(storeInformation);
				retval = true;

				// Deleting the last column may leave the paragraph empty, which in turn may
				// cascade further up.
				ParagraphDeletionController.CheckDeleteEmptyParagraph(paragraph, storeInformation);
			}

			return retval;
		}

        /// <summary>
        /// Calculates the result of a paragraph column deletion process for the upper parts.
        /// </summary>
        /// <param name="itemToDelete"></param>
		public static FutureParagraphColumnDeletionResult CalcResultOnFutureDeletion(WebParagraphColumn itemToDelete)
		{
			// Nothing is deleted here; this only predicts how far a deletion would reach.
			var paragraph = itemToDelete.Paragraph;
			var columns = paragraph?.Columns;

			// If other columns remain in the paragraph, only the column itself goes.
			if (columns is { Count: > 1 })
			{
				return new FutureParagraphColumnDeletionResult {What = ParagraphColumnDeletionEffect.OnlyColumn};
			}

			var paragraphs = paragraph?.Container?.Paragraphs;

			// With one column left, the paragraph goes too; if it is also its container's only
			// paragraph, or no paragraph list is available, the container is reported as going as
			// well.
			return (paragraphs != null) && (paragraphs.Count > 1) ? 
				new FutureParagraphColumnDeletionResult {What = ParagraphColumnDeletionEffect.AlsoParagraph} : 
				new FutureParagraphColumnDeletionResult {What = ParagraphColumnDeletionEffect.AlsoContainer};
		}
	}
}
