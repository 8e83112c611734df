namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Deletion
{
    /// <summary>
    /// Holds the per-paragraph deletion effect for a deletion that has not been carried out yet.
    /// </summary>
    public sealed class FutureParagraphDeletionResult
    {

        /// <summary>
        /// Gets or sets type of deletion to be applied to paragraph specifically.
        /// </summary>
        public ParagraphDeletionEffect What { get; set; }

    }
}
