/*
 * Holds the result of a printing run: its absolute URL, the PDF file and the list of HTML files.
 */
#region using

using System.Collections.Generic;
using System.IO; 

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Printing;

public class WebsitePrintingResult
{
    #region Properties

    public string AbsoluteUrl { get; internal set; }

    public FileInfo PdfFilePath { get; internal set; }

    public List<FileInfo> HtmlFilePaths { get; } = new();

    #endregion
}
