using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Inheritance.DataAccess
{
    /// <summary>
    /// Defines the article data access helper.
    /// </summary>
    internal sealed class ArticleDataAccessHelper
    {
        // Private fields.
        /// <summary>
        /// Represents the web project.
        /// </summary>
        private readonly WebProject _webProject;

        /// <summary>
        /// Initializes a new instance of the <see cref="ArticleDataAccessHelper"/> class.
        /// </summary>
        /// <param name="webProject">The web project.</param>
        public ArticleDataAccessHelper(WebProject webProject)
        {
            this._webProject = webProject;
        }

        /// <summary>
        /// Gets the article on the page that is or inherits from the given article.
        /// </summary>
        /// <param name="inheritedFromArticleID">The inherited from article ID.</param>
        /// <param name="pageID">The page ID.</param>
        /// <returns>
        /// The article, or null if none was found.
        /// </returns>
        public WebArticle GetArticleByInheritedFromIDOnPage(int inheritedFromArticleID, int pageID)
        {
            // Matches either the article itself or a ghost copy of it on the page; if several rows
            // match, only the one ExecuteRow returns is used.
            var row = this._webProject.DataQuerier.ExecuteRow(
                        string.Format
                        (
                            @"SELECT * FROM [PageItem]
                    WHERE [PageID]={0}
                    AND ([ID]={1} OR [InheritedFromPageItemID]={1})",
                            pageID,
                            inheritedFromArticleID
                        ),
                        new DataCacheInformation("PageItem")
                    );

            if (row != null)
            {
                return WebArticleManager.CreateAndLoad(this._webProject, row);
            }

            return null;
        }

        /// <summary>
        /// Gets all articles on the page that pass inheritance to children.
        /// </summary>
        /// <param name="pageID">The page ID.</param>
        /// <returns>
        /// The articles.
        /// </returns>
        public List<WebArticle> GetAllRootInheritanceArticlesOnPage(int pageID)
        {
            // Returns every article with the to-children flag, including ghosts that pass
            // inheritance on; the IsEntailRootArticle rule would exclude those.
            var table = this._webProject.DataQuerier.ExecuteTable(
                        string.Format
                        (
                            @"SELECT *
                        FROM [PageItem] 
                        WHERE [PageID]={0}
                        AND [UseInheritanceToChildren] = $(true)",
                            pageID
                        ),
                        new DataCacheInformation("PageItem")
                    );

            var list = new List<WebArticle>();
            // A null table gives an empty list, never null.
            if (table != null)
            {
                list.AddRange(
                    from DataRow row in table.Rows
                    select WebArticleManager.CreateAndLoad(this._webProject, row)
                );
            }

            return list;
        }

        /// <summary>
        /// Gets the ghost articles on the page.
        /// </summary>
        /// <param name="pageID">The page ID.</param>
        /// <returns>
        /// The articles.
        /// </returns>
        public List<WebArticle> GetGhostArticlesOnPage(int pageID)
        {
            // A ghost is any article with a positive InheritedFromPageItemID, whether it still
            // follows its parent or has been unghosted.
            var table = this._webProject.DataQuerier.ExecuteTable(
                        string.Format
                        (
                            @"SELECT *
                        FROM [PageItem] 
                        WHERE [PageID]={0}
                        AND [InheritedFromPageItemID] > 0",
                            pageID
                        ),
                        new DataCacheInformation("PageItem")
                    );

            var list = new List<WebArticle>();
            if (table != null)
            {
                list.AddRange(
                    from DataRow row in table.Rows
                    select WebArticleManager.CreateAndLoad(this._webProject, row)
                );
            }

            return list;
        }

        /// <summary>
        /// Gets the inheritance related articles on the page.
        /// </summary>
        /// <param name="pageID">The page ID.</param>
        /// <returns>
        /// The articles.
        /// </returns>
        public List<WebArticle> GetInheritanceRelatedArticlesOnPage(int pageID)
        {
            var table = this._webProject.DataQuerier.ExecuteTable(
                        string.Format
                        (
                            @"SELECT *
                        FROM [PageItem] 
                        WHERE [PageID]={0}
                        AND 
                        (
                            [UseInheritanceFromParent] = $(true) OR
                            [UseInheritanceToChildren] = $(true) OR
                            [InheritedFromPageItemID] > 0
                        )",
                            pageID
                        ),
                        new DataCacheInformation("PageItem")
                    );

            var list = new List<WebArticle>();
            if (table != null)
            {
                list.AddRange(
                    from DataRow row in table.Rows
                    select WebArticleManager.CreateAndLoad(this._webProject, row)
                );
            }

            return list;
        }

        /// <summary>
        /// Determines whether the page has ghost articles inherited from the given article.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <param name="inheritedFromArticleID">The inherited from article ID.</param>
        /// <returns>
        /// true if the page has such ghost articles, false if not
        /// </returns>
        public bool HasGhostArticlesOnPage(WebPage page, int inheritedFromArticleID)
        {
            if (page == null)
            {
                return false;
            }

            // The count includes unghosted copies too, because only the source ID is compared.
            var articleCount = ConvertHelper.ToInt32(
                                    this._webProject.DataQuerier.ExecuteValue(
                                        string.Format(
                                        @"SELECT COUNT(*) FROM [PageItem]
                            WHERE [PageID]={0}
                            AND [InheritedFromPageItemID]={1}",
                                        page.ID,
                                        inheritedFromArticleID
                                        ),
                                        new DataCacheInformation("PageItem")
                                    ));

            return articleCount > 0;
        }

        /// <summary>
        /// Changes the root inheritance ID
        /// </summary>
        /// <param name="pageID">The page ID.</param>
        /// <param name="previousArticleID">The previous article ID.</param>
        /// <param name="currentArticleID">The current article ID.</param>
        public void ChangeRootInheritanceID(int pageID, int previousArticleID, int currentArticleID)
        {
            // Repoints every ghost on this one page from the old source to the new one; child
            // pages are left unchanged and the caller must recurse.
            this._webProject.DataQuerier.ExecuteNonQuery(
                        string.Format
                        (
                            @"UPDATE [PageItem]
                    SET [InheritedFromPageItemID]={0}
                    WHERE [PageID]={1}
                    AND [InheritedFromPageItemID]={2}",
                            currentArticleID,
                            pageID,
                            previousArticleID
                        ),
                        new DataCacheInformation("PageItem")
                    );
        }

        /// <summary>
        /// Determines whether is associated root article within page hierarchy.
        /// </summary>
        /// <param name="article">The article.</param>
        /// <returns>
        /// true if is associated root article within page hierarchy, false if not
        /// </returns>
        public bool IsAssociatedRootArticleWithinHierarchy(WebArticle article)
        {
            // A non-positive ID is reported as a null argument too, because an unsaved article has
            // no hierarchy.
            if (article == null || article.ID <= 0)
            {
                throw new System.ArgumentNullException("article");
            }

            // Only ghost articles have a source to look up; anything else is a caller error.
            if (!article.IsRealGhostArticle && !article.IsUnghostedGhostArticle)
            {
                throw new ZpRuntimeBusinessLogicException();
            }

            var parent = new PageDataAccessHelper(this._webProject).GetPageForArticle(article.InheritedFromArticleID);
            if (parent == null)
            {
                return false;
            }

            // True when the source article's page is an ancestor of this article's page, counting
            // the folder's root inheritance page as everyone's ancestor.
            return PageDataAccessHelper.IsPageChildOfOtherPage(article.Page, parent);
        }
    }
}
