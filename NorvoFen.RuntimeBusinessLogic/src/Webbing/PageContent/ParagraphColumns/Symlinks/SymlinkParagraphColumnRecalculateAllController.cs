/*
 * Walks every project folder and, depth first, every page below it, and for each target paragraph
 * column found brings the contents of its symlinks up to date with it. Cancellation is checked
 * through CancelHelper.CheckThrowCancel at every level of the walk and before each column.
 */
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Symlinks.DataAccess;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Symlinks.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Symlinks
{
    public sealed class SymlinkParagraphColumnRecalculateAllController
    {
        public SymlinkParagraphColumnRecalculateAllController(Cancelable cancelable, WebProject project)
        {
            _cancelable = cancelable;
            _project = project;
        }

        public void RealculateAll(StoreInformation storeInformation)
        {
            CancelHelper.CheckThrowCancel(_cancelable, null);

            // Folders of every active and visible mode are included, so inactive or hidden pages
            // are processed too.
            foreach (var item in _project.PageManager.GetAllProjectFolders(PageActiveMode.All, PageVisibleMode.All))
            {
                processProjectFolder(storeInformation, item);
            }
        }

        private void processProjectFolder(StoreInformation storeInformation, WebProjectFolder projectFolder)
        {
            CancelHelper.CheckThrowCancel(_cancelable, null);

            foreach (var item in projectFolder.ChildPages)
            {
                processPage(storeInformation, item);
            }
        }

        private void processPage(StoreInformation storeInformation, WebPage page)
        {
            CancelHelper.CheckThrowCancel(_cancelable, null);

            // A page is handled before its child pages, which are then visited recursively.
            coreProcessPage(storeInformation, page);

            foreach (var item in page.ChildPages)
            {
                processPage(storeInformation, item);
            }
        }

        private void coreProcessPage(StoreInformation storeInformation, WebPage page)
        {
            foreach (var paragraphColumn in new ParagraphColumnDataAccessHelper(_project).GetSymlinkRelatedParagraphColumnsOnPage(page.ID))
            {
                CancelHelper.CheckThrowCancel(_cancelable, null);

                // Only target columns are processed; the symlinks among the returned columns are
                // brought up to date through their target.
                if (paragraphColumn.IsTarget)
                {
                    coreProcessSymlinkParagraphColumn(storeInformation, paragraphColumn);
                }
            }
        }

        private void coreProcessSymlinkParagraphColumn(StoreInformation storeInformation, WebParagraphColumn paragraphColumn)
        {
            CancelHelper.CheckThrowCancel(_cancelable, null);

            ParagraphColumnSymlinkUpToDateEnsurer.EnsureSymlinksContentsUpToDateWithSymlinkTarget(paragraphColumn, storeInformation, true);
        }

        private Cancelable _cancelable;
        private WebProject _project;
    }
}
