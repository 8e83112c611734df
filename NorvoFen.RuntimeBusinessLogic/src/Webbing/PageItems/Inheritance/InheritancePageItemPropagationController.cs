/*
 * Keeps inherited copies of a page item in line across the descendants of its page when the item
 * is stored or deleted. PropagateStore compares a snapshot taken before the change with the stored
 * item, runs the first case that matches and otherwise throws InheritanceException. Each case
 * walks child pages recursively through InheritanceParentChildPageHelper and finds the copy on
 * each page by its inherited-from ID. It then copies content into that copy, deletes it or sets
 * its active state. Real ghost copies are updated, while in most cases an unghosted copy ends the
 * walk on its branch.
 */
using System.Linq;

using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Inheritance.DataAccess;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Inheritance {
    internal sealed class InheritancePageItemPropagationController {
        private readonly ThreadPoolManager _threadPoolManager = null;
        private readonly WebProject _webProject = null;

        public InheritancePageItemPropagationController(ThreadPoolManager threadPoolManager, WebProject webProject) {
            _threadPoolManager = threadPoolManager;
            _webProject = webProject;
        }


        /// <summary>
        /// Deletion propagates only when the removed item heads an inheritance chain or is an
        /// unghosted ghost copy; its copies below its page are deleted or materialized, with root
        /// IDs adjusted.
        /// </summary>
        public void PropagateDeletion(BeforePageItemInfo beforePageItemInfo) {
            if (beforePageItemInfo.IsEntailRootArticle || beforePageItemInfo.IsUnghostedGhostArticle) {
                propagateStoreCase02(beforePageItemInfo, true);
            }
        }

        /// <summary>
        /// Cases are tested in order, and the first match runs and returns; beforePageItemInfo must
        /// describe the item as it was before this store, and a null snapshot or isNew both mean
        /// there is no earlier state.
        /// </summary>
        public void PropagateStore(BeforePageItemInfo beforePageItemInfo, WebPageItem pageItem, bool isNew) {
            // A new item that pushes to children just gets copied onto every descendant page; a
            // new item with neither flag falls through to the final throw, because every later
            // branch needs an earlier state.
            if (beforePageItemInfo == null || isNew) {
                if (pageItem.UseInheritanceToChildren) {
                    propagateStoreCase01(pageItem);
                    return;
                }
            }

            if (beforePageItemInfo != null && !isNew && beforePageItemInfo.UseInheritanceToChildren && !pageItem.UseInheritanceToChildren) {
                propagateStoreCase02(beforePageItemInfo, false);
                return;
            }

            if (beforePageItemInfo != null && !isNew && !beforePageItemInfo.UseInheritanceToChildren && pageItem.UseInheritanceToChildren) {
                propagateStoreCase03(pageItem);
                return;
            }

            // Example: an item pushing to children moves from page 5 to page 8 with both flags
            // true; the earlier branches need a flag change, so this one removes the copies under
            // page 5 and then seeds those under page 8.
            if (beforePageItemInfo != null && !isNew && beforePageItemInfo.UseInheritanceToChildren && pageItem.UseInheritanceToChildren && beforePageItemInfo.PageID != pageItem.PageID) {
                propagateStoreCase02(beforePageItemInfo, true);
                propagateStoreCase01(pageItem);
                return;
            }

            // Active-state toggles must be tested before the broader update branch below, which
            // would otherwise take them.
            if (beforePageItemInfo != null && !isNew && beforePageItemInfo.UseInheritanceToChildren && pageItem.UseInheritanceToChildren && beforePageItemInfo.IsActive && !pageItem.IsActive) {
                propagateStoreCase09And10(beforePageItemInfo, false);
                return;
            }

            if (beforePageItemInfo != null && !isNew && beforePageItemInfo.UseInheritanceToChildren && pageItem.UseInheritanceToChildren && !beforePageItemInfo.IsActive && pageItem.IsActive) {
                propagateStoreCase09And10(beforePageItemInfo, true);
                return;
            }

            // Equal InheritedFromPageItemID before and after means the item stopped inheriting
            // from the same source rather than being relinked.
            if (beforePageItemInfo != null && !isNew && beforePageItemInfo.UseInheritanceFromParent && !pageItem.UseInheritanceFromParent && beforePageItemInfo.InheritedFromPageItemID == pageItem.InheritedFromPageItemID) {
                propagateStoreCase13(pageItem);
                return;
            }

            if (beforePageItemInfo != null && !isNew && !beforePageItemInfo.UseInheritanceFromParent && pageItem.UseInheritanceFromParent && beforePageItemInfo.InheritedFromPageItemID == pageItem.InheritedFromPageItemID) {
                propagateStoreCase15(pageItem);
                return;
            }

            // Any other change to an existing item that pushes to children is copied into its real
            // ghost copies.
            if (beforePageItemInfo != null && !isNew && pageItem.UseInheritanceToChildren) {
                propagateStoreCase14(pageItem);
                return;
            }


            // The remaining combinations involve an item inheriting from a parent, which may not
            // move pages, be created, or change its active state on its own.
            if (beforePageItemInfo != null && !isNew && beforePageItemInfo.UseInheritanceFromParent && pageItem.UseInheritanceFromParent && beforePageItemInfo.PageID != pageItem.PageID) {
                throw new InheritanceException(InheritanceException.InheritanceExceptionType.OperationNotAllowed);
            }

            if ((beforePageItemInfo == null || isNew) && pageItem.UseInheritanceFromParent) {
                throw new InheritanceException(InheritanceException.InheritanceExceptionType.OperationNotAllowed);
            }

            if (beforePageItemInfo != null && !isNew && pageItem.UseInheritanceFromParent && beforePageItemInfo.IsActive != pageItem.IsActive) {
                throw new InheritanceException(InheritanceException.InheritanceExceptionType.OperationNotAllowed);
            }

            // Combinations matched by none of the tests above, such as an existing item that
            // neither inherits nor pushes before and after, end here.
            throw new InheritanceException(InheritanceException.InheritanceExceptionType.UnexpectedOperation);
        }


        private void propagateStoreCase01(WebPageItem pageItem) {
            WebPage parentPage = pageItem.Page;

            // Starts from the item's current page; the item's own page receives nothing, only its
            // descendants do.
            WebPageCollection childPages = InheritanceParentChildPageHelper.GetChildPages(parentPage);
            foreach (WebPage childPage in childPages) {
                propagateStoreCase01DoRecurse(childPage, pageItem);
            }
        }
        private static void propagateStoreCase01DoRecurse(WebPage page, WebPageItem pageItem) {
            // Copies the item onto every descendant without checking for copies already there or
            // stopping at any branch.
            PageItemInheritanceContentCopier.CopyContent(page, pageItem);

            WebPageCollection childPages = InheritanceParentChildPageHelper.GetChildPages(page);
            foreach (WebPage childPage in childPages) {
                propagateStoreCase01DoRecurse(childPage, pageItem);
            }
        }


        private void propagateStoreCase02(BeforePageItemInfo beforePageItemInfo, bool adjustRootInheritancePageItemID) {
            // The old page is loaded by the snapshot's PageID, bypassing the cache, because after
            // a move the item's current page is not where its copies live.
            WebPage parentPage = _webProject.PageManager.GetPageByID(beforePageItemInfo.PageID, DataCacheUsage.None);

            WebPageCollection childPages = InheritanceParentChildPageHelper.GetChildPages(parentPage);
            foreach (WebPage childPage in childPages) {
                propagateStoreCase02DoRecurse(childPage, beforePageItemInfo, adjustRootInheritancePageItemID);
            }
        }
        private void propagateStoreCase02DoRecurse(WebPage page, BeforePageItemInfo beforePageItemInfo, bool adjustRootInheritancePageItemID) {
            // The source ID comes from the snapshot and is the same on every level; each page is
            // searched for the copy made from it.
            int effectiveInheritedFromPageItemID = PageItemInheritanceHelper.GetEffectiveInheritedFromPageItemID(beforePageItemInfo);

            WebPageItem pageItem = new PageItemDataAccessHelper(_webProject).GetPageItemByInheritedFromIDOnPage(effectiveInheritedFromPageItemID, page.ID);
            if (pageItem != null) {
                // Real ghost copies are deleted and the walk continues below them; an unghosted
                // copy is materialized and its descendants are left to the deleter, so the walk
                // ends on that branch.
                if (pageItem.IsRealGhostArticle) {
                    pageItem.Delete();
                } else if (pageItem.IsUnghostedGhostArticle) {
                    PageItemInheritanceDeleter.MaterializeGhostArticleAndAdjustChildren(pageItem, adjustRootInheritancePageItemID);
                    return;   // stop recurse in children
                }
            }

            WebPageCollection childPages = InheritanceParentChildPageHelper.GetChildPages(page);
            foreach (WebPage childPage in childPages) {
                propagateStoreCase02DoRecurse(childPage, beforePageItemInfo, adjustRootInheritancePageItemID);
            }
        }


        private void propagateStoreCase03(WebPageItem pageItem) {
            // Switching an existing item to push to children seeds copies exactly as for a new
            // item.
            propagateStoreCase01(pageItem);
        }


        private void propagateStoreCase09And10(BeforePageItemInfo beforePageItemInfo, bool setIsActive) {
            // Uses the snapshot's page so that copies are found under the page the item was on
            // before this store.
            WebPage parentPage = _webProject.PageManager.GetPageByID(beforePageItemInfo.PageID, DataCacheUsage.None);

            WebPageCollection childPages = InheritanceParentChildPageHelper.GetChildPages(parentPage);
            foreach (WebPage childPage in childPages) {
                propagateStoreCase09And10DoRecurse(childPage, beforePageItemInfo, setIsActive);
            }
        }
        private void propagateStoreCase09And10DoRecurse(WebPage page, BeforePageItemInfo beforePageItemInfo, bool setIsActive) {
            int effectiveInheritedFromPageItemID = PageItemInheritanceHelper.GetEffectiveInheritedFromPageItemID(beforePageItemInfo);

            WebPageItem pageItem = new PageItemDataAccessHelper(_webProject).GetPageItemByInheritedFromIDOnPage(effectiveInheritedFromPageItemID, page.ID);
            if (pageItem != null) {
                // Only real ghost copies follow the new active state; pages without a copy are
                // passed through, and an unghosted copy keeps its own state and shields its
                // subtree.
                if (pageItem.IsRealGhostArticle){
                    pageItem.IsActive = setIsActive;
                    pageItem.Store();
                }
                else if (pageItem.IsUnghostedGhostArticle) {
                    return;   // stop recurse in children
                }
            }

            WebPageCollection childPages = InheritanceParentChildPageHelper.GetChildPages(page);
            foreach (WebPage childPage in childPages) {
                propagateStoreCase09And10DoRecurse(childPage, beforePageItemInfo, setIsActive);
            }
        }


        private void propagateStoreCase13(WebPageItem pageItem) {
            WebPage parentPage = pageItem.Page;

            WebPageCollection childPages = InheritanceParentChildPageHelper.GetChildPages(parentPage);
            foreach (WebPage childPage in childPages) {
                propagateStoreCase13DoRecurse(childPage, pageItem);
            }
        }
        private void propagateStoreCase13DoRecurse(WebPage page, WebPageItem pageItem) {
            // Before and after InheritedFromPageItemID are equal here, so the item's current value
            // still names the source its copies were made from.
            WebPageItem ghostPageItem = new PageItemDataAccessHelper(_webProject).GetPageItemByInheritedFromIDOnPage(pageItem.InheritedFromPageItemID, page.ID);

            // Unlike the other walks, a page with no copy, or with a copy that is not a real
            // ghost, ends the descent on that branch, so only an unbroken chain of real ghosts is
            // refreshed.
            if (ghostPageItem != null) {
                if (ghostPageItem.IsRealGhostArticle) {
                    PageItemInheritanceContentCopier.CopyContent(ghostPageItem, pageItem);

                    WebPageCollection childPages = InheritanceParentChildPageHelper.GetChildPages(page);
                    foreach (WebPage childPage in childPages) {
                        propagateStoreCase13DoRecurse(childPage, pageItem);
                    }
                }
            }
        }


        private void propagateStoreCase14(WebPageItem pageItem) {
            WebPage parentPage = pageItem.Page;

            WebPageCollection childPages = InheritanceParentChildPageHelper.GetChildPages(parentPage);
            foreach (WebPage childPage in childPages) {
                propagateStoreCase14DoRecurse(childPage, pageItem);
            }
        }
        private void propagateStoreCase14DoRecurse(WebPage page, WebPageItem pageItem) {
            // The effective source ID is derived from the stored item itself and looked up on each
            // descendant page.
            int effectiveInheritedFromPageItemID = PageItemInheritanceHelper.GetEffectiveInheritedFromPageItemID(pageItem);

            WebPageItem ghostPageItem = new PageItemDataAccessHelper(_webProject).GetPageItemByInheritedFromIDOnPage(effectiveInheritedFromPageItemID, page.ID);
            if (ghostPageItem != null) {
                if (ghostPageItem.IsRealGhostArticle) {
                    PageItemInheritanceContentCopier.CopyContent(ghostPageItem, pageItem);
                } else if (ghostPageItem.IsUnghostedGhostArticle) {
                    return;   // do not update materialized ghost Article and do not recurse in childs
                }
            }

            WebPageCollection childPages = InheritanceParentChildPageHelper.GetChildPages(page);
            foreach (WebPage childPage in childPages) {
                propagateStoreCase14DoRecurse(childPage, pageItem);
            }
        }


        private void propagateStoreCase15(WebPageItem pageItem) {
            // Restores the item's content from the nearest ancestor page holding a copy of the
            // same source, then refreshes that ancestor's other descendants.
            int effectiveInheritedFromPageItemID = PageItemInheritanceHelper.GetEffectiveInheritedFromPageItemID(pageItem);

            WebPageItem parentPageItem = null;
            WebPage parentPage = InheritanceParentChildPageHelper.GetParentPage(pageItem.Page);
            // Climbs page by page until a copy is found; if no ancestor has one, nothing is copied
            // and no descendant changes.
            while (parentPage != null) {
                WebPageItem ghostPageItem = new PageItemDataAccessHelper(_webProject).GetPageItemByInheritedFromIDOnPage(effectiveInheritedFromPageItemID, parentPage.ID);
                if (ghostPageItem != null) {
                    parentPageItem = ghostPageItem;
                    break;  // we found a valid Article for copy from
                }
                parentPage = InheritanceParentChildPageHelper.GetParentPage(parentPage);
            }

            if (parentPageItem != null) {
                PageItemInheritanceContentCopier.CopyContent(pageItem, parentPageItem);

                // parentPage still points at the page where the copy was found, so the walk covers
                // that page's whole subtree, which includes the item's own page.
                WebPageCollection childPages = InheritanceParentChildPageHelper.GetChildPages(parentPage);
                foreach (WebPage childPage in childPages) {
                    propagateStoreCase15DoRecurse(childPage, pageItem, effectiveInheritedFromPageItemID);
                }
            }
        }
        private void propagateStoreCase15DoRecurse(WebPage page, WebPageItem pageItem, int inheritedFromPageItemID) {
            WebPageItem ghostPageItem = new PageItemDataAccessHelper(_webProject).GetPageItemByInheritedFromIDOnPage(inheritedFromPageItemID, page.ID);
            if (ghostPageItem != null) {
                if (ghostPageItem.IsRealGhostArticle) {
                    // The item now holds the ancestor's content, so real ghost copies receive that
                    // content; a page with no copy is passed through.
                    PageItemInheritanceContentCopier.CopyContent(ghostPageItem, pageItem);
                } else {
                    return;   // do not overwrite any real existing Articles and do not recurse in childs
                }
            }

            WebPageCollection childPages = InheritanceParentChildPageHelper.GetChildPages(page);
            foreach (WebPage childPage in childPages) {
                propagateStoreCase15DoRecurse(childPage, pageItem, inheritedFromPageItemID);
            }
        }
    }
}
