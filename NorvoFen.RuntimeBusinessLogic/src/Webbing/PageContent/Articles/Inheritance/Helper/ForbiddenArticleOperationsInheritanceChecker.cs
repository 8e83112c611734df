using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModels;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Inheritance.Helper
{
    /// <summary>
    /// Defines the forbidden article operations inheritance checker.
    /// </summary>
    public static class ForbiddenArticleOperationsInheritanceChecker
    {
        /// <summary>
        /// Allows the paste article check.
        /// </summary>
        /// <param name="article">The article.</param>
        /// <param name="destinationPage">The destination page.</param>
        /// <returns>
        /// true if the paste article check is allowed, false if not
        /// </returns>
        public static bool AllowPasteArticle(WebArticle article, WebPage destinationPage)
        {
            if (article == null)
            {
                return false;
            }

            // An article that follows its parent may only be pasted back onto its own page; a null
            // destination is refused.
            if (article.UseInheritanceFromParent)
            {
                return destinationPage?.ID == article.PageID;
            }

            return true;
        }

        /// <summary>
        /// Allows the paste article check.
        /// </summary>
        /// <param name="article">The article.</param>
        /// <param name="destinationPage">The destination page.</param>
        /// <returns>
        /// true if the paste article check is allowed, false if not
        /// </returns>
        public static bool AllowPasteArticle(ArticleModel article, WebPage destinationPage)
        {
            if (article == null)
            {
                return false;
            }

            // Imported article models carry no inheritance rule here, so any non-null model is
            // allowed.
            return true;
        }
    }
}
