using System.Collections.Generic;
using System.IO;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.InputOutputContexts;

/// <summary>
/// The contexts of a run that renders no page content (single images or files are only copied):
/// no articles in any area, the normal output path, and nothing added to publishing.
/// </summary>
public sealed class BlankInputOutputContexts : IRenderingInputOutputContexts
{
    public bool AllAddRenderedPagesToBeAddedToPublishing => false;

    public IEnumerable<WebArticle> GetArticlesForArea(OutputFlavor currentlyRenderedOutputFlavor, WebPage page, int articleID, string areaName)
        => Enumerable.Empty<WebArticle>();

    public FileInfo GetOutputFilePath(WebPage page, Layout layout, StoreInformation storeInformation)
        => page.WebProject.PageManager.GetAbsolutePageOutputFilePath(page, layout, storeInformation);
}
