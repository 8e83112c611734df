using System.Linq;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Inheritance.DataAccess;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Inheritance.Helper
{
    /// <summary>
    /// Defines the article inheritance deleter.
    /// </summary>
    internal static class ArticleInheritanceDeleter
    {
        /// <summary>
        /// Deletes the subtree ghost articles intelligent.
        /// </summary>
        /// <param name="article">The article.</param>
        public static void DeleteSubtreeGhostArticlesIntelligent(WebArticle article)
        {
            // Read before deleting, since the ID cannot be read from the article afterwards.
            var articleIDToDeleteFor = ArticleInheritanceHelper.GetEffectiveInheritedFromArticleID(article);

            // Child pages are visited only when the article was deleted; an unghosted copy stays
            // and becomes a root for its own subtree.
            if (doDeleteArticle(article))
            {
                var pages = InheritanceParentChildPageHelper.GetChildPages(article.Page);
                foreach (var page in pages)
                {
                    doDeleteSubtreeGhostArticlesIntelligent(page, articleIDToDeleteFor);
                }
            }
        }

        /// <summary>
        /// Deletes the subtree ghost articles intelligent.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <param name="inheritFromArticleID">The inherit from article ID.</param>
        private static void doDeleteSubtreeGhostArticlesIntelligent(WebPage page, int inheritFromArticleID)
        {
            var currentPageArticle = new ArticleDataAccessHelper(page.WebProject).GetArticleByInheritedFromIDOnPage(inheritFromArticleID, page.ID);
            if (doDeleteArticle(currentPageArticle))
            {
                var pages = InheritanceParentChildPageHelper.GetChildPages(page);
                foreach (var innerPage in pages)
                {
                    doDeleteSubtreeGhostArticlesIntelligent(innerPage, inheritFromArticleID);
                }
            }
        }

        /// <summary>
        /// Does the delete article and return true if should be called DoRecurse.
        /// </summary>
        /// <param name="article">The article.</param>
        /// <returns>
        /// true if should be called DoRecurse, false if not
        /// </returns>
        private static bool doDeleteArticle(WebArticle article)
        {
            if (article == null)
            {
                // A page with no matching copy still recurses, so deeper pages that inherit across
                // it are reached.
                return true;
            }

            if (article.IsRealGhostArticle)
            {
                article.Delete();
                return true;
            }

            if (article.IsUnghostedGhostArticle)
            {
                MaterializeGhostArticleAndAdjustChildren(article, true);
                return false;
            }

            // Only ghost articles may be handled here; a real article reaching this point is a
            // caller error.
            throw new ZpRuntimeBusinessLogicException();
        }

        /// <summary>
        /// Materializes the ghost article and adjust children.
        /// </summary>
        /// <param name="article">The article.</param>
        /// <param name="adjustRootInheritanceArticleID">if set to <c>true</c> [adjust root inheritance article id].</param>
        public static void MaterializeGhostArticleAndAdjustChildren(WebArticle article, bool adjustRootInheritanceArticleID)
        {
            // Both IDs are read before materializing, because with adjusting on, the article's
            // InheritedFromArticleID is reset to zero.
            var oldInheritedFromArticleID = article.InheritedFromArticleID;
            var currentInheritedFromArticleID = article.ID;

            doMaterializeArticle(article, adjustRootInheritanceArticleID);

            // If all of them have same inherit artike id, then we must change their inherit article ID to article ID
            if (adjustRootInheritanceArticleID)
            {
                // There is also necessary to adjust all the children ghost items.
                var pages = InheritanceParentChildPageHelper.GetChildPages(article.Page);
                foreach (var page in pages)
                {
                    // Children that pointed at the old source now point at this article, which
                    // becomes their new root.
                    adjustChildrenToNewRootArticleDoRecurse(oldInheritedFromArticleID, currentInheritedFromArticleID, page);
                }
            }

            // Content copying runs after the inheritance fields are stored, so it sees the article
            // as a root; its own page, which holds it, gets no ghost of it.
            ArticleInheritanceContentCopier.CopyContent(article.Page, article);
        }

        /// <summary>
        /// Adjusts the children to new root article do recurse.
        /// </summary>
        /// <param name="oldInheritFromArticleID">The old inherit from article ID.</param>
        /// <param name="newInheritFromArticleID">The new inherit from article ID.</param>
        /// <param name="page">The page.</param>
        private static void adjustChildrenToNewRootArticleDoRecurse(int oldInheritFromArticleID, int newInheritFromArticleID, WebPage page)
        {
            // If old root inheritance article and new root inherit article are same, then no children will change
            // because they will use the same root article id also after this article will be converted root
            if (oldInheritFromArticleID != newInheritFromArticleID && oldInheritFromArticleID > 0)
            {
                // Find children articles and adjust root inherit articles
                var childArticle = new ArticleDataAccessHelper(page.WebProject).GetArticleByInheritedFromIDOnPage(oldInheritFromArticleID, page.ID);
                if (childArticle != null)
                {
                    childArticle.InheritedFromArticleID = newInheritFromArticleID;
                    childArticle.Store();
                }

                var pages = InheritanceParentChildPageHelper.GetChildPages(page);
                foreach (var innerPage in pages)
                {
                    adjustChildrenToNewRootArticleDoRecurse(oldInheritFromArticleID, newInheritFromArticleID, innerPage);
                }
            }
        }

        /// <summary>
        /// Does the materialize article.
        /// </summary>
        /// <param name="article">The article.</param>
        /// <param name="adjustRootInheritanceArticleID">if set to <c>true</c> [adjust root inheritance article id].</param>
        private static void doMaterializeArticle(WebArticle article, bool adjustRootInheritanceArticleID)
        {
            if (adjustRootInheritanceArticleID)
            {
                // Clearing the source turns the ghost into a real root article; when not
                // adjusting, the link to the source is kept.
                article.InheritedFromArticleID = 0;
            }

            article.UseInheritanceFromParent = false;
            article.UseInheritanceToChildren = true;

            // Stores now, because other sql in iteration for children can use updated records.
            article.Store();
        }
    }
}
