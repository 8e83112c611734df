/*
 * Walks a project's whole page tree and, for every target paragraph found, brings the symlinks
 * pointing to it up to date with the target's content. RealculateAll visits every root folder,
 * including inactive and hidden pages, and then descends depth-first through child pages. On each
 * page the symlink-related paragraphs are loaded, and only targets are processed. Cancellation is
 * checked at each folder, page and paragraph step, so a long run can stop partway.
 */
using System.Collections.Generic;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Symlinks.DataAccess;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Symlinks.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Symlinks
{
    public sealed class SymlinkParagraphRecalculateAllController
    {
        private Cancelable _cancelable;

        private WebProject _project;

        public SymlinkParagraphRecalculateAllController(Cancelable cancelable, WebProject project)
        {
            this._cancelable = cancelable;
            this._project = project;
        }

        public void RealculateAll(StoreInformation storeInformation)
        {
            CancelHelper.CheckThrowCancel(this._cancelable);

            IEnumerable<WebProjectFolder> rootFolders =
                this._project.PageManager.GetAllProjectFolders(PageActiveMode.All, PageVisibleMode.All);
            foreach (WebProjectFolder rootFolder in rootFolders)
            {
                this.processProjectFolder(storeInformation, rootFolder);
            }
        }

        /// <summary>
        /// Only the folder's direct child pages are handled here; deeper pages are reached through
        /// processPage's recursion.
        /// </summary>
        private void processProjectFolder(StoreInformation storeInformation, WebProjectFolder projectFolder)
        {
            CancelHelper.CheckThrowCancel(this._cancelable);

            foreach (WebPage childPage in projectFolder.ChildPages)
            {
                this.processPage(storeInformation, childPage);
            }
        }

        private void processPage(StoreInformation storeInformation, WebPage page)
        {
            CancelHelper.CheckThrowCancel(this._cancelable);

            // Each page is processed before its children, giving a depth-first pre-order walk.
            this.coreProcessPage(storeInformation, page);

            foreach (WebPage childPage in page.ChildPages)
            {
                this.processPage(storeInformation, childPage);
            }
        }

        private void coreProcessPage(StoreInformation storeInformation, WebPage page)
        {
            ParagraphDataAccessHelper helper = new ParagraphDataAccessHelper(this._project);
            foreach (WebParagraph symlinkRelatedOnPage in helper.GetSymlinkRelatedParagraphsOnPage(page.ID))
            {
                CancelHelper.CheckThrowCancel(this._cancelable);

                // Non-target paragraphs, such as the symlinks themselves, are skipped here.
                if (symlinkRelatedOnPage.IsTarget)
                {
                    this.coreProcessSymlinkParagraph(storeInformation, symlinkRelatedOnPage);
                }
            }
        }

        private void coreProcessSymlinkParagraph(StoreInformation storeInformation, WebParagraph paragraph)
        {
            CancelHelper.CheckThrowCancel(this._cancelable);

            // The same StoreInformation is used for every page of the run.
            ParagraphSymlinkUpToDateEnsurer.EnsureSymlinksContentsUpToDateWithSymlinkTarget(paragraph,
                storeInformation, true);
        }
    }
}
