/*
 * Supplies rendering with its inputs and its output target. Page items and paragraphs are
 * requested per output flavor, page, page item ID and area name, and the output file path per
 * page, template project and store information. A flag says whether all rendered pages are to be
 * added to publishing.
 */
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Paragraphs;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Contexts
{
    public interface IRenderingInputOutputContexts
    {
        bool AllAddRenderedPagesToBeAddedToPublishing { get; }

        WebPageItemCollection GetPageItemsForArea(OutputFlavor currentlyRenderedOutputFlavor, WebPage page, int pageItemID, string areaName);
        IWebParagraph[] GetParagraphsForArea(OutputFlavor currentlyRenderedOutputFlavor, WebPage page, int pageItemID, string areaName);
        ZlpFileInfo GetOutputFilePath(WebPage page, TemplateProject templateProject, StoreInformation storeInformation);    
    }
}
