namespace NorvoFen.Printing.ClientLibrary;
using System;

/// <summary>
/// What to print and where to log the output to.
/// </summary>
public sealed class PdfPrintingInformation
{
    /// <summary>
    /// External process timeout in milliseconds.
    /// </summary>
    public int ExternalProcessMaxWaitMilliseconds { get; set; } = 108000;

    /// <summary>
    /// Printing folder path to the service process.
    /// </summary>
    public string ExecutableFolderPath { get; set; }
    /// <summary>
    /// URLs to print.
    /// </summary>
    public string[] Urls { get; set; }

    /// <summary>
    /// Page header title.
    /// </summary>
    public string HeaderTitle { get; set; }

    /// <summary>
    /// Printing post-processor media type.
    /// </summary>
    public string MediaType { get; set; } = "print";
    /// <summary>
    /// Should the footer page numbers be printed?
    /// </summary>
    public bool PrintFooterPageNumbers { get; set; } = true;

    /// <summary>
    /// Log folder location.
    /// </summary>
    public string LogFolderLocation { get; set; }

    /// <summary>
    /// Copied unchanged into the parameters file; the unit is whatever the printing program
    /// expects.
    /// </summary>
    public float MarginLeft { get; set; } = 40f;
    public float MarginRight { get; set; } = 40f;
    public float MarginTop { get; set; } = 25f;
    public float MarginBottom { get; set; } = 25f;

    /// <summary>
    /// After printing, should the temporary parameter files be kept or deleted?
    /// </summary>
    public bool KeepTemporarySerializedFiles { get; set; }

    /// <summary>
    /// You may override the browser width with this. Useful for split screen printings where the left half contains
    /// media for print and the right half contains media for screen output.
    /// </summary>
    public int OverrideBrowserWidth { get; set; }

    /// <summary>
    /// Receives every traced line, including the full serialized parameters, output and error text;
    /// may be null.
    /// </summary>
    public Action<string> LogAction { get; set; }
}
