/*
 * Rebuilds article inheritance for the whole project: it walks every project folder whatever its
 * active or visible state, then each folder's pages depth-first, and on each page inspects the
 * inheritance-related articles. Root articles and unghosted ghosts are pushed down through the
 * page's subtree, and real ghosts whose root article is gone or no longer a root are deleted. The
 * Cancelable is checked before each folder, page, article and recursive step, so a cancel stops
 * the walk part way with earlier pages already processed.
 */
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Inheritance.DataAccess;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Inheritance.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Inheritance
{
    public sealed class RecalculateAllInheritanceArticleController
    {
        #region Fields

        private readonly Cancelable _cancelable;
        private readonly WebProject _webProject;

        #endregion

        #region Constructors

        public RecalculateAllInheritanceArticleController(Cancelable cancelable, WebProject webProject)
        {
            _cancelable = cancelable;
            _webProject = webProject;
        }

        #endregion

        #region Methods

        public void RealculateAll()
        {
            CancelHelper.CheckThrowCancel(_cancelable);

            foreach (var projectFolder in _webProject.PageManager.GetAllProjectFolders(PageActiveMode.All, PageVisibleMode.All))
            {
                processProjectFolder(projectFolder);
            }
        }

        private void processProjectFolder(WebProjectFolder projectFolder)
        {
            CancelHelper.CheckThrowCancel(_cancelable);

            foreach (var page in projectFolder.ChildPages)
            {
                processPage(page);
            }
        }

        private void processPage(WebPage page)
        {
            CancelHelper.CheckThrowCancel(_cancelable);

            // A page is handled before its children, so a parent's articles are settled before the
            // subtree is visited.
            coreProcessPage(page);
            foreach (var childPage in page.ChildPages)
            {
                processPage(childPage);
            }
        }

        private void coreProcessPage(WebPage page)
        {
            var articleDataAccess = new ArticleDataAccessHelper(_webProject);
            // Only articles carrying inheritance markers are returned for this page.
            var pagePages = articleDataAccess.GetInheritanceRelatedArticlesOnPage(page.ID);

            foreach (var pagePage in pagePages)
            {
                CancelHelper.CheckThrowCancel(_cancelable);

                if (pagePage.IsEntailRootArticle || pagePage.IsUnghostedGhostArticle)
                {
                    // root page items --> update the whole tree
                    coreProcessRootPageItem(page, pagePage);
                }
                else if (pagePage.IsRealGhostArticle)
                {
                    // Real ghosts are only checked against their root here; roots and unghosted
                    // ghosts are handled above.
                    coreProcessGhostPageItem(pagePage);
                }
            }
        }

        private void coreProcessRootPageItem(WebPage page, WebArticle pageItem)
        {
            CancelHelper.CheckThrowCancel(_cancelable);

            // A root article is its own root; an unghosted ghost uses the article it came from, so
            // InheritedFromArticleID 40 gives root 40.
            var rootArticleID = (pageItem.IsEntailRootArticle ? pageItem.ID : pageItem.InheritedFromArticleID);

            // there may be another (even non ghosted!) ghost item we should use
            // instead of the root page item. Whatever we will find: copy the data,
            // never the root item itself.
            var articleDataAccess = new ArticleDataAccessHelper(_webProject);
            // Finds an article on this page inherited from the root; when that is pageItem itself,
            // the ID test below ignores it.
            var otherPageItem = articleDataAccess.GetArticleByInheritedFromIDOnPage(rootArticleID, page.ID);

            if (otherPageItem != null && otherPageItem.ID != pageItem.ID)
            {
                if (otherPageItem.IsRealGhostArticle)
                {
                    ArticleInheritanceContentCopier.CopyContent(otherPageItem, pageItem);
                }
                else if (otherPageItem.IsUnghostedGhostArticle)
                {
                    // An unghosted ghost on this page takes over for its subtree, so the children
                    // of this page are not visited for this article.
                    return;
                }
            }

            foreach (var childPage in page.ChildPages)
            {
                // The same article is carried to every child page, so each descendant is matched
                // against the same root ID.
                coreProcessRootPageItem(childPage, pageItem);
            }
        }

        private void coreProcessGhostPageItem(WebArticle pageItem)
        {
            CancelHelper.CheckThrowCancel(_cancelable);

            if (pageItem != null && pageItem.IsRealGhostArticle)
            {
                var rootItem = _webProject.ArticleManager.GetArticleByID(pageItem.InheritedFromArticleID);
                // A ghost whose root cannot be loaded or is no longer a root article is deleted.
                if (rootItem == null || !rootItem.IsEntailRootArticle)
                {
                    pageItem.Delete();
                }
            }
        }

        #endregion
    }
}
