using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Inheritance.DataAccess;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Inheritance.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Inheritance {

    internal sealed class InheritancePagePropagationController {

        private readonly WebProject _webProject;

        /// <summary>
        /// Page IDs already visited by the upward walk of case 9. The set is never cleared, so on
        /// one instance each ancestor is processed at most once, even across several PropagateStore
        /// calls.
        /// </summary>
        private readonly HashSet<int> _traversed = new HashSet<int>();

        public InheritancePagePropagationController( WebProject webProject ) {
            _webProject = webProject;
        }

        /// <summary>
        /// The cases are tested in order and the first match returns, so their order matters. A
        /// move out of an uncloned page that has direct inheritance to children ends here with no
        /// change, even if it also holds articles inherited from parents. Any combination not
        /// matched ends in an UnexpectedOperation exception.
        /// </summary>
        public void PropagateStore( BeforePageInfo beforePageInfo, WebPage page, bool isNew ) {
            // Case 2: page was moved and there are inheritances on it and children articles
            if( beforePageInfo != null && !isNew ) {
                // A page counts as moved when either its parent page or its project folder
                // changed. Moving between folders under the same parent still goes through the
                // move cases.
                if( beforePageInfo.ParentPageID != page.ParentPageID || beforePageInfo.ProjectFolderID != page.ProjectFolderID ) {
                    // Cases 2 and 4/5 split on ClonedFromPageID: a value of zero or less means the
                    // page was not cloned, and a positive value means it was.
                    if( beforePageInfo.ClonedFromPageID <= 0 ) {
                        if( new PageDataAccessHelper( _webProject ).HasDirectInheritanceToChildrenArticlesOnPage( page ) ) {
                            return;
                        }
                    }
                }
            }
            // Case 2: page was moved and it has articles that were inherited from parents
            if( beforePageInfo != null && !isNew ) {
                if( beforePageInfo.ParentPageID != page.ParentPageID || beforePageInfo.ProjectFolderID != page.ProjectFolderID ) {
                    if( beforePageInfo.ClonedFromPageID <= 0 ) {
                        if( new PageDataAccessHelper( _webProject ).HasInheritanceFromParentArticlesOnPage( page ) ) {
                            propagateStoreCase2( page );
                            return;
                        }
                    }
                }
            }
            //----
            // Case 4: page was moved and there were inheritances on the page
            if( beforePageInfo != null && !isNew ) {
                if( beforePageInfo.ParentPageID != page.ParentPageID || beforePageInfo.ProjectFolderID != page.ProjectFolderID ) {
                    if( beforePageInfo.ClonedFromPageID > 0 ) {
                        if( new PageDataAccessHelper( _webProject ).HasDirectInheritanceToChildrenArticlesOnPage( page ) ) {
                            propagateStoreCase4( page );
                            return;
                        }
                    }
                }
            }
            // Case 5: page was moved and there are article inheritances from parents
            if( beforePageInfo != null && !isNew ) {
                if( beforePageInfo.ParentPageID != page.ParentPageID || beforePageInfo.ProjectFolderID != page.ProjectFolderID ) {
                    if( beforePageInfo.ClonedFromPageID > 0 ) {
                        if( new PageDataAccessHelper( _webProject ).HasInheritanceFromParentArticlesOnPage( page ) ) {
                            propagateStoreCase5( page );
                            return;
                        }
                    }
                }
            }
            //----
            // Case 6: Page change status from Active to In-Active
            if( beforePageInfo != null && !isNew 
                && beforePageInfo.ParentPageID == page.ParentPageID && beforePageInfo.ProjectFolderID == page.ProjectFolderID
                && beforePageInfo.IsActive && !page.IsActive
            ) {
                // Only reached when the page stayed under the same parent and folder, so a move
                // together with a status change is handled by the move cases above.
                if( new PageDataAccessHelper( _webProject ).HasDirectInheritanceToChildrenArticlesOnPage( page ) ) {
                    propagateStoreCase6( page );
                    return;
                }
            }
            // Case 7: Page change status from In-Active to Active
            if( beforePageInfo != null && !isNew
                && beforePageInfo.ParentPageID == page.ParentPageID && beforePageInfo.ProjectFolderID == page.ProjectFolderID
                && !beforePageInfo.IsActive && page.IsActive
            ) {
                if( new PageDataAccessHelper( _webProject ).HasDirectInheritanceToChildrenArticlesOnPage( page ) ) {
                    propagateStoreCase7( page );
                    return;
                }
            }
            // Sanity case for case 6 & 7: IsActive has changed but has no effect on inheritance at all
            if( beforePageInfo != null && !isNew ) {
                // A status change on a page that only receives inherited articles leaves
                // inheritance as it is. If the page has neither kind of inheritance, control falls
                // through to the final throw.
                if( beforePageInfo.ParentPageID == page.ParentPageID && beforePageInfo.ProjectFolderID == page.ProjectFolderID ) {
                    if( beforePageInfo.IsActive != page.IsActive ) {
                        if( new PageDataAccessHelper( _webProject ).HasInheritanceFromParentArticlesOnPage( page ) ) {
                            // We changed status & there are articles inherited from parents --> no effect on inheritance at all!
                            return;
                        }
                    }
                }
            }
            //----
            // Case 9: Insert a new page somewhere amongst parents and/or children
            if( beforePageInfo == null || isNew ) {
                // A null beforePageInfo is treated the same as a new page.
                if( new PageDataAccessHelper( _webProject ).HasParentPagesWithInheritanceToChildrenArticles( page ) ) {
                    propagateStoreCase9( page );
                    return;
                }
            }
            // New page without inheritance from parents: nothing to do
            if( beforePageInfo == null || isNew ) {
                return;
            }
            // Sanity case for case 9:No change
            if( beforePageInfo != null && !isNew ) {
                // An unmoved, uncloned page with no status change needs no work. An unmoved cloned
                // page reaches the throw below.
                if( beforePageInfo.ParentPageID == page.ParentPageID && beforePageInfo.ProjectFolderID == page.ProjectFolderID ) {
                    if( beforePageInfo.ClonedFromPageID <= 0 ) {
                        return;
                    }
                }
            }
            // unexpected behavior
            throw new InheritanceException( InheritanceException.InheritanceExceptionType.UnexpectedOperation ) {
                Data = {
                    { "beforePageInfo", beforePageInfo },
                    { "isNew", false },
                    { "page.ID", page.ID },
                    { "page.NameOrTitle", page.NameOrTitle },
                    { "page.ProjectFolderID", page.ProjectFolderID },
                    { "page.ParentPageID", page.ParentPageID },
                    { "page.IsActive", page.IsActive },
                    { "page.HasDirectInheritanceToChildrenArticlesOnPage", 
                        new PageDataAccessHelper( _webProject ).HasDirectInheritanceToChildrenArticlesOnPage( page) },
                    { "page.HasInheritanceFromParentArticlesOnPage", 
                        new PageDataAccessHelper( _webProject ).HasInheritanceFromParentArticlesOnPage( page) },
                    { "page.HasParentPagesWithInheritanceToChildrenArticles", 
                        new PageDataAccessHelper( _webProject ).HasParentPagesWithInheritanceToChildrenArticles( page) },
                },
            };
        }

        //---------------------------------------------------------------------

        private void propagateStoreCase2( WebPage page ) {
            //--- First Step: Upwards, remove inherited articles according to the rules 
            propagateStoreCase5( page );
            //--- 2nd Step: Downwards, insert new articles according to the rules
            propagateStoreCase9( page );
        }

        // ---

        /// <summary>
        /// In case of: Root articles on the page or parent root articles associated as associated articles on the new page 
        /// <br/>Update their InheritedFromID.
        /// </summary>
        private void propagateStoreCase4( WebPage page ) {
            // Root IDs are rewritten for the whole subtree first, so the case 9 copy afterwards
            // matches articles by their updated IDs.
            this.propagateStoreCase4DoRecurse( page );
            this.propagateStoreCase9( page );
        }
        
        /// <summary>
        /// In case of: Root articles on the page or parent root articles associated as associated articles on the new page 
        /// <br/>Update their InheritedFromID.
        /// </summary>
        private void propagateStoreCase4DoRecurse( IWebPage page ) {
            foreach (var pageItem in new ArticleDataAccessHelper(_webProject).GetAllRootInheritanceArticlesOnPage(page.ID)) {
                var articlePageItemId = pageItem.ID;
                var inheritedFromArticleID = pageItem.WasCopiedFromArticleID;
                // Skips articles with no copy source and articles that point to themselves, so no
                // ID is rewritten to its own value.
                if (inheritedFromArticleID > 0 && articlePageItemId != inheritedFromArticleID) {
                    propagateStoreCase4DoRecurse2(page, inheritedFromArticleID, articlePageItemId);
                }
            }
            // Recurse:
            foreach (var subPage in _webProject.PageManager.GetPageChildPages(page, PageActiveMode.All, PageVisibleMode.All)) {
                propagateStoreCase4DoRecurse(subPage);
            }
        }

        /// <summary> Change RootInheritanceArticleID to the new Page's value. 
        /// </summary>
        private void propagateStoreCase4DoRecurse2(IWebPage page, int previousPageItemID, int currentPageItemID) {
            // Every page below is rewritten too, including inactive and hidden ones, so
            // descendants keep pointing at the same root as this page.
            new ArticleDataAccessHelper(_webProject).ChangeRootInheritanceID(page.ID, previousPageItemID, currentPageItemID);
            // Recurse:
            foreach (var subPage in _webProject.PageManager.GetPageChildPages(page, PageActiveMode.All, PageVisibleMode.All)) {
                propagateStoreCase4DoRecurse2(subPage, previousPageItemID, currentPageItemID);
            }
        }

        // ---

        private void propagateStoreCase5( WebPage page ) {
            //--- First Step: Upwards, remove inherited articles according to the rules 
            propagateStoreCase5DoRecurse( page );
            //--- 2nd Step: Downwards, insert new articles according to the rules
            propagateStoreCase9( page );
        }

        /// <summary>
        /// In case of: Ghost articles (no root article in page hierarchy) are associated as associated 
        /// <br/>Delete them or unGhost them
        /// </summary>
        private void propagateStoreCase5DoRecurse( IWebPage page ) {
            foreach (var pageItem in new ArticleDataAccessHelper(_webProject).GetGhostArticlesOnPage(page.ID)) {
                // A ghost whose root article is still above it in the tree is kept. One that is
                // not yet unghosted gets its content refreshed from that root.
                if (new ArticleDataAccessHelper(_webProject).IsAssociatedRootArticleWithinHierarchy(pageItem)) {
                    // GhostArticle and RootArticles are within hierarchy --> do not delete, but unghost
                    if (!pageItem.IsUnghostedGhostArticle) {
                        var rootArticle = pageItem.InheritedFromArticle;
                        ArticleInheritanceContentCopier.CopyContent(pageItem, rootArticle);
                    }
                }
                else {
                    // GhostArticle and RootArticles are not within hierarchy
                    if (pageItem.IsUnghostedGhostArticle) {
                        // An unghosted ghost whose root is gone is turned into a real article,
                        // because it may hold its own edits. A plain ghost is deleted along with
                        // its ghost subtree.
                        ArticleInheritanceDeleter.MaterializeGhostArticleAndAdjustChildren(pageItem, true);
                    }
                    else {
                        ArticleInheritanceDeleter.DeleteSubtreeGhostArticlesIntelligent(pageItem);
                    }
                }
            }
            // Recurse:
            foreach (var subPage in _webProject.PageManager.GetPageChildPages(page, PageActiveMode.All, PageVisibleMode.All)) {
                propagateStoreCase5DoRecurse(subPage);
            }
        }

        /// <summary>
        /// Deactivating and activating are handled the same way: the page's inheritance articles
        /// are copied again into every descendant.
        /// </summary>
        private void propagateStoreCase6( IWebPage page ) {
            propagateStoreCase7( page );
        }

        private void propagateStoreCase7( IWebPage page ) {
            var rootInheritancePageItems = new ArticleDataAccessHelper(_webProject).GetInheritanceRelatedArticlesOnPage(page.ID);
            foreach (var rootInheritancePageItem in rootInheritancePageItems) {
                // Every descendant is visited, whatever its active or visible state, once for each
                // inheritance article on this page.
                foreach (var child in _webProject.PageManager.GetPageChildPages(page, PageActiveMode.All, PageVisibleMode.All)) {
                    propagateStoreCase7DoRecurse(child, rootInheritancePageItem);
                }
            }
        }

        private void propagateStoreCase7DoRecurse( WebPage page, WebArticle pageItem ) {
            ArticleInheritanceContentCopier.CopyContent(page, pageItem);
            // Recurse:
            foreach (var child in _webProject.PageManager.GetPageChildPages(page, PageActiveMode.All, PageVisibleMode.All)) {
                propagateStoreCase7DoRecurse(child, pageItem);
            }
        }

        private void propagateStoreCase9( WebPage page ) {
            // First, articles from every ancestor are copied onto the page itself. Then each
            // descendant pulls in what its own ancestors pass down.
            propagateStoreCase9DoRecurseUp( InheritanceParentChildPageHelper.GetParentPage( page ), page );
            foreach (var child in InheritanceParentChildPageHelper.GetChildPages(page)) {
                propagateStoreCase9DoRecurseDown( child );
            }
        }

        private void propagateStoreCase9DoRecurseUp( WebPage page, WebPage insertOnPage ) {
            // A null page marks that the root has been passed. The visited set stops the walk when
            // a page is met again.
            if (page != null && !_traversed.Contains(page.ID)) {
                _traversed.Add(page.ID);
                propagateStoreCase9DoCore(page, insertOnPage);
                
                propagateStoreCase9DoRecurseUp(InheritanceParentChildPageHelper.GetParentPage(page), insertOnPage);
            }
        }

        private void propagateStoreCase9DoRecurseDown( WebPage page ) {
            // Each descendant receives the inheritance articles of its parent, which already holds
            // those passed down from further up.
            propagateStoreCase9DoCore(InheritanceParentChildPageHelper.GetParentPage(page), page);

            foreach (var child in InheritanceParentChildPageHelper.GetChildPages(page)) {
                propagateStoreCase9DoRecurseDown( child );
            }
        }

        private void propagateStoreCase9DoCore( IWebPage page, WebPage insertOnPage ) {
            // The upward walk can pass null for a top-level page, so this check is needed.
            if (page != null) {
                var pageItems = new ArticleDataAccessHelper(_webProject).GetInheritanceRelatedArticlesOnPage(page.ID);
                foreach (var pageItem in pageItems) {
                    ArticleInheritanceContentCopier.CopyContent(insertOnPage, pageItem);
                }
            }
        }

    }
}
