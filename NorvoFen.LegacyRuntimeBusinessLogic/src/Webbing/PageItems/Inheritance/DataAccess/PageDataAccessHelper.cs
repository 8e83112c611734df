/*
 * Answers questions about page-item inheritance on pages by running COUNT(*) queries over the Page
 * and PageItem tables through the project's DataQuerier; it also loads the page of an item and
 * checks page ancestry. Each WebPage overload returns false for a null page and otherwise calls
 * the ID overload. The ID overload returns false for IDs of zero or below without querying. The
 * columns tested are InheritedFromPageItemID, UseInheritanceFromParent and
 * UseInheritanceToChildren, and a count above zero means true.
 */
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.LegacyRuntimeBusinessLogic.Hierarchy;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;


namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Inheritance.DataAccess
{
    internal sealed class PageDataAccessHelper
    {
        #region Private Fields (1) 

        private readonly WebProject _webProject;

        #endregion Private Fields 

        #region Constructors (1) 

        public PageDataAccessHelper(WebProject webProject)
        {
            _webProject = webProject;
        }

        #endregion Constructors 

        #region Public Methods (8) 

        public bool IsInheritanceRelated(WebPage page)
        {
            return ((page != null) && IsInheritanceRelated(page.ID));
        }


        /// <summary>
        /// Counts the page when at least one of its items has a source item ID above 0 or has
        /// either inheritance flag set.
        /// </summary>
        public bool IsInheritanceRelated(int pageID)
        {
            if (pageID > 0)
            {
                string cmdString = string.Format(@"SELECT COUNT(*) 
                            FROM [Page] 
                            WHERE [ID]={0} AND [ID] IN 
                            (
                                SELECT [PageID] 
                                FROM [PageItem] WHERE
                                [InheritedFromPageItemID] > 0 OR
                                [UseInheritanceFromParent] = $(true) OR
                                [UseInheritanceToChildren] = $(true)
                            )", pageID);
                
                object result = _webProject.DataQuerier.ExecuteValue(cmdString,
                                                                    new DataCacheInformation("Page", "PageItem"));

                return (ConvertHelper.ToInt32(result) > 0);
            }
            return false;
        }


        public bool HasDirectInheritanceToChildrenArticlesOnPage(WebPage page)
        {
            return ((page != null) && HasDirectInheritanceToChildrenArticlesOnPage(page.ID));
        }


        /// <summary>
        /// Narrower than IsInheritanceRelated: only items that pass content on to children while
        /// not being inherited themselves count. A source ID of zero, below zero or NULL counts as
        /// not inherited.
        /// </summary>
        public bool HasDirectInheritanceToChildrenArticlesOnPage(int pageID)
        {
            if (pageID > 0)
            {
                string cmdString = string.Format(@"SELECT COUNT(*) 
                            FROM [Page] 
                            WHERE [ID]={0} AND [ID] IN 
                            (
                                SELECT [PageID] 
                                FROM [PageItem] WHERE
                                [UseInheritanceToChildren] = $(true) AND
                                ([InheritedFromPageItemID] <= 0 OR [InheritedFromPageItemID] IS NULL)
                            )", pageID);

                object result = _webProject.DataQuerier.ExecuteValue(cmdString,
                                                                    new DataCacheInformation("Page", "PageItem"));

                return (ConvertHelper.ToInt32(result) > 0);
            }
            return false;
        }


        public bool HasDirectOrIndirectInheritanceToChildrenArticlesOnPage(WebPage page)
        {
            return ((page != null) && HasDirectOrIndirectInheritanceToChildrenArticlesOnPage(page.ID));
        }


        /// <summary>
        /// Uses the same three conditions as IsInheritanceRelated, joined by OR, so both give the
        /// same answer for a page.
        /// </summary>
        public bool HasDirectOrIndirectInheritanceToChildrenArticlesOnPage(int pageID)
        {
            if (pageID > 0)
            {
                string cmdString = string.Format(@"SELECT COUNT(*) 
                            FROM [Page] 
                            WHERE [ID]={0} AND [ID] IN 
                            (
                                SELECT [PageID] 
                                FROM [PageItem] WHERE
                                [UseInheritanceToChildren] = $(true) OR
                                [UseInheritanceFromParent] = $(true) OR
                                [InheritedFromPageItemID] > 0 
                            )", pageID);

                object result = _webProject.DataQuerier.ExecuteValue(cmdString,
                                                                    new DataCacheInformation("Page", "PageItem"));

                return (ConvertHelper.ToInt32(result) > 0);
            }
            return false;
        }


        public bool HasInheritanceFromParentArticlesOnPage(WebPage page)
        {
            return ((page != null) && HasInheritanceFromParentArticlesOnPage(page.ID));
        }


        /// <summary>
        /// Needs both conditions on one item, a source item ID and UseInheritanceFromParent still
        /// true. An item with a source ID whose flag is false does not count.
        /// </summary>
        public bool HasInheritanceFromParentArticlesOnPage(int pageID)
        {
            if (pageID > 0)
            {
                string cmdString = string.Format(@"SELECT COUNT(*) 
                            FROM [Page] 
                            WHERE [ID]={0} AND [ID] IN 
                            (
                                SELECT [PageID] 
                                FROM [PageItem] WHERE
                                [InheritedFromPageItemID] > 0 AND
                                [UseInheritanceFromParent] = $(true) 
                            )", pageID);

                object result = _webProject.DataQuerier.ExecuteValue(cmdString,
                                                                    new DataCacheInformation("Page", "PageItem"));

                return (ConvertHelper.ToInt32(result) > 0);
            }
            return false;
        }


        /// <summary>
        /// Starts at the page's parent, not the page itself, and walks upward until an ancestor
        /// passes IsInheritanceRelated. Because that test is broad, an ancestor with only inherited
        /// items also yields true.
        /// </summary>
        public bool HasParentPagesWithInheritanceToChildrenArticles(WebPage page)
        {
            if (page == null || page.ID <= 0)
            {
                return false;
            }

            var parent = InheritanceParentChildPageHelper.GetParentPage(page);
            return doGetHasParentPagesWithInheritanceToChildrenArticles(parent);
        }

        /// <summary>
        /// Recursion ends at a null page or one whose ID is zero or below. Each level costs one
        /// count query plus one parent lookup.
        /// </summary>
        private bool doGetHasParentPagesWithInheritanceToChildrenArticles(WebPage page)
        {
            if (page == null || page.ID <= 0)
            {
                return false;
            }

            return (IsInheritanceRelated(page) ||
                    doGetHasParentPagesWithInheritanceToChildrenArticles(InheritanceParentChildPageHelper.GetParentPage(page)));
        }


        /// <summary>
        /// pageItemID is not checked; an ID without a matching item gives no row, and null is
        /// returned. A found row is loaded into a new WebPage tied to the project's PageManager.
        /// </summary>
        public WebPage GetPageForPageItem(int pageItemID)
        {
            string cmdString = string.Format(@"SELECT *
                        FROM [Page] 
                        WHERE [ID] = 
                        (
                            SELECT [PageID] 
                            FROM [PageItem] WHERE
                            [PageItem].[ID] = {0}
                        )", pageItemID);

            var row = _webProject.DataQuerier.ExecuteRow(cmdString, 
                                                        new DataCacheInformation("Page", "PageItem"));
            if (row == null)
            {
                return null;
            }

            var pageObject = new WebPage(_webProject.PageManager);
            pageObject.Load(row);
            return pageObject;
        }

        /// <summary>
        /// First looks for potentialParentPage's element among pageToCheck's parent hierarchy IDs.
        /// Failing that, it counts the inheritance root page of pageToCheck's project folder as a
        /// parent when its ID matches. Neither argument is checked for null.
        /// </summary>
        public static bool IsPageChildOfOtherPage(WebPage pageToCheck, WebPage potentialParentPage)
        {
            var parentPath = ((IHierarchy)pageToCheck).ParentHierarchyIDs;
            var sToCheck = HierarchyHelper.MakeOneElement(potentialParentPage);
            if (parentPath.Contains(sToCheck))
            {
                return true;
            }
            //check if real parent
            var realParent = InheritanceParentChildPageHelper.CheckGetInheritanceRootPage(pageToCheck.ProjectFolder);
            return (realParent != null && realParent.ID == potentialParentPage.ID);
        }
        #endregion Public Methods 
    }
}
