using System;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Hierarchy;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Inheritance.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Inheritance.DataAccess
{
    /// <summary>
    /// Defines the page data access helper.
    /// </summary>
    internal sealed class PageDataAccessHelper
    {
        // Private fields.
        /// <summary>
        /// Represents the web project.
        /// </summary>
        private readonly WebProject _webProject;

        /// <summary>
        /// Initializes a new instance of the <see cref="PageDataAccessHelper"/> class.
        /// </summary>
        /// <param name="webProject">The web project.</param>
        public PageDataAccessHelper(WebProject webProject)
        {
            this._webProject = webProject;
        }

        /// <summary>
        /// Determines whether page is inheritance related.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <returns>
        /// true if the page is inheritance related, false if not
        /// </returns>
        public bool IsInheritanceRelated(WebPage page)
        {
            if (page == null)
            {
                return false;
            }

            return this.IsInheritanceRelated(page.ID);
        }

        /// <summary>
        /// Determines whether page is inheritance related.
        /// </summary>
        /// <param name="pageID">The page ID.</param>
        /// <returns>
        /// true if the page is inheritance related, false if not
        /// </returns>
        public bool IsInheritanceRelated(int pageID)
        {
            // IDs of zero or below never reach the database, so unsaved pages always count as
            // unrelated.
            if (pageID <= 0)
            {
                return false;
            }

            // The page matches if any of its articles is a ghost copy or has either inheritance
            // flag set; a ghost is any row with InheritedFromPageItemID above zero.
            var pageCount = ConvertHelper.ToInt32 (
                                this._webProject.DataQuerier.ExecuteValue(
                                    string.Format
                                    (
                                        @"SELECT COUNT(*) 
                            FROM [Page] 
                            WHERE [ID]={0} AND [ID] IN 
                            (
                                SELECT [PageID] 
                                FROM [PageItem] WHERE
                                [InheritedFromPageItemID] > 0 OR
                                [UseInheritanceFromParent] = $(true) OR
                                [UseInheritanceToChildren] = $(true)
                            )",
                                        pageID
                                    ),
                                    new DataCacheInformation("Page", "PageItem")
                                ));

            return pageCount > 0;
        }

        /// <summary>
        /// Determines whether page has direct inheritance to children articles.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <returns>
        /// true if the page has direct inheritance to children articles, false if not
        /// </returns>
        public bool HasDirectInheritanceToChildrenArticlesOnPage(WebPage page)
        {
            if (page == null)
            {
                return false;
            }

            return this.HasDirectInheritanceToChildrenArticlesOnPage(page.ID);
        }

        /// <summary>
        /// Determines whether page has direct inheritance to children articles.
        /// </summary>
        /// <param name="pageID">The page ID.</param>
        /// <returns>
        /// true if the page has direct inheritance to children articles, false if not
        /// </returns>
        public bool HasDirectInheritanceToChildrenArticlesOnPage(int pageID)
        {
            if (pageID <= 0)
            {
                return false;
            }

            // Only articles that start inheritance count here: the to-children flag must be set
            // and the article must not itself be a ghost, where a NULL or non-positive
            // InheritedFromPageItemID both mean "not inherited".
            var articleCount = ConvertHelper.ToInt32(
                                this._webProject.DataQuerier.ExecuteValue(
                                    string.Format
                                    (
                                        @"SELECT COUNT(*) 
                            FROM [Page] 
                            WHERE [ID]={0} AND [ID] IN 
                            (
                                SELECT [PageID] 
                                FROM [PageItem] WHERE
                                [UseInheritanceToChildren] = $(true) AND
                                ([InheritedFromPageItemID] <= 0 OR [InheritedFromPageItemID] IS NULL)
                            )",
                                        pageID
                                    ),
                                    new DataCacheInformation("Page", "PageItem")
                                ));

            return articleCount > 0;
        }

        /// <summary>
        /// Determines whether page has direct or indirect inheritance to children articles.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <returns>
        /// true if the page has direct or indirect inheritance to children articles, false if not
        /// </returns>
        public bool HasDirectOrIndirectInheritanceToChildrenArticlesOnPage(WebPage page)
        {
            if (page == null)
            {
                return false;
            }

            return this.HasDirectOrIndirectInheritanceToChildrenArticlesOnPage(page.ID);
        }

        /// <summary>
        /// Determines whether page has direct or indirect inheritance to children articles.
        /// </summary>
        /// <param name="pageID">The page ID.</param>
        /// <returns>
        /// true if the page has direct or indirect inheritance to children articles, false if not
        /// </returns>
        public bool HasDirectOrIndirectInheritanceToChildrenArticlesOnPage(int pageID)
        {
            if (pageID <= 0)
            {
                return false;
            }

            // Unlike the direct check, an article that merely receives inheritance also counts, so
            // this matches the same pages as IsInheritanceRelated.
            var articleCount = ConvertHelper.ToInt32(
                                this._webProject.DataQuerier.ExecuteValue(
                                    string.Format
                                    (
                                        @"SELECT COUNT(*) 
                            FROM [Page] 
                            WHERE [ID]={0} AND [ID] IN 
                            (
                                SELECT [PageID] 
                                FROM [PageItem] WHERE
                                [UseInheritanceToChildren] = $(true) OR
                                [UseInheritanceFromParent] = $(true) OR
                                [InheritedFromPageItemID] > 0 
                            )",
                                        pageID
                                    ),
                                    new DataCacheInformation("Page", "PageItem")
                                ));

            return articleCount > 0;
        }

        /// <summary>
        /// Determines whether page has inheritance from parent articles.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <returns>
        /// true if the page has inheritance from parent articles, false if not
        /// </returns>
        public bool HasInheritanceFromParentArticlesOnPage(WebPage page)
        {
            if (page == null)
            {
                return false;
            }
            return this.HasInheritanceFromParentArticlesOnPage(page.ID);
        }

        /// <summary>
        /// Determines whether page has inheritance from parent articles.
        /// </summary>
        /// <param name="pageID">The page ID.</param>
        /// <returns>
        /// true if the page has inheritance from parent articles, false if not
        /// </returns>
        public bool HasInheritanceFromParentArticlesOnPage(int pageID)
        {
            if (pageID <= 0)
            {
                return false;
            }

            // Both conditions must hold: the article points at a source article and still follows
            // it, so an unghosted copy with the from-parent flag cleared does not count.
            var articleCount = ConvertHelper.ToInt32(
                                this._webProject.DataQuerier.ExecuteValue(
                                    string.Format
                                    (
                                        @"SELECT COUNT(*) 
                            FROM [Page] 
                            WHERE [ID]={0} AND [ID] IN 
                            (
                                SELECT [PageID] 
                                FROM [PageItem] WHERE
                                [InheritedFromPageItemID] > 0 AND
                                [UseInheritanceFromParent] = $(true) 
                            )",
                                        pageID
                                    ),
                                    new DataCacheInformation("Page", "PageItem")
                                ));

            return articleCount > 0;
        }

        /// <summary>
        /// Determines whether page has parent pages with inheritance to children articles.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <returns>
        /// true if the page has parent pages with inheritance to children articles, false if not
        /// </returns>
        public bool HasParentPagesWithInheritanceToChildrenArticles(WebPage page)
        {
            if (page == null || page.ID <= 0)
            {
                return false;
            }

            // The walk starts at the parent, so the page's own articles never make this return
            // true.
            var parent = InheritanceParentChildPageHelper.GetParentPage(page);

            return this.doGetHasParentPagesWithInheritanceToChildrenArticles(parent);
        }

        /// <summary>
        /// Gets a value indicating whether has parent pages with inheritance to children articles.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <returns>
        /// true if the page has parent pages with inheritance to children articles, false if not
        /// </returns>
        private bool doGetHasParentPagesWithInheritanceToChildrenArticles(WebPage page)
        {
            // Remembers visited parents so a cycle in the parent chain ends the loop with false
            // instead of running forever.
            var pageIDs = new System.Collections.Generic.HashSet<int>();

            while (true)
            {
                if (page == null || page.ID <= 0)
                {
                    return false;
                }

                // Any inheritance relation counts here, not only passing to children, so a parent
                // that only receives inheritance also yields true.
                if (this.IsInheritanceRelated(page))
                {
                    return true;
                }

                // GetParentPage falls back to the folder's inheritance root page, so the walk can
                // reach that root before it stops.
                page = InheritanceParentChildPageHelper.GetParentPage(page);
                if (page == null || page.ID <= 0)
                {
                    return false;
                }

                // The starting page is not recorded, so a cycle is noticed only once a parent
                // repeats, one step later than it could be.
                if (pageIDs.Contains(page.ID))
                {
                    return false;
                }
                pageIDs.Add(page.ID);   
            }
        }

        /// <summary>
        /// Gets the page for article.
        /// </summary>
        /// <param name="articleID">The article ID.</param>
        /// <returns>
        /// The page for article.
        /// </returns>
        public WebPage GetPageForArticle(int articleID)
        {
            // The subquery yields at most one page ID, so an unknown article gives no row and a
            // null result.
            var row = this._webProject.DataQuerier.ExecuteRow(
                        string.Format
                        (
                            @"SELECT *
                        FROM [Page] 
                        WHERE [ID] = 
                        (
                            SELECT [PageID] 
                            FROM [PageItem] WHERE
                            [PageItem].[ID] = {0}
                        )",
                            articleID
                        ),
                        new DataCacheInformation("Page", "PageItem")
                    );

            if (row == null)
            {
                return null;
            }

            var page = new WebPage(this._webProject.PageManager);
            page.Load(row);
            return page;
        }

        /// <summary>
        /// Determines whether page is descendant of other page.
        /// </summary>
        /// <param name="pageToCheck">The page to check.</param>
        /// <param name="potentialParentPage">The potential parent page.</param>
        /// <returns>
        /// true if the page is descendant of other page, false if not
        /// </returns>
        public static bool IsPageChildOfOtherPage(WebPage pageToCheck, WebPage potentialParentPage)
        {
            // Matches by hierarchy path membership, so any ancestor counts, not only the direct
            // parent.
            var pageToCheckParentHierarchyIDs = ((IHierarchy)pageToCheck).ParentHierarchyIDs;
            var potentialParentPageHierarchyID = HierarchyHelper.MakeOneElement(potentialParentPage);

            if (pageToCheckParentHierarchyIDs.Contains(potentialParentPageHierarchyID))
            {
                return true;
            }

            // The corner case when is root global page.
            var rootPage = InheritanceParentChildPageHelper.CheckGetInheritanceRootPage(pageToCheck.ProjectFolder);
            // When the folder has a root inheritance page it is treated as the ancestor of every
            // page in that folder, even pages outside its own hierarchy.
            if (rootPage != null)
            {
                return rootPage.ID == potentialParentPage.ID;
            }

            return false;
        }
    }
}
