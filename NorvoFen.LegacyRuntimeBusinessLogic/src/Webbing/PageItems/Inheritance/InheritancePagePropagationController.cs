/*
 * Decides how inherited page items must follow a page after that page is stored, and then carries
 * out the work. PropagateStore compares the before-store state in BeforePageInfo with the page's
 * current parent, folder and active flag, and whether it is new. It queries the page's inheritance
 * situation and runs the first case that matches. Each case walks the page tree recursively: it
 * creates ghost copies through the content copier, resyncs or deletes existing ghosts, or rewrites
 * root IDs. A combination that matches no case raises an InheritanceException carrying a snapshot
 * of the inputs.
 */
using NorvoFen.LegacyRuntimeBase.ThreadPooling;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Inheritance.DataAccess;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Inheritance
{
    internal sealed class InheritancePagePropagationController
    {
        private readonly ThreadPoolManager _threadPoolManager;
        private readonly WebProject _webProject;

        public InheritancePagePropagationController(ThreadPoolManager threadPoolManager, WebProject webProject)
        {
            _threadPoolManager = threadPoolManager;
            _webProject = webProject;
        }

        public void PropagateStore(BeforePageInfo beforePageInfo, WebPage page, bool isNew)
        {
            // The case checks run in this order, and the first match returns. This one covers a
            // moved page (new parent or folder) that was not cloned and still passes items
            // directly to children: nothing is propagated. So a moved page that also inherits from
            // its parent stops here and never reaches case 2.
            if (beforePageInfo != null && isNew == false)
            {
                if (beforePageInfo.ParentPageID != page.ParentPageID || beforePageInfo.ProjectFolderID != page.ProjectFolderID)
                {
                    bool wasClonedFromPage = beforePageInfo.ClonedFromPageID > 0;
                    if (wasClonedFromPage == false)
                    {
                        PageDataAccessHelper pageDataAccessHelper = new PageDataAccessHelper(_webProject);
                        bool hasDirectInheritanceToChildren = pageDataAccessHelper.HasDirectInheritanceToChildrenArticlesOnPage(page);

                        if (hasDirectInheritanceToChildren == true)
                        {
                            return;
                        }
                    }
                }
            }

            // Moved, not cloned, and holding items inherited from a parent. Case 2 resyncs or
            // removes the existing ghosts down the subtree, then pulls in items from the new
            // ancestors.
            if (beforePageInfo != null && isNew == false)
            {
                if (beforePageInfo.ParentPageID != page.ParentPageID || beforePageInfo.ProjectFolderID != page.ProjectFolderID)
                {
                    bool wasClonedFromPage = beforePageInfo.ClonedFromPageID > 0;
                    if (wasClonedFromPage == false)
                    {
                        PageDataAccessHelper pageDataAccessHelper = new PageDataAccessHelper(_webProject);
                        bool hasInheritanceFromParent = pageDataAccessHelper.HasInheritanceFromParentArticlesOnPage(page);

                        if (hasInheritanceFromParent == true)
                        {
                            this.propagateStoreCase2(page);
                            return;
                        }
                    }
                }
            }

            // Moved and cloned from another page (ClonedFromPageID above 0), with direct
            // inheritance to children. Case 4 redirects root IDs throughout the subtree and then
            // runs case 9.
            if (beforePageInfo != null && isNew == false)
            {
                if (beforePageInfo.ParentPageID != page.ParentPageID || beforePageInfo.ProjectFolderID != page.ProjectFolderID)
                {
                    bool wasClonedFromPage = beforePageInfo.ClonedFromPageID > 0;
                    if (wasClonedFromPage == true)
                    {
                        PageDataAccessHelper pageDataAccessHelper = new PageDataAccessHelper(_webProject);
                        bool hasDirectInheritanceToChildren = pageDataAccessHelper.HasDirectInheritanceToChildrenArticlesOnPage(page);

                        if (hasDirectInheritanceToChildren == true)
                        {
                            this.propagateStoreCase4(page);
                            return;
                        }
                    }
                }
            }

            // Moved and cloned, with inherited items. Case 5 resyncs the ghosts down the subtree
            // and then runs case 9.
            if (beforePageInfo != null && isNew == false)
            {
                if (beforePageInfo.ParentPageID != page.ParentPageID || beforePageInfo.ProjectFolderID != page.ProjectFolderID)
                {
                    bool wasClonedFromPage = beforePageInfo.ClonedFromPageID > 0;
                    if (wasClonedFromPage == true)
                    {
                        PageDataAccessHelper pageDataAccessHelper = new PageDataAccessHelper(_webProject);
                        bool hasInheritanceFromParent = pageDataAccessHelper.HasInheritanceFromParentArticlesOnPage(page);

                        if (hasInheritanceFromParent == true)
                        {
                            this.propagateStoreCase5(page);
                            return;
                        }
                    }
                }
            }

            // Same parent and folder, switched from active to inactive, while the page passes
            // items directly to children.
            if (beforePageInfo != null && isNew == false)
            {
                if (beforePageInfo.ParentPageID == page.ParentPageID && beforePageInfo.ProjectFolderID == page.ProjectFolderID)
                {
                    if (beforePageInfo.IsActive == true && page.IsActive == false)
                    {
                        PageDataAccessHelper pageDataAccessHelper = new PageDataAccessHelper(_webProject);
                        bool hasDirectInheritanceToChildren = pageDataAccessHelper.HasDirectInheritanceToChildrenArticlesOnPage(page);

                        if (hasDirectInheritanceToChildren == true)
                        {
                            this.propagateStoreCase6(page);
                            return;
                        }
                    }
                }
            }

            // Inactive to active. Case 7 does the same work as the deactivation case above, so any
            // active-flag change on such a page re-copies its inheritance-related items down the
            // tree.
            if (beforePageInfo != null && isNew == false)
            {
                if (beforePageInfo.ParentPageID == page.ParentPageID && beforePageInfo.ProjectFolderID == page.ProjectFolderID)
                {
                    if (beforePageInfo.IsActive == false && page.IsActive == true)
                    {
                        PageDataAccessHelper pageDataAccessHelper = new PageDataAccessHelper(_webProject);
                        bool hasDirectInheritanceToChildren = pageDataAccessHelper.HasDirectInheritanceToChildrenArticlesOnPage(page);

                        if (hasDirectInheritanceToChildren == true)
                        {
                            this.propagateStoreCase7(page);
                            return;
                        }
                    }
                }
            }

            // An active-flag change on a page that only receives inherited items needs no work.
            // This is reached only when the page has no direct inheritance to children, because
            // those pages returned above.
            if (beforePageInfo != null && isNew == false)
            {
                if (beforePageInfo.ParentPageID == page.ParentPageID && beforePageInfo.ProjectFolderID == page.ProjectFolderID)
                {
                    if (beforePageInfo.IsActive != page.IsActive)
                    {
                        PageDataAccessHelper pageDataAccessHelper = new PageDataAccessHelper(_webProject);
                        bool hasInheritanceFromParent = pageDataAccessHelper.HasInheritanceFromParentArticlesOnPage(page);

                        if (hasInheritanceFromParent == true)
                        {
                            // nothing to do here
                            return;
                        }
                    }
                }
            }

            // A new page, or one with no before-state, pulls items from its ancestors when any of
            // them passes items to children.
            if (beforePageInfo == null || isNew == true)
            {
                PageDataAccessHelper pageDataAccessHelper = new PageDataAccessHelper(_webProject);
                bool hasParentPagesWithInheritanceToChildren = pageDataAccessHelper.HasParentPagesWithInheritanceToChildrenArticles(page);

                if (hasParentPagesWithInheritanceToChildren == true)
                {
                    this.propagateStoreCase9(page);
                    return;
                }
            }

            // A new page whose ancestors pass nothing down needs no work. Past this point,
            // beforePageInfo is non-null and isNew is false.
            if (beforePageInfo == null || isNew == true)
            {
                // nothing to do here
                return;
            }

            // Unmoved and not cloned needs no propagation, whether or not the active flag changed.
            if (beforePageInfo.ParentPageID == page.ParentPageID && beforePageInfo.ProjectFolderID == page.ProjectFolderID && beforePageInfo.ClonedFromPageID <= 0)
            {
                // nothing to do here
                return;
            }

            // Whatever remains is treated as unexpected. Examples are a moved page with no
            // inheritance on it at all, or an unmoved page that was cloned. Data records the
            // inputs along with the three inheritance queries, re-run for diagnosis.
            InheritanceException inheritanceException = new InheritanceException(InheritanceException.InheritanceExceptionType.UnexpectedOperation);
            inheritanceException.Data["beforePageInfo"] = beforePageInfo;
            inheritanceException.Data["isNew"] = false;
            inheritanceException.Data["page.ID"] = page.ID;
            inheritanceException.Data["page.NameOrTitle"] = page.NameOrTitle;
            inheritanceException.Data["page.ProjectFolderID"] = page.ProjectFolderID;
            inheritanceException.Data["page.ParentPageID"] = page.ParentPageID;
            inheritanceException.Data["page.IsActive"] = page.IsActive;
            
            PageDataAccessHelper pageDataAccessHelper1 = new PageDataAccessHelper(_webProject);
            bool hasDirectInheritanceToChildren1 = pageDataAccessHelper1.HasDirectInheritanceToChildrenArticlesOnPage(page);
            inheritanceException.Data["page.HasDirectInheritanceToChildrenArticlesOnPage"] = hasDirectInheritanceToChildren1;

            PageDataAccessHelper pageDataAccessHelper2 = new PageDataAccessHelper(_webProject);
            bool hasInheritanceFromParent1 = pageDataAccessHelper2.HasInheritanceFromParentArticlesOnPage(page);
            inheritanceException.Data["page.HasInheritanceFromParentArticlesOnPage"] = hasInheritanceFromParent1;

            PageDataAccessHelper pageDataAccessHelper3 = new PageDataAccessHelper(_webProject);
            bool hasParentPagesWithInheritanceToChildren1 = pageDataAccessHelper3.HasParentPagesWithInheritanceToChildrenArticles(page);
            inheritanceException.Data["page.HasParentPagesWithInheritanceToChildrenArticles"] = hasParentPagesWithInheritanceToChildren1;

            throw inheritanceException;
        }

        /// <summary>
        /// Case 5 already ends with case 9, so the ancestor pull runs twice here. On the second
        /// pass, CopyContent's ghost check turns away roots the page already holds.
        /// </summary>
        private void propagateStoreCase2(WebPage page)
        {
            this.propagateStoreCase5(page);
            this.propagateStoreCase9(page);
        }

        private void propagateStoreCase4(WebPage page)
        {
            this.propagateStoreCase4DoRecurse(page);
            this.propagateStoreCase9(page);
        }

        /// <summary>
        /// For each root-inheritance item on this page that was copied from another item, the old
        /// item's ID is replaced by the copy's ID across this page and everything below it. The
        /// same is then done on each descendant. For example, item 40 copied from item 15 calls
        /// ChangeRootInheritanceID with 15 and 40 on this page and on every page beneath it.
        /// </summary>
        private void propagateStoreCase4DoRecurse(IWebPage page)
        {
            // root inheritance

            {
                PageItemDataAccessHelper pageItemDataAccessHelper = new PageItemDataAccessHelper(_webProject);
                WebPageItemCollection webPageItemCollection = pageItemDataAccessHelper.GetAllRootInheritanceArticlesOnPage(page.ID);

                foreach (WebPageItem webPageItem in webPageItemCollection)
                {
                    int thisID = webPageItem.ID;
                    int thisWasCopiedFromPageItemID = webPageItem.WasCopiedFromPageItemID;

                    // Items with a copy-from ID of 0 or less, or whose copy-from ID equals their
                    // own ID, are left alone.
                    if (thisWasCopiedFromPageItemID > 0 && thisID != thisWasCopiedFromPageItemID)
                    {
                        this.propagateStoreCase4DoRecurse2(page, thisWasCopiedFromPageItemID, thisID);
                    }
                }
            }

            // go into page population

            {
                // Children are fetched active and inactive, visible and invisible, so disabled or
                // hidden branches are updated as well.
                WebPageCollection webPageCollection = _webProject.PageManager.GetPageChildPages(page, PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveVisibilityMode.VisibleAndInvisible);

                foreach (WebPage webPage in webPageCollection)
                {
                    this.propagateStoreCase4DoRecurse(webPage);
                }
            }
        }

        /// <summary>
        /// Applies a single ID swap to one page and then to every descendant, depth first, with no
        /// stop condition other than running out of children.
        /// </summary>
        private void propagateStoreCase4DoRecurse2(IWebPage page, int previousPageItemID, int currentPageItemID)
        {
            PageItemDataAccessHelper pageItemDataAccessHelper = new PageItemDataAccessHelper(_webProject);
            pageItemDataAccessHelper.ChangeRootInheritanceID(page.ID, previousPageItemID, currentPageItemID);

            // go into page population

            WebPageCollection webPageCollection = _webProject.PageManager.GetPageChildPages(page, PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveVisibilityMode.VisibleAndInvisible);

            foreach (WebPage webPage in webPageCollection)
            {
                this.propagateStoreCase4DoRecurse2(webPage, previousPageItemID, currentPageItemID);
            }
        }

        private void propagateStoreCase5(WebPage page)
        {
            this.propagateStoreCase5DoRecurse(page);
            this.propagateStoreCase9(page);
        }

        /// <summary>
        /// For each ghost item on the page, the code first checks whether its root lies within the
        /// page's hierarchy. If it does, a ghost that has not been unghosted is overwritten with
        /// its source's content, and an unghosted one is left as it is. If the root lies outside
        /// the hierarchy, an unghosted ghost is materialized and any other ghost is deleted
        /// together with its subtree. The same is then done on each child page.
        /// </summary>
        private void propagateStoreCase5DoRecurse(IWebPage page)
        {
            // first of all delete all and unghost ghost articles
                        
            {
                PageItemDataAccessHelper pageItemDataAccessHelper = new PageItemDataAccessHelper(_webProject);
                WebPageItemCollection webPageItemCollection = pageItemDataAccessHelper.GetGhostPageItemsOnPage(page.ID);

                foreach (WebPageItem webPageItem in webPageItemCollection)
                {
                    bool isAssociatedRootArticleWithinHierarchy = pageItemDataAccessHelper.IsAssociatedRootArticleWithinHierarchy(webPageItem);
                    if (isAssociatedRootArticleWithinHierarchy == true)
                    {
                        // root was found within the hierarchy (inherited from parent hierarchy)

                        if (webPageItem.IsUnghostedGhostArticle == false)
                        {
                            // The content comes from the item that InheritedFromPageItem returns.
                            // The ghost keeps its own identity and position; only its settings and
                            // content are replaced and stored.
                            WebPageItem sourceWebPageItem = webPageItem.InheritedFromPageItem;
                            PageItemInheritanceContentCopier.CopyContent(webPageItem, sourceWebPageItem);
                        }
                    }
                    else
                    {
                        // root was not found in hierarchy (articles only hanging on us)

                        if (webPageItem.IsUnghostedGhostArticle == true)
                        {
                            PageItemInheritanceDeleter.MaterializeGhostArticleAndAdjustChildren(webPageItem, true);
                        }
                        else
                        {
                            PageItemInheritanceDeleter.DeleteSubtreeGhostPageItemsIntelligent(webPageItem);
                        }
                    }
                }
            }

            // go into page population

            {
                WebPageCollection webPageCollection = _webProject.PageManager.GetPageChildPages(page, PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveVisibilityMode.VisibleAndInvisible);

                foreach (WebPage webPage in webPageCollection)
                {
                    this.propagateStoreCase5DoRecurse(webPage);
                }
            }
        }

        private void propagateStoreCase6(IWebPage page)
        {
            // absolutely the same as case 7
            this.propagateStoreCase7(page);
        }

        /// <summary>
        /// For each inheritance-related item on the page, every descendant page receives an
        /// inherited copy. CopyContent skips the item's own page and any page that already holds a
        /// ghost for its root. The child list is fetched again for each item.
        /// </summary>
        private void propagateStoreCase7(IWebPage page)
        {
            PageItemDataAccessHelper pageItemDataAccessHelper = new PageItemDataAccessHelper(_webProject);
            WebPageItemCollection inheritanceRelatedArticles = pageItemDataAccessHelper.GetInheritanceRelatedArticlesOnPage(page.ID);

            // for each article we will recurse all down now
            foreach (WebPageItem inheritanceRelatedArticle in inheritanceRelatedArticles)
            {
                WebPageCollection webPageCollection = _webProject.PageManager.GetPageChildPages(page, PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveVisibilityMode.VisibleAndInvisible);

                foreach (WebPage webPage in webPageCollection)
                {
                    this.propagateStoreCase7DoRecurse(webPage, inheritanceRelatedArticle);
                }
            }
        }

        /// <summary>
        /// Each level copies from the original pageItem, not from the copy just made on the parent
        /// page. So all descendants get ghosts with the same root ID, and the returned copy is not
        /// needed.
        /// </summary>
        private void propagateStoreCase7DoRecurse(WebPage page, WebPageItem pageItem)
        {
            PageItemInheritanceContentCopier.CopyContent(page, pageItem);

            // go into page population

            {
                WebPageCollection webPageCollection = _webProject.PageManager.GetPageChildPages(page, PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveVisibilityMode.VisibleAndInvisible);

                foreach (WebPage webPage in webPageCollection)
                {
                    this.propagateStoreCase7DoRecurse(webPage, pageItem);
                }
            }
        }

        /// <summary>
        /// Pulls articles from every ancestor onto this page, then has each descendant collect
        /// articles from its parent page, top down.
        /// </summary>
        private void propagateStoreCase9(WebPage page)
        {
            // recurse up and copy directly on parent

            {
                // At the top of the tree the parent is null, and the upward walk then does
                // nothing.
                WebPage parentPage = InheritanceParentChildPageHelper.GetParentPage(page);

                this.propagateStoreCase9DoRecurseUp(parentPage, page);
            }

            // recurse down and copy to all descendants

            {
                WebPageCollection childPages = InheritanceParentChildPageHelper.GetChildPages(page);

                foreach (WebPage childPage in childPages)
                {
                    this.propagateStoreCase9DoRecurseDown(childPage);
                }
            }
        }

        /// <summary>
        /// Copies each ancestor's inheritance-related items onto insertOnPage. It starts with the
        /// direct parent and climbs until GetParentPage returns null. For example, for page D under
        /// C under B, C's items are offered first and then B's, all onto D.
        /// </summary>
        private void propagateStoreCase9DoRecurseUp(WebPage page, WebPage insertOnPage)
        {
            if (page != null)
            {
                this.propagateStoreCase9DoCore(page, insertOnPage);
                {
                    WebPage parentPage = InheritanceParentChildPageHelper.GetParentPage(page);
                    this.propagateStoreCase9DoRecurseUp(parentPage, insertOnPage);
                }
            }
        }

        private void propagateStoreCase9DoRecurseDown(WebPage page)
        {
            // Each descendant receives the inheritance articles of its parent, which already holds
            // those passed down from further up.
            this.propagateStoreCase9DoCore(InheritanceParentChildPageHelper.GetParentPage(page), page);
            {
                // The parent is handled before its children. Reversing this order would let a
                // child read its parent's items before the parent had received its own copies.
                WebPageCollection childPages = InheritanceParentChildPageHelper.GetChildPages(page);

                foreach (WebPage childPage in childPages)
                {
                    this.propagateStoreCase9DoRecurseDown(childPage);
                }
            }
        }

        /// <summary>
        /// A null page, such as a missing parent, is a no-op. Otherwise every inheritance-related
        /// item on the page is offered to insertOnPage, and CopyContent declines roots that page
        /// already has.
        /// </summary>
        private void propagateStoreCase9DoCore(IWebPage page, WebPage insertOnPage)
        {
            if (page != null)
            {
                PageItemDataAccessHelper pageItemDataAccessHelper = new PageItemDataAccessHelper(_webProject);
                WebPageItemCollection webPageItemCollection = pageItemDataAccessHelper.GetInheritanceRelatedArticlesOnPage(page.ID);

                foreach (WebPageItem webPageItem in webPageItemCollection)
                {
                    PageItemInheritanceContentCopier.CopyContent(insertOnPage, webPageItem);
                }
            }
        }
    }
}
