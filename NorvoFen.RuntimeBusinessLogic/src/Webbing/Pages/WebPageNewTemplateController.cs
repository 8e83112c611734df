/*
 * Fills a new page with copies of the containers of the template page named by its project folder.
 * A missing folder or template ID gives 0, and when no page is found for the ID nothing is copied.
 * The copy uses a clone of StoreInformation marked as an unmodified store, so the flag is set on
 * the clone rather than on the caller's object.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Files;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Logging;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages
{
    public sealed class WebPageNewTemplateController
    {
        private readonly WebProject project;

        public WebPageNewTemplateController(WebProject project)
        {
            this.project = project;
        }

        public void AddTemplateToPage(StoreInformation storeInformation, WebPage page)
        {
            var sourcePage = this.project.PageManager.GetPageByID(page.ProjectFolder?.ProjectFolderTemplatePageID ?? 0);

            if (sourcePage == null)
            {
                return;
            }

            var myStoreInformation = storeInformation.Clone();
            myStoreInformation.SymlinkRelated.IsUnmodifiedStore = true;

            PageCloneController.CopyContainers(sourcePage, page, myStoreInformation);
        }
    }
}
