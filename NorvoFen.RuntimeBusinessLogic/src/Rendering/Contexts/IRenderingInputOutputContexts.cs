/*
 * Gives rendering its input and output lookups. It returns the page items and paragraphs for a
 * named area, found by output flavor, page, page item ID and area name. It also returns the output
 * file for a page, given its template project and store information.
 */
using System;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Template;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Contexts
    {
    public interface IRenderingInputOutputContexts
        {
        WebPageItemCollection GetPageItemsForArea(OutputFlavor currentlyRenderedOutputFlavor, WebPage page, Int32 pageItemID, String areaName);

        IWebParagraph[] GetParagraphsForArea(OutputFlavor currentlyRenderedOutputFlavor, WebPage page, Int32 pageItemID, String areaName);

        ZlpFileInfo GetOutputFilePath(WebPage page, TemplateProject templateProject, StoreInformation storeInformation);

        /// <summary>
        /// Read-only flag for whether every rendered page is to be added to publishing.
        /// </summary>
        Boolean AllAddRenderedPagesToBeAddedToPublishing { get;}


        }
    }
