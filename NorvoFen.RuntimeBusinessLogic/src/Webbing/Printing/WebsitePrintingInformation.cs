#region using

using System.Collections.Generic;
using System.IO; 


#endregion

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Printing;

public sealed class WebsitePrintingInformation
{
    #region Properties

    public NorvoFen.RuntimeBusinessLogic.FolderStorages.LoggingInfos LoggingInfos { get; set; }

    /// <summary>
    /// Read-only list, filled in by callers; each entry is a page ID.
    /// </summary>
    public List<int> PageIDsToPrint { get; } = new();

    /// <summary>
    /// Base URL, i.e. website root, or subDirectory.
    /// </summary>
    public string BaseUrl { get; set; }

    /// <summary>
    ///     Maps local file paths to HTTP URLs.
    /// </summary>
    public ILocalFilePathToHttpUrlMapper UrlMapper { get; set; }

    /// <summary>
    ///     Folder that contains the printing engine executable.
    /// </summary>
    public DirectoryInfo PrintingEngineExeFolderPath { get; set; }

    /// <summary>
    ///     Makes it possible to cancel the running webpage / webproject processing thread.
    /// </summary>
    public Ralvenor.VoyagerLibrary.Common.IO.Cancelable Cancelable { get; set; }

    public bool PrintWholeWebsite { get; set; }

    public bool InsertPageBreaks { get; set; }

    public bool InsertCoverPage { get; set; }

    public bool EnumerateHeadlines { get; set; }

    /// <summary>
    /// Passed as startingLevel for headline numbering, so it sets which hN level gets the top
    /// number.
    /// </summary>
    public int HeadlineStartsAtLevel { get; set; }

    public string Title { get; set; }

    public string Subtitle { get; set; }

    #endregion
}
