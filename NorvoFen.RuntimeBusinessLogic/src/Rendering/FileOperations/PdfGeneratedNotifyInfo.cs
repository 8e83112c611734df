using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations
{
    /// <summary>
    /// Contains information about a pdf generated.
    /// </summary>
    public sealed class PdfGeneratedNotifyInfo
    {
        /// <summary>
        /// Gets or sets the source file path the pdf were generated from.
        /// </summary>
        /// <value>The source file path the pdf were generated from.</value>
        public string SourceFilePathGeneratedFrom { get; set; }

        /// <summary>
        /// Gets or sets the destination file path the pdf were written to.
        /// </summary>
        /// <value>The destination file path the pdf were written to.</value>
        public string DestinationFilePathWrittenTo { get; set; }

        /// <summary>
        /// Gets or sets the output information for which the pdf were generated for.
        /// </summary>
        /// <value>The output information for which the pdf were generated for.</value>
        public OutputInformation OutputInformation { get; set; }
    }
}
