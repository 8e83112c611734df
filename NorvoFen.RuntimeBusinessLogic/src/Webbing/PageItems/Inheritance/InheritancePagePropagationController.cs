using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Inheritance.DataAccess;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBase.ThreadPooling;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Inheritance
{
    /// <summary>
    /// Decides, after a page is stored, which inherited articles and databases must be copied,
    /// refreshed or removed across the page tree, by matching the before and after state against a
    /// fixed list of cases.
    /// </summary>
    internal sealed class InheritancePagePropagationController
    {
        private readonly ThreadPoolManager _threadPoolManager;
        private readonly WebProject _webProject;

        public InheritancePagePropagationController(
            ThreadPoolManager threadPoolManager, WebProject webProject)
        {
            _threadPoolManager = threadPoolManager;
            _webProject = webProject;
        }

        /// <summary>
        /// The first matching case wins and returns, so the order of the checks matters; a later
        /// case may assume the earlier ones did not apply. A stored page that matches no case
        /// raises an InheritanceException.
        /// </summary>
        public void PropagateStore(
            Helper.BeforePageInfo beforePageInfo, WebPage page, bool isNew)
        {
            // Case 1 reflects the scenario where a page gets a new parent
            // page or folder while it passes its own articles on to its
            // children.

            if (beforePageInfo != null && !isNew
                && (beforePageInfo.ParentPageID != page.ParentPageID
                || beforePageInfo.ProjectFolderID != page.ProjectFolderID))
            {
                // Case 1 returns without any work, so a moved, non-cloned page that passes
                // articles to its children never reaches case 2 even if it also inherits from its
                // parents.
                if (beforePageInfo.ClonedFromPageID <= 0
                    && new Inheritance.DataAccess.
                        PageDataAccessHelper(_webProject).
                        HasDirectInheritanceToChildrenArticlesOnPage(page))
                {
                    // Nothing is to be changed seen from the child page's
                    // descendants.
                    return;
                }
            }

            // Case 2 reflects the scenario where a page gets a new parent
            // page or folder while it inherits articles from its parent
            // pages. The ghosts are re-evaluated and the inherited articles
            // are copied anew.

            if (beforePageInfo != null && !isNew
                && (beforePageInfo.ParentPageID != page.ParentPageID
                    || beforePageInfo.ProjectFolderID != page.ProjectFolderID))
            {
                // Reached only when case 1 did not return, so this page has no direct inheritance
                // to its children.
                if (beforePageInfo.ClonedFromPageID <= 0
                    && new Inheritance.DataAccess.
                        PageDataAccessHelper(_webProject).
                        HasInheritanceFromParentArticlesOnPage(page))
                {
                    propagateStoreCase2(page);
                    return;
                }
            }

            // Case 4 reflects the scenario where a cloned page gets a new
            // parent page or folder. The root inheritance of its articles
            // is changed for the page and all its descendants.

            if (beforePageInfo != null && !isNew
                && (beforePageInfo.ParentPageID != page.ParentPageID
                    || beforePageInfo.ProjectFolderID != page.ProjectFolderID))
            {
                // A positive ClonedFromPageID marks the page as a clone; cases 1 and 2 only handle
                // pages where it is zero or below.
                if (beforePageInfo.ClonedFromPageID > 0
                    && new Inheritance.DataAccess.
                        PageDataAccessHelper(_webProject).
                        HasDirectInheritanceToChildrenArticlesOnPage(page))
                {
                    propagateStoreCase4(page);
                    return;
                }
            }

            // Case 5 reflects the scenario where a cloned page gets a new
            // parent page or folder while it inherits articles from its
            // parent pages.

            if (beforePageInfo != null && !isNew
                && (beforePageInfo.ParentPageID != page.ParentPageID
                    || beforePageInfo.ProjectFolderID != page.ProjectFolderID))
            {
                // Reached only when case 4 did not return for this clone.
                if (beforePageInfo.ClonedFromPageID > 0
                    && new Inheritance.DataAccess.
                        PageDataAccessHelper(_webProject).
                        HasInheritanceFromParentArticlesOnPage(page))
                {
                    propagateStoreCase5(page);
                    return;
                }
            }

            // Case 6 reflects the scenario where the state of 'Active'
            // has changed from true to false for a page with active
            // inheritance relationsships.

            if (beforePageInfo != null && !isNew
                && beforePageInfo.ParentPageID == page.ParentPageID
                && beforePageInfo.ProjectFolderID == page.ProjectFolderID
                && beforePageInfo.IsActive && !page.IsActive
                && new Inheritance.DataAccess.PageDataAccessHelper(
                    _webProject).
                    HasDirectInheritanceToChildrenArticlesOnPage(page))
            {
                // Parent and folder are unchanged here, so only the switch from active to inactive
                // is handled.
                propagateStoreCase6(page);
                return;
            }

            // Case 7 reflects the scenario where the state of 'Active'
            // has changed from false to true for a page with active
            // inheritance relationsships to use.

            if (beforePageInfo != null && !isNew
                && beforePageInfo.ParentPageID == page.ParentPageID
                && beforePageInfo.ProjectFolderID == page.ProjectFolderID
                && !beforePageInfo.IsActive && page.IsActive
                && new Inheritance.DataAccess.PageDataAccessHelper(
                    _webProject).
                    HasDirectInheritanceToChildrenArticlesOnPage(page))
            {
                // Same work as case 6; only the direction of the active switch differs.
                propagateStoreCase7(page);
                return;
            }

            // Case 8 reflects the scenario where the state of 'Active'
            // has no effect on the inheritance relationsships to use.

            if (beforePageInfo != null && !isNew
                && beforePageInfo.ParentPageID == page.ParentPageID
                && beforePageInfo.ProjectFolderID == page.ProjectFolderID
                && beforePageInfo.IsActive != page.IsActive
                && new Inheritance.DataAccess.PageDataAccessHelper(
                    _webProject).
                    HasInheritanceFromParentArticlesOnPage(page))
            {
                // An active switch on a page that only inherits needs no propagation, since its
                // own children receive nothing new from it.
                return;
            }

            // Case 9 reflects the scenario where a new page receives the
            // articles passed on by its parent pages, and passes them on
            // to its child pages.

            if ((beforePageInfo == null || isNew)
                && new Inheritance.DataAccess.PageDataAccessHelper(
                    _webProject).
                    HasParentPagesWithInheritanceToChildrenArticles(page))
            {
                // A page with beforePageInfo null counts as new, whatever isNew says.
                propagateStoreCase9(page);
                return;
            }

            // A new page with no inheriting parents has nothing to receive, so it ends here
            // instead of falling through to the exception.
            if (beforePageInfo == null || isNew)
            {
                return;
            }

            // Case 10 reflects the scenario where no change occurs that has
            // an effect on contextual display of articles.

            if (beforePageInfo != null && !isNew
                && beforePageInfo.ParentPageID == page.ParentPageID
                && beforePageInfo.ProjectFolderID == page.ProjectFolderID
                && beforePageInfo.ClonedFromPageID <= 0)
            {
                // Unchanged position on a non-cloned page needs no work, whatever the active state
                // or inheritance flags.
                return;
            }

            // This does not gurantee that the given scenario is fatal, in the
            // sense that out-of-sync or database corruption has taken place.
            // The exception is thrown in such doubt for debugging and
            // development purposes.

            var newInheritanceException = new InheritanceException(
                InheritanceException.InheritanceExceptionType.UnexpectedOperation
                );

            // The values are stored for diagnosis only; isNew is always false at this point
            // because new pages returned above.
            newInheritanceException.Data["beforePageInfo"] = beforePageInfo;
            newInheritanceException.Data["isNew"] = false;
            newInheritanceException.Data["page.ID"] = page.ID;
            newInheritanceException.Data["page.NameOrTitle"] = page.NameOrTitle;
            newInheritanceException.Data["page.ProjectFolderID"] = page.ProjectFolderID;
            newInheritanceException.Data["page.ParentPageID"] = page.ParentPageID;
            newInheritanceException.Data["page.IsActive"] = page.IsActive;
            newInheritanceException.Data["page.HasDirectInheritanceToChildrenArticlesOnPage"] = new Inheritance.DataAccess.PageDataAccessHelper(_webProject).HasDirectInheritanceToChildrenArticlesOnPage(page);
            newInheritanceException.Data["page.HasInheritanceFromParentArticlesOnPage"] = new Inheritance.DataAccess.PageDataAccessHelper(_webProject).HasInheritanceFromParentArticlesOnPage(page);
            newInheritanceException.Data["page.HasParentPagesWithInheritanceToChildrenArticles"] = new Inheritance.DataAccess.PageDataAccessHelper(_webProject).HasParentPagesWithInheritanceToChildrenArticles(page);
            throw newInheritanceException;
        }

        /// <summary>
        /// Ghosts are re-evaluated first so that stale copies are removed or materialized before
        /// the articles of the new parents are copied in.
        /// </summary>
        private void propagateStoreCase2(WebPage page)
        {
            propagateStoreCase5(page);
            propagateStoreCase9(page);
        }

        /// <summary>
        /// Root IDs are rewritten across the subtree before the articles of the new parents are
        /// copied in.
        /// </summary>
        private void propagateStoreCase4(WebPage page)
        {
            propagateStoreCase4DoRecurse(page);
            propagateStoreCase9(page);
        }

        /// <summary>
        /// Visits every descendant, active or not, visible or not, so that no page keeps an
        /// outdated root ID.
        /// </summary>
        private void propagateStoreCase4DoRecurse(IWebPage page)
        {
            var rootInheritedPageItems =
                new Inheritance.DataAccess.PageItemDataAccessHelper(_webProject).
                GetAllRootInheritanceArticlesOnPage(page.ID);

            foreach (WebPageItem pageItem in rootInheritedPageItems)
            {
                int currentPageItemID = pageItem.ID;
                int previousPageItemID = pageItem.WasCopiedFromPageItemID;

                // Only items that came from a different item are remapped; for example an item 40
                // copied from 17 rewrites root 17 to 40 in this page and below.
                if ((previousPageItemID > 0) && (currentPageItemID != previousPageItemID))
                {
                    propagateStoreCase4DoRecurse2(page, previousPageItemID, currentPageItemID);
                }
            }

            var pageChildPages = _webProject.PageManager.GetPageChildPages(page,
                PageActiveMode.All,
                PageVisibleMode.All);

            foreach (WebPage childPage in pageChildPages)
            {
                propagateStoreCase4DoRecurse(childPage);
            }
        }

        /// <summary>
        /// Rewrites the root ID on this page and then on every descendant, regardless of whether
        /// the descendant holds such an item.
        /// </summary>
        private void propagateStoreCase4DoRecurse2(IWebPage page, int previousPageItemID, int currentPageItemID)
        {
            new Inheritance.DataAccess.PageItemDataAccessHelper(_webProject).
                ChangeRootInheritanceID(page.ID, previousPageItemID, currentPageItemID);

            var pageChildPages = _webProject.PageManager.GetPageChildPages(page,
                PageActiveMode.All,
                PageVisibleMode.All);

            foreach (WebPage childPage in pageChildPages)
            {
                propagateStoreCase4DoRecurse2(childPage, previousPageItemID, currentPageItemID);
            }
        }

        private void propagateStoreCase5(WebPage page)
        {
            propagateStoreCase5DoRecurse(page);
            propagateStoreCase9(page);
        }

        private void propagateStoreCase5DoRecurse(IWebPage page)
        {
            WebPageItemCollection ghostsOnPage = new Inheritance.DataAccess.PageItemDataAccessHelper(_webProject).GetGhostPageItemsOnPage(page.ID);

            foreach (WebPageItem ghostPageItem in ghostsOnPage)
            {
                // A ghost whose root article is still within the hierarchy stays and is refreshed;
                // otherwise it no longer has a source above the page.
                bool isAssociatedRootArticleOnContextTop = new Inheritance.DataAccess.PageItemDataAccessHelper(_webProject).IsAssociatedRootArticleWithinHierarchy(ghostPageItem);

                if (isAssociatedRootArticleOnContextTop)
                {
                    // Unghosted ghosts keep their own content, so only plain ghosts are
                    // overwritten from the root.
                    if (!ghostPageItem.IsUnghostedGhostArticle)
                    {
                        var associatedRootArticleOnContextTop = ghostPageItem.InheritedFromPageItem;

                        PageItemInheritanceContentCopier.CopyContent(ghostPageItem, associatedRootArticleOnContextTop);
                    }
                }
                else
                {
                    // A ghost that lost its root is turned into a normal article if it was
                    // unghosted, and deleted with its subtree if not.
                    if (ghostPageItem.IsUnghostedGhostArticle)
                    {
                        PageItemInheritanceDeleter.MaterializeGhostArticleAndAdjustChildren(ghostPageItem, true);
                    }
                    else
                    {
                        PageItemInheritanceDeleter.DeleteSubtreeGhostPageItemsIntelligent(ghostPageItem);
                    }
                }
            }

            var pageChildPages = _webProject.PageManager.GetPageChildPages(page,
                PageActiveMode.All,
                PageVisibleMode.All);

            foreach (WebPage childPage in pageChildPages)
            {
                propagateStoreCase5DoRecurse(childPage);
            }
        }

        /// <summary>
        /// Deactivation runs the same refresh as activation.
        /// </summary>
        private void propagateStoreCase6(IWebPage page)
        {
            propagateStoreCase7(page);
        }

        private void propagateStoreCase7(IWebPage page)
        {
            var inheritanceRelatedArticles =
                new Inheritance.DataAccess.PageItemDataAccessHelper(_webProject).
                GetInheritanceRelatedArticlesOnPage(page.ID);

            // Child pages are fetched anew for each article, and each article is pushed down the
            // full subtree of the page.
            foreach (WebPageItem inheritanceRelatedArticle in inheritanceRelatedArticles)
            {
                var pageChildPages = _webProject.PageManager.GetPageChildPages(page,
                    PageActiveMode.All,
                    PageVisibleMode.All);

                foreach (WebPage childPage in pageChildPages)
                {
                    propagateStoreCase7DoRecurse(childPage, inheritanceRelatedArticle);
                }
            }
        }

        private void propagateStoreCase7DoRecurse(
            WebPage page, WebPageItem pageItem)
        {
            // Creates a ghost copy on the page only if it has no ghost for the effective source
            // yet, so repeated runs add no duplicates.
            PageItemInheritanceContentCopier.CopyContent(page, pageItem);

            WebPageCollection pageChildPages = _webProject.PageManager.GetPageChildPages(page,
                PageActiveMode.All,
                PageVisibleMode.All);

            foreach (WebPage childPage in pageChildPages)
            {
                propagateStoreCase7DoRecurse(childPage, pageItem);
            }
        }

        /// <summary>
        /// First collects articles from every ancestor into the page, then lets each descendant
        /// collect from its parent, one level at a time, top-down.
        /// </summary>
        private void propagateStoreCase9(WebPage page)
        {
            propagateStoreCase9DoRecurseUp(
                InheritanceParentChildPageHelper.GetParentPage(page), page);

            WebPageCollection childPages =
                InheritanceParentChildPageHelper.GetChildPages(page);

            foreach (WebPage childPage in childPages)
            {
                propagateStoreCase9DoRecurseDown(childPage);
            }
        }

        /// <summary>
        /// Walks up to the root, copying each ancestor's inheritance-related articles onto
        /// insertOnPage; stops when GetParentPage returns null.
        /// </summary>
        private void propagateStoreCase9DoRecurseUp(WebPage page, WebPage insertOnPage)
        {
            if (page != null)
            {
                propagateStoreCase9DoCore(page, insertOnPage);
                propagateStoreCase9DoRecurseUp(
                    InheritanceParentChildPageHelper.GetParentPage(page), insertOnPage);
            }
        }

        /// <summary>
        /// Copies the parent page's inheritance-related articles onto the page; the copier skips
        /// items that already have a ghost there.
        /// </summary>
        private void propagateStoreCase9DoRecurseDown(WebPage page)
        {
            propagateStoreCase9DoCore(
                InheritanceParentChildPageHelper.GetParentPage(page), page);
            WebPageCollection childPages =
                InheritanceParentChildPageHelper.GetChildPages(page);

            foreach (WebPage childPage in childPages)
            {
                propagateStoreCase9DoRecurseDown(childPage);
            }
        }

        private void propagateStoreCase9DoCore(IWebPage page, WebPage insertOnPage)
        {
            if (page != null)
            {
                WebPageItemCollection result =
                    new Inheritance.DataAccess.PageItemDataAccessHelper(_webProject).
                        GetInheritanceRelatedArticlesOnPage(page.ID);

                foreach (WebPageItem pageItem in result)
                {
                    PageItemInheritanceContentCopier.CopyContent(insertOnPage, pageItem);
                }
            }
        }
    }
}
