namespace NorvoFen.Printing.ClientLibrary;

/// <summary>
/// Printing result information.
/// </summary>
public sealed class PdfPrintingResult
{
    /// <summary>
    /// Path of a PDF in the system temporary folder; nothing here deletes it.
    /// </summary>
    public string TemporaryPdfFilePath { get; set; }
}
