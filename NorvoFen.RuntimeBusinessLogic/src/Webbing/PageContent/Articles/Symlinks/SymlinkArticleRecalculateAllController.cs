/*
 * Walks every project folder and, depth first, every page beneath it, and for each symlink target
 * article found on a page calls ArticleSymlinkUpToDateEnsurer to bring that target's symlinks in
 * line with it. RealculateAll is the single public entry, and the same StoreInformation is handed
 * unchanged down the whole walk. The cancelable is checked before each folder, page and article,
 * so a cancel request stops the walk at the next check rather than after it finishes.
 */
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Symlinks.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Symlinks.DataAccess;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Symlinks
{
    public sealed class SymlinkArticleRecalculateAllController
    {
        #region fields

        /// <summary>
        /// Shared by every step of the walk; each level passes it to CancelHelper.CheckThrowCancel.
        /// </summary>
        private readonly Cancelable _cancelable;

        private readonly WebProject _project;

        #endregion

        #region constructor(cancelable, project)

        public SymlinkArticleRecalculateAllController(
            Cancelable cancelable, WebProject project)
        {
            _cancelable = cancelable;
            _project = project;
        }

        #endregion

        #region methods

        /// <summary>
        /// Checks for cancellation once before the folder list is fetched, then processes the
        /// folders in the order the page manager returns them.
        /// </summary>
        public void RealculateAll(StoreInformation storeInformation)
        {
            CancelHelper.CheckThrowCancel(_cancelable);
            // Walks all folders, including inactive and hidden pages, so no linked article is
            // skipped.
            var toProcess = _project.PageManager.GetAllProjectFolders(
                PageActiveMode.All, PageVisibleMode.All);
            foreach (var projectFolder in toProcess)
            {
                processProjectFolder(storeInformation, projectFolder);
            }
        }

        /// <summary>
        /// Only the folder's direct child pages start here; deeper pages are reached through the
        /// recursion in processPage.
        /// </summary>
        private void processProjectFolder(
            StoreInformation storeInformation, WebProjectFolder projectFolder)
        {
            CancelHelper.CheckThrowCancel(_cancelable);
            foreach (var page in projectFolder.ChildPages)
            {
                processPage(storeInformation, page);
            }
        }

        private void processPage(
            StoreInformation storeInformation, WebPage page)
        {
            // Cancellation is checked at every level of the recursion, so a deep page tree can be
            // stopped early.
            CancelHelper.CheckThrowCancel(_cancelable);
            coreProcessPage(storeInformation, page);
            // Depth-first: the parent page is processed before its children.
            foreach (var childPage in page.ChildPages)
            {
                processPage(storeInformation, childPage);
            }
        }

        /// <summary>
        /// A fresh data-access helper is created for each page, and only the articles it reports as
        /// symlink-related for this page ID are looked at.
        /// </summary>
        private void coreProcessPage(
            StoreInformation storeInformation, WebPage page)
        {
            var dataAccess = new ArticleDataAccessHelper(_project);
            var articles = dataAccess.GetSymlinkRelatedArticlesOnPage(page.ID);
            foreach (var article in articles)
            {
                CancelHelper.CheckThrowCancel(_cancelable);
                // Only targets are updated; each update brings all of its symlinks into line.
                if (article.IsTarget)
                {
                    /* Hier nur Symlink-Ziele aktualisieren.
                     * Die Childs werden beim normalen Flavoring geholt. */
                    coreProcessSymlinkArticle(storeInformation, article);
                }
            }
        }

        /// <summary>
        /// Kept as its own step so that every target update is preceded by a cancellation check.
        /// </summary>
        private void coreProcessSymlinkArticle(
            StoreInformation storeInformation, WebArticle article)
        {
            CancelHelper.CheckThrowCancel(_cancelable);
            ArticleSymlinkUpToDateEnsurer.EnsureSymlinksContentsUpToDateWithSymlinkTarget(
                article, storeInformation);
        }

        #endregion
    }
}
