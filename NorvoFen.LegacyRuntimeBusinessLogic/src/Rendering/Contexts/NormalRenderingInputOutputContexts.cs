/*
 * Supplies what normal page rendering reads and where it writes. Area queries go through the
 * project's page and paragraph managers, with the active mode derived from the output flavor. A
 * positive page item ID narrows an area to that single item. Output goes to the page's absolute
 * output path, and rendered pages are flagged for publishing.
 */
using System;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Paragraphs;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Contexts {
    public class NormalRenderingInputOutputContexts : BaseRenderingInputOutputContexts {
        public NormalRenderingInputOutputContexts(WebProject webProject)
            : base(webProject) {
        }

        /// <summary>
        /// Returns true for every page, unlike the printing context.
        /// </summary>
        public override bool AllAddRenderedPagesToBeAddedToPublishing {
            get { return true; }
        }

        public override WebPageItemCollection GetPageItemsForArea(OutputFlavor currentlyRenderedOutputFlavor, WebPage page, int pageItemID, string areaName) {
            // Zero or negative means no single item was requested, so the page's whole area is
            // loaded, filtered by the active mode that RenderAreaParagraphsGrid computes for the
            // flavor being rendered.
            if (pageItemID <= 0) {
                return WebProject.PageManager.GetPageItems(page, areaName, Grids.RenderAreaParagraphsGrid.CalculateActiveMode(currentlyRenderedOutputFlavor, WebProject));
            }
            else {
                // A positive ID yields a one-element collection holding just that item, whatever
                // page or area was passed.
                return new WebPageItemCollection {
                       WebProject.PageItemManager.GetPageItemByID(pageItemID)
                    };
            }
        }

        public override NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Paragraphs.IWebParagraph[] GetParagraphsForArea(OutputFlavor currentlyRenderedOutputFlavor, WebPage page, int pageItemID, string areaName) {
            WebParagraphCollection cc;
            if (pageItemID <= 0) {
                cc = WebProject.ParagraphManager.GetParagraphsForPageAndArea(page.ID, areaName, Grids.RenderAreaParagraphsGrid.CalculateActiveMode(currentlyRenderedOutputFlavor, WebProject));
                // The identity lambda only changes the array's element type from WebParagraph to
                // IWebParagraph.
                return Array.ConvertAll<WebParagraph, NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Paragraphs.IWebParagraph>(cc.ToArray(), x => x);
            }
            else {
                // Builds an in-memory paragraph with one column holding the requested item. Column
                // and paragraph are linked both ways, so rendering sees the same shape as a stored
                // paragraph.
                MemoryWebParagraph che = new MemoryWebParagraph(WebProject);
                MemoryWebParagraphColumn mwpColumn = new MemoryWebParagraphColumn(WebProject);
                mwpColumn.PageItems.Add(WebProject.PageItemManager.GetPageItemByID(pageItemID));
                mwpColumn.Paragraph = che;
                che.Columns = new IWebParagraphColumn[] { mwpColumn };
                return new IWebParagraph[] { che };
            }
        }

        public override ZlpFileInfo GetOutputFilePath(WebPage page, TemplateProject templateProject, StoreInformation storeInformation) {
            return WebProject.PageManager.GetAbsolutePageOutputFilePath(page, templateProject, storeInformation);
        }

    }
}
