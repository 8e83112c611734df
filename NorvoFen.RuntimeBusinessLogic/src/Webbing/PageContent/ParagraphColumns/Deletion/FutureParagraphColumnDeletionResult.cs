/*
 * Holds the predicted upward effect of deleting one paragraph column.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Deletion
{
	public sealed class FutureParagraphColumnDeletionResult {
		public ParagraphColumnDeletionEffect What { get; set; }
	}
}
