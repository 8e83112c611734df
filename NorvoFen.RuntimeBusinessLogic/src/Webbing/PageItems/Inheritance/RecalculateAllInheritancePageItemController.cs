/*
 * Rebuilds page item inheritance across the whole project by walking every project folder and,
 * depth first, every page below it. On each page it takes the inheritance-related items. For an
 * entail root or an unghosted ghost, it walks that page's subtree and updates the real ghosts it
 * finds. It deletes real ghosts whose source is missing or is not an entail root. Each step checks
 * the Cancelable first, so a cancel request aborts the walk by throwing.
 */
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Inheritance.DataAccess;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Inheritance {

    public sealed class RecalculateAllInheritancePageItemController {
        private readonly Cancelable _cancelable;
        private readonly WebProject _webProject;

        public RecalculateAllInheritancePageItemController(Cancelable cancelable, WebProject webProject) {
            _cancelable = cancelable;
            _webProject = webProject;
        }

        /// <summary>
        /// Folders are fetched with all active and visible modes, so inactive and hidden folders
        /// are processed too.
        /// </summary>
        public void RealculateAll() {
            CancelHelper.CheckThrowCancel(_cancelable);
            var allProjectFolders = _webProject.PageManager.GetAllProjectFolders(
                PageActiveMode.All, PageVisibleMode.All);
            foreach (WebProjectFolder wpf in allProjectFolders) {
                processProjectFolder(wpf);
            }
        }

        private void processProjectFolder(WebProjectFolder projectFolder) {
            CancelHelper.CheckThrowCancel(_cancelable);
            WebPageCollection childPages = projectFolder.ChildPages;
            foreach (WebPage page in childPages) {
                processPage(page);
            }
        }

        /// <summary>
        /// The page itself is handled before its children, recursing through the whole subtree.
        /// </summary>
        private void processPage(WebPage page) {
            CancelHelper.CheckThrowCancel(_cancelable);
            coreProcessPage(page);
            WebPageCollection childPages = page.ChildPages;
            foreach (WebPage childPage in childPages) {
                processPage(childPage);
            }
        }

        private void coreProcessPage(WebPage page) {
            WebPageItemCollection inheritanceRelatedArticles = new PageItemDataAccessHelper(_webProject).GetInheritanceRelatedArticlesOnPage(page.ID);
            foreach (WebPageItem pageItem in inheritanceRelatedArticles) {
                CancelHelper.CheckThrowCancel(_cancelable);
                // Roots and unghosted ghosts drive updates downward; real ghosts are only checked
                // for a valid source; other items are ignored.
                if (pageItem.IsEntailRootArticle || pageItem.IsUnghostedGhostArticle) {
                    coreProcessRootPageItem(page, pageItem);
                } else if (pageItem.IsRealGhostArticle) {
                    coreProcessGhostPageItem(pageItem);
                }
            }
        }

        private void coreProcessRootPageItem(WebPage page, WebPageItem pageItem) {
            CancelHelper.CheckThrowCancel(_cancelable);
            // An entail root is its own inheritance source, while an unghosted ghost looks up
            // ghosts of the item it inherited from.
            int requestInheritedFromPageItemID = pageItem.IsEntailRootArticle ? pageItem.ID : pageItem.InheritedFromPageItemID;
            WebPageItem ghostPageItem =
                new PageItemDataAccessHelper(_webProject).GetPageItemByInheritedFromIDOnPage(requestInheritedFromPageItemID, page.ID);
            if (ghostPageItem != null) {
                // When the lookup returns the item itself, as on the item's own page, nothing is
                // copied and the walk continues to the children.
                if (ghostPageItem.ID != pageItem.ID) {
                    if (ghostPageItem.IsRealGhostArticle) {
                        PageItemInheritanceContentCopier.CopyContent(ghostPageItem, pageItem); // update inheritance for real ghost
                    } else if (ghostPageItem.IsUnghostedGhostArticle) {
                        // Returning here also skips that page's children, so the subtree under an
                        // unghosted ghost is not updated from this item.
                        return; // nothing to do for unghosted ghosts
                    }
                }
            }
            { // iterate through children
                // The same source item is carried into each child page, so every descendant is
                // searched for its ghost.
                WebPageCollection childPages = page.ChildPages;
                foreach (WebPage childPage in childPages) {
                    coreProcessRootPageItem(childPage, pageItem);
                }
            }
        }

        private void coreProcessGhostPageItem(WebPageItem pageItem) {
            CancelHelper.CheckThrowCancel(_cancelable);
            if ((pageItem != null) && pageItem.IsRealGhostArticle) {
                WebPageItem referencedByPageItem = _webProject.PageItemManager.GetPageItemByID(pageItem.InheritedFromPageItemID);
                // The ghost is deleted when its source item cannot be found or is no longer an
                // entail root.
                if ((referencedByPageItem == null) || !referencedByPageItem.IsEntailRootArticle) {
                    pageItem.Delete();
                }
            }
        }
    }

}
