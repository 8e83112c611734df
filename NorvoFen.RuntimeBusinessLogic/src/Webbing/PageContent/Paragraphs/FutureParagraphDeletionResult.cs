/*
 * Holds the predicted effect of deleting a paragraph, as set by CalcResultOnFutureDeletion.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs
{
    public sealed class FutureParagraphDeletionResult
    {
        public ParagraphDeletionEffect What { get; set; }
    }
}
