/*
 * Keeps inherited copies of an article in step across the page tree when that article is stored or
 * deleted. PropagateStore compares the BeforeArticleInfo snapshot with the current WebArticle and
 * isNew, picks one case, and hands it to a private handler. PropagateDeletion reuses the removal
 * handler. Each handler walks InheritanceParentChildPageHelper.GetChildPages recursively. On each
 * page it finds the matching inherited article by its inherited-from ID, then copies content,
 * deletes ghosts or materializes them, and in several handlers stops descending where a non-real
 * ghost is met.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Inheritance.DataAccess;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Inheritance.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Inheritance {
    
    internal sealed class InheritanceArticlePropagationController {

        private readonly WebProject _webProject;
        
        public InheritanceArticlePropagationController(WebProject webProject) {
            _webProject = webProject;
        }

        /// <summary>
        /// Only entail root articles and unghosted ghost articles trigger work here. For either
        /// one, the same descendant walk runs as for a removed UseInheritanceToChildren flag, with
        /// adjustRootInheritancePageItemID set to true. Any other article returns without touching
        /// descendants.
        /// </summary>
        public void PropagateDeletion( BeforeArticleInfo beforePageItemInfo ) {
            if (beforePageItemInfo.IsEntailRootArticle || beforePageItemInfo.IsUnghostedGhostArticle) {
                this.propagateStoreCase02( beforePageItemInfo, true );
            }
        }
        
        /// <summary>
        /// Checks run in a fixed order and every matching branch returns or throws, so the first
        /// matching case wins. A new article (isNew or no snapshot) with UseInheritanceToChildren
        /// is pushed down. One with UseInheritanceFromParent throws OperationNotAllowed. One with
        /// neither flag reaches the final UnexpectedOperation throw, as does an existing article
        /// that matches no case.
        /// </summary>
        public void PropagateStore( BeforeArticleInfo beforePageItemInfo, WebArticle pageItem, bool isNew ) {
            // Case 1: added: UseInheritanceToChildren 
            if( beforePageItemInfo == null || isNew ) {
                if( pageItem.UseInheritanceToChildren ) {
                    propagateStoreCase01( pageItem ); return;
                }
            }
            if( beforePageItemInfo != null && !isNew ) {
                // Case 2: removed: UseInheritanceToChildren 
                if( beforePageItemInfo.UseInheritanceToChildren && !pageItem.UseInheritanceToChildren ) {
                    propagateStoreCase02( beforePageItemInfo, false ); return;
                }
                // Case 3: UseInheritanceToChildren changed from false to true
                if( !beforePageItemInfo.UseInheritanceToChildren && pageItem.UseInheritanceToChildren ) {
                    propagateStoreCase03( pageItem ); return;
                }
                // Case 12: UseInheritanceToChildren changed from true to true and PageID has been changed 
                else if( beforePageItemInfo.UseInheritanceToChildren && pageItem.UseInheritanceToChildren && beforePageItemInfo.PageID != pageItem.PageID ) {
                    propagateStoreCase02( beforePageItemInfo, true ); 
                    propagateStoreCase01( pageItem );
                    return;
                }
                // Case 13: removed: UseInheritanceFromParent
                else if( beforePageItemInfo.UseInheritanceFromParent && !pageItem.UseInheritanceFromParent && beforePageItemInfo.InheritedFromArticleID == pageItem.InheritedFromArticleID ) {
                    propagateStoreCase13( pageItem ); return;
                }
                // Case 15: changed UseInheritanceFromParent: from false to true
                else if( !beforePageItemInfo.UseInheritanceFromParent && pageItem.UseInheritanceFromParent && beforePageItemInfo.InheritedFromArticleID == pageItem.InheritedFromArticleID ) {
                    propagateStoreCase15( pageItem ); return;
                }
                // Case 16 & 17: insert new
                else if( pageItem.UseInheritanceToChildren ) {
                    propagateStoreCase14( pageItem ); return;
                }
                // Case 18: UseInheritanceFromParent changed from true to true and PageID has been changed 
                else if( beforePageItemInfo.UseInheritanceFromParent && pageItem.UseInheritanceFromParent && beforePageItemInfo.PageID != pageItem.PageID ) {
                    throw new InheritanceException( InheritanceException.InheritanceExceptionType.OperationNotAllowed );
                }
            }
            // Case 19: added: UseInheritanceFromParent
            if( beforePageItemInfo == null || isNew ) {
                if( pageItem.UseInheritanceFromParent ) {
                    throw new InheritanceException( InheritanceException.InheritanceExceptionType.OperationNotAllowed );
                }
            }
            // Other cases
            throw new InheritanceException( InheritanceException.InheritanceExceptionType.UnexpectedOperation );
        }

        //---------------------------------------------------------------------

        /// <summary>
        /// Case 1: added: UseInheritanceToChildren 
        /// </summary>
        private void propagateStoreCase01( WebArticle pageItem ) {
            // Recurse:
            var children = InheritanceParentChildPageHelper.GetChildPages( pageItem.Page );
            // The walk starts at the children of the article's page, so the source page itself
            // never receives a copy.
            foreach( var child in children ) {
                propagateStoreCase01DoRecurse( child, pageItem );
            }
        }

        private static void propagateStoreCase01DoRecurse( WebPage page, WebArticle pageItem ) {
            // Content is copied before descending, so each page is handled before its children.
            // Only running out of child pages ends this walk.
            ArticleInheritanceContentCopier.CopyContent( page, pageItem );
            // Recurse:
            var children = InheritanceParentChildPageHelper.GetChildPages( page );
            foreach( var child in children ) {
                propagateStoreCase01DoRecurse( child, pageItem );
            }
        }

        // ---
        
        /// <summary>
        /// Case 2: removed: UseInheritanceToChildren 
        /// </summary>
        private void propagateStoreCase02( BeforeArticleInfo beforePageItemInfo, bool adjustRootInheritancePageItemID ) {
            // Recurse:
            var pageDBI = _webProject.PageManager.GetPageByID( beforePageItemInfo.PageID );
            // The page comes from the snapshot's PageID, so in Case 12 this is the page the
            // article was moved away from.
            var children = InheritanceParentChildPageHelper.GetChildPages( pageDBI );
            foreach( var child in children ) {
                propagateStoreCase02DoRecurse( child, beforePageItemInfo, adjustRootInheritancePageItemID );
            }
        }

        private void propagateStoreCase02DoRecurse( WebPage page, BeforeArticleInfo beforePageItemInfo, bool adjustRootInheritancePageItemID ) {
            // Find PageItem by InheritedFromArticleID and PageID
            var inheritedFromArticleId = ArticleInheritanceHelper.GetEffectiveInheritedFromArticleID( beforePageItemInfo );
            var pageItem = new ArticleDataAccessHelper( _webProject ).GetArticleByInheritedFromIDOnPage( inheritedFromArticleId, page.ID );
            if( pageItem != null ) {
                // A real ghost is deleted and the walk continues below it. An unghosted ghost goes
                // to MaterializeGhostArticleAndAdjustChildren with the caller's flag, and its
                // subtree is not walked here. A page with no match is passed through.
                if( pageItem.IsRealGhostArticle ) {
                    pageItem.Delete();
                } else if( pageItem.IsUnghostedGhostArticle ) {
                    ArticleInheritanceDeleter.MaterializeGhostArticleAndAdjustChildren( pageItem, adjustRootInheritancePageItemID );
                    return; // in this case: skip recurse here by design
                }
            }
            // Recurse: 
            var children = InheritanceParentChildPageHelper.GetChildPages( page );
            foreach( var child in children ) {
                propagateStoreCase02DoRecurse( child, beforePageItemInfo, adjustRootInheritancePageItemID );
            }
        }

        // ---

        /// <summary>
        /// Case 3: UseInheritanceToChildren changed from false to true 
        /// </summary>
        private void propagateStoreCase03( WebArticle pageItem ) {
            // Recurse:
            propagateStoreCase01( pageItem );
        }

        // ---

        /// <summary>
        /// Case 13: removed: UseInheritanceFromParent 
        /// </summary>
        private void propagateStoreCase13( WebArticle pageItem ) {
            var children = InheritanceParentChildPageHelper.GetChildPages( pageItem.Page );
            foreach( var child in children ) {
                propagateStoreCase13DoRecurse( child, pageItem );
            }
        }

        private void propagateStoreCase13DoRecurse( WebPage page, WebArticle pageItem ) {
            // This uses the article's InheritedFromArticleID directly, while the other handlers
            // use the effective ID.
            var pageItemChild = new ArticleDataAccessHelper( _webProject ).GetArticleByInheritedFromIDOnPage( pageItem.InheritedFromArticleID, page.ID );
            // Recursion stops on any page with no match or a match that is not a real ghost. Only
            // an unbroken chain of real ghosts below the article receives its content.
            if( pageItemChild != null && pageItemChild.IsRealGhostArticle ) {
                ArticleInheritanceContentCopier.CopyContent( pageItemChild, pageItem );
                // recurse:
                var children = InheritanceParentChildPageHelper.GetChildPages( page );
                foreach( var child in children ) {
                    propagateStoreCase13DoRecurse( child, pageItem );
                }
            }
        }

        // ---

        /// <summary>
        /// Case 16 &amp; 17: insert new
        /// </summary>
        private void propagateStoreCase14( WebArticle pageItem) {
            // Recurse:
            var children = InheritanceParentChildPageHelper.GetChildPages(pageItem.Page);
            foreach (var child in children) {
                propagateStoreCase14DoRecurse(child, pageItem);
            }
        }

        private void propagateStoreCase14DoRecurse( WebPage page, WebArticle pageItem ) {
            // Example: pages A > B > C, with a real ghost on B and an unghosted ghost on C. B gets
            // the content, while C and everything below it are left alone. A page with no matching
            // article gets nothing, but its children are still visited.
            var inheritedFromArticleId = ArticleInheritanceHelper.GetEffectiveInheritedFromArticleID( pageItem );
            var pageItemChild = new ArticleDataAccessHelper( _webProject ).GetArticleByInheritedFromIDOnPage( inheritedFromArticleId, page.ID );
            if( pageItemChild != null ) {
                if( pageItemChild.IsRealGhostArticle ) {
                    ArticleInheritanceContentCopier.CopyContent( pageItemChild, pageItem );
                } else if( pageItemChild.IsUnghostedGhostArticle ) {
                    return; // in this case: skip recurse here by design
                }
            }
            // Recurse:
            var children = InheritanceParentChildPageHelper.GetChildPages(page);
            foreach (var child in children) {
                propagateStoreCase14DoRecurse(child, pageItem);
            }
        }

        // ---

        /// <summary>
        /// Case 15: changed UseInheritanceFromParent: from false to true
        /// </summary>
        private void propagateStoreCase15( WebArticle pageItem ) {
            var inheritedFromArticleId = ArticleInheritanceHelper.GetEffectiveInheritedFromArticleID( pageItem );
            WebArticle pageItemParent = null;
            // Ancestors are climbed one at a time until a page holds an article with the same
            // effective inherited-from ID. After the loop, parentPageOnTree is that page, or null
            // if none was found.
            var parentPageOnTree = InheritanceParentChildPageHelper.GetParentPage( pageItem.Page );
            while( parentPageOnTree != null ) {
                var pageItemParentArticles = new ArticleDataAccessHelper( _webProject ).GetArticleByInheritedFromIDOnPage( inheritedFromArticleId, parentPageOnTree.ID );
                if( pageItemParentArticles != null ) {
                    pageItemParent = pageItemParentArticles;
                    break; // ok found parent hierarchy --> exit loop
                }
                parentPageOnTree = InheritanceParentChildPageHelper.GetParentPage( parentPageOnTree );
            }
            // With no such ancestor nothing happens. Otherwise the found article's content is
            // copied into this article. The walk then starts at the children of the ancestor page
            // where it was found, which includes the branch holding this article's page.
            if( pageItemParent != null ) {
                ArticleInheritanceContentCopier.CopyContent( pageItem, pageItemParent );
                // Recurse:
                var children = InheritanceParentChildPageHelper.GetChildPages( parentPageOnTree );
                foreach( var child in children ) {
                    propagateStoreCase15DoRecurse( child, pageItem, inheritedFromArticleId );
                }
            }
        }

        private void propagateStoreCase15DoRecurse( WebPage page, WebArticle pageItem, int inheritedFromPageItemID ) {
            // Only real ghosts receive content. Any other matching article ends that branch, and a
            // page without a match is passed through.
            var pageItemChild = new ArticleDataAccessHelper( _webProject ).GetArticleByInheritedFromIDOnPage( inheritedFromPageItemID, page.ID );
            if( pageItemChild != null ) {
                if( pageItemChild.IsRealGhostArticle ) {
                    ArticleInheritanceContentCopier.CopyContent( pageItemChild, pageItem );
                } else {
                    return; // in this case: skip recurse here by design
                }
            }
            // Recurse:
            var children = InheritanceParentChildPageHelper.GetChildPages( page );
            foreach( var child in children ) {
                propagateStoreCase15DoRecurse( child, pageItem, inheritedFromPageItemID );
            }
        }
    }
}
