/*
 * Declares rendering input and output: whether rendered pages join publishing, articles for a page
 * area, and a page's output file per layout and store.
 */
using System.Collections.Generic;
using System.IO;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.InputOutputContexts;

public interface IRenderingInputOutputContexts
{
    bool AllAddRenderedPagesToBeAddedToPublishing { get; }

    /// <summary>
    /// Selection also depends on the output flavor being rendered.
    /// </summary>
    IEnumerable<WebArticle> GetArticlesForArea(
        OutputFlavor currentlyRenderedOutputFlavor,
        WebPage page,
        int articleID,
        string areaName);

    FileInfo GetOutputFilePath(WebPage page, Layout layout, StoreInformation storeInformation);
}
