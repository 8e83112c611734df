namespace NorvoFen.Printing.MainConsole.Shared;

/// <summary>
/// What to print and where to log the output to.
/// </summary>
internal sealed class CorePdfGeneratorInformation
{
    /// <summary>
    /// URLs to print.
    /// </summary>
    public string[] Urls { get; set; }

    /// <summary>
    /// The output PDF file location.
    /// </summary>
    public string DestinationPdfFilePath { get; set; }

    /// <summary>
    /// The media output type, often 'print' or 'screen'.
    /// </summary>
    public string MediaType { get; set; }

    /// <summary>
    /// This title is printed in the header of the pages.
    /// </summary>
    public string HeaderTitle { get; set; }

    /// <summary>
    /// Should the footer page numbers be printed?
    /// </summary>
    public bool PrintFooterPageNumbers { get; set; }

    /// <summary>
    /// Filled from PdfPrintingInformation margins.
    /// </summary>
    public float MarginLeft { get; set; }
    public float MarginRight { get; set; }
    public float MarginTop { get; set; }
    public float MarginBottom { get; set; }

    /// <summary>
    /// You may override the browser width with this. Useful for split screen printings where the left half contains
    /// media for print and the right half contains media for screen output.
    /// </summary>
    public int OverrideBrowserWidth { get; set; }

    /// <summary>
    /// Never set by PdfPrintingManager, so it serializes as false.
    /// </summary>
    public bool ShellExecuteResult { get; set; }

    /// <summary>
    /// Passed through unchanged from PdfPrintingInformation.LogFolderLocation.
    /// </summary>
    public string LogFolderLocation { get; set; }

    /// <summary>
    /// The printing program may write a JSON exception here; the client deserializes it into an
    /// Exception on failure.
    /// </summary>
    public string TempErrorExceptionFilePath { get; set; }

    /// <summary>
    /// Created empty by the client before the run and read back afterwards, on success and on
    /// failure.
    /// </summary>
    public string TempErrorLogFilePath { get; set; }
}
