/*
 * Gathers area content from a fixed list of pages into one rendering, so a printed document can
 * combine several pages. Every area query ignores the passed page and page item ID. It
 * concatenates the active items or paragraphs of each listed page, in list order. The result is
 * written as a file in the temp folder and is not added to publishing.
 */
using System.Collections.Generic;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Paragraphs;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Contexts {
    public class PrintingRenderingInputOutputContexts : BaseRenderingInputOutputContexts {
        /// <summary>
        /// Page IDs whose content is merged. An empty array gives empty areas, and a null array
        /// makes every area query throw.
        /// </summary>
        private readonly int[] _pageIDs;

        public PrintingRenderingInputOutputContexts(WebProject webProject, int[] pageIDs)
            : base(webProject) {
            this._pageIDs = pageIDs;
        }

        public override bool AllAddRenderedPagesToBeAddedToPublishing {
            get { return false; }
        }

        /// <summary>
        /// Example: with page IDs {3, 7}, page 3's items come first, then page 7's. Items are taken
        /// only when active, whatever the flavor.
        /// </summary>
        public override WebPageItemCollection GetPageItemsForArea(OutputFlavor currentlyRenderedOutputFlavor, WebPage page, int pageItemID, string areaName) {
            WebPageItemCollection pics = new WebPageItemCollection();
            foreach (int pageID in this._pageIDs) {
                WebPage pageR = WebProject.PageManager.GetPageByID(pageID);
                pics.AddRange(WebProject.PageManager.GetPageItems(pageR, areaName, PageItemRetrieveActiveMode.OnlyActive));
            }

            return pics;
        }

        public override IWebParagraph[] GetParagraphsForArea(OutputFlavor currentlyRenderedOutputFlavor, WebPage page, int pageItemID, string areaName) {
            List<IWebParagraph> all = new List<IWebParagraph>();
            foreach (int pageID in this._pageIDs) {
                var paras = WebProject.ParagraphManager.GetParagraphsForPageAndArea(pageID, areaName, PageItemRetrieveActiveMode.OnlyActive);
                paras.ForEach(all.Add);
            }

            return all.ToArray();
        }

        public override ZlpFileInfo GetOutputFilePath(WebPage page, TemplateProject templateProject, StoreInformation storeInformation) {
            // Example: FileName "index" and FileType ".html" give "index.html" directly under
            // TempFolder.
            var filename = page.FileName + page.FileType;
            return new ZlpFileInfo(ZlpPathHelper.Combine(WebProject.SettingsGeneral.TempFolder.FullName, filename));
        }

    }
}
