/*
 * Answers inheritance questions about pages by counting matching Page and PageItem rows through
 * the project's DataQuerier, and loads the page that owns a given article. Each check has a
 * WebPage overload that turns null into false and an ID overload that returns false for IDs of
 * zero or less without querying. The queries differ only in which mix of InheritedFromPageItemID
 * and the two inheritance flags qualifies an item. The parent walk reuses IsInheritanceRelated at
 * each level, while IsPageChildOfOtherPage is static and uses hierarchy IDs and the folder's
 * inheritance root page instead of the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Hierarchy;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Inheritance.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Inheritance.DataAccess
{
    internal sealed class PageDataAccessHelper
    {
        #region Fields

        /// <summary>
        /// Supplies the DataQuerier for every query and the PageManager given to pages built in
        /// GetPageForArticle.
        /// </summary>
        private readonly WebProject _webProject;

        #endregion

        #region Constructors

        public PageDataAccessHelper(WebProject webProject)
        {
            _webProject = webProject;
        }

        #endregion

        #region Methods

        public bool IsInheritanceRelated(WebPage page)
        {
            return (page != null && IsInheritanceRelated(page.ID));
        }

        /// <summary>
        /// True when the page owns at least one item that is inherited (InheritedFromPageItemID
        /// above 0) or has either inheritance flag set. Example: page 7 with one item whose
        /// UseInheritanceToChildren is true gives COUNT(*) 1, so true; a page without items gives
        /// 0.
        /// </summary>
        public bool IsInheritanceRelated(int pageID)
        {
            return
                pageID > 0 &&
                ConvertHelper.ToInt32(_webProject.DataQuerier.ExecuteValue(String.Format(@"SELECT COUNT(*) 
                            FROM [Page] 
                            WHERE [ID]={0} AND [ID] IN 
                            (
                                SELECT [PageID] 
                                FROM [PageItem] WHERE
                                [InheritedFromPageItemID] > 0 OR
                                [UseInheritanceFromParent] = $(true) OR
                                [UseInheritanceToChildren] = $(true)
                            )", pageID), new DataCacheInformation(new[] { "Page", "PageItem" }))) > 0;
        }

        public bool HasDirectInheritanceToChildrenArticlesOnPage(WebPage page)
        {
            return (page != null && HasDirectInheritanceToChildrenArticlesOnPage(page.ID));
        }
        /// <summary>
        /// Counts only items that pass inheritance on and are not themselves inherited; the
        /// explicit IS NULL test is needed because a NULL InheritedFromPageItemID makes the &lt;= 0
        /// comparison unknown in SQL, which would leave such items out.
        /// </summary>
        public bool HasDirectInheritanceToChildrenArticlesOnPage(int pageID)
        {
            return
                pageID > 0 &&
                ConvertHelper.ToInt32(_webProject.DataQuerier.ExecuteValue(String.Format(@"SELECT COUNT(*) 
                            FROM [Page] 
                            WHERE [ID]={0} AND [ID] IN 
                            (
                                SELECT [PageID] 
                                FROM [PageItem] WHERE
                                [UseInheritanceToChildren] = $(true) AND
                                ([InheritedFromPageItemID] <= 0 OR [InheritedFromPageItemID] IS NULL)
                            )", pageID), new DataCacheInformation(new[] { "Page", "PageItem" }))) > 0;
        }

        public bool HasDirectOrIndirectInheritanceToChildrenArticlesOnPage(WebPage page)
        {
            return (page != null && HasDirectOrIndirectInheritanceToChildrenArticlesOnPage(page.ID));
        }
        /// <summary>
        /// Uses the same three-way OR as IsInheritanceRelated, only in another order, so both give
        /// the same answer for an ID.
        /// </summary>
        public bool HasDirectOrIndirectInheritanceToChildrenArticlesOnPage(int pageID)
        {
            return pageID > 0 &&
                   ConvertHelper.ToInt32(_webProject.DataQuerier.ExecuteValue(String.Format(@"SELECT COUNT(*) 
                            FROM [Page] 
                            WHERE [ID]={0} AND [ID] IN 
                            (
                                SELECT [PageID] 
                                FROM [PageItem] WHERE
                                [UseInheritanceToChildren] = $(true) OR
                                [UseInheritanceFromParent] = $(true) OR
                                [InheritedFromPageItemID] > 0 
                            )", pageID), new DataCacheInformation(new[] { "Page", "PageItem" }))) > 0;
        }

        public bool HasInheritanceFromParentArticlesOnPage(WebPage page)
        {
            return (page != null && HasInheritanceFromParentArticlesOnPage(page.ID));
        }

        /// <summary>
        /// Both conditions must hold on the same item: it points at a source item and has
        /// UseInheritanceFromParent set.
        /// </summary>
        public bool HasInheritanceFromParentArticlesOnPage(int pageID)
        {
            return
                pageID > 0 &&
                ConvertHelper.ToInt32(_webProject.DataQuerier.ExecuteValue(String.Format(@"SELECT COUNT(*) 
                            FROM [Page] 
                            WHERE [ID]={0} AND [ID] IN 
                            (
                                SELECT [PageID] 
                                FROM [PageItem] WHERE
                                [InheritedFromPageItemID] > 0 AND
                                [UseInheritanceFromParent] = $(true) 
                            )", pageID), new DataCacheInformation(new[] { "Page", "PageItem" }))) > 0;
        }

        /// <summary>
        /// The search starts at the parent, so items on the page itself do not count; each ancestor
        /// is then tested with IsInheritanceRelated, which accepts any of the three inheritance
        /// markers.
        /// </summary>
        public bool HasParentPagesWithInheritanceToChildrenArticles(WebPage page)
        {
            if (page == null || page.ID <= 0)
            {
                return false;
            }

            var parentPage = InheritanceParentChildPageHelper.GetParentPage(page);
            return doGetHasParentPagesWithInheritanceToChildrenArticles(parentPage);
        }

        private bool doGetHasParentPagesWithInheritanceToChildrenArticles(WebPage page)
        {
            // IDs of ancestors already reached; meeting one again ends the walk with false, so a
            // parent chain that loops back cannot run forever.
            var foundPages = new HashSet<int>();
            while (true)
            {
                if (page == null || page.ID <= 0)
                {
                    return false;
                }

                if (IsInheritanceRelated(page))
                {
                    return true;
                }

                page = InheritanceParentChildPageHelper.GetParentPage(page);
                // Tested again right after moving up so the set lookups below never touch a null
                // parent, and a top-level page ends the walk with false.
                if (page == null || page.ID <= 0)
                {
                    return false;
                }

                if (foundPages.Contains(page.ID))
                {
                    return false;
                }

                foundPages.Add(page.ID);
            }
        }
        public WebPage GetPageForArticle(int articleID)
        {
            // The subquery picks the PageID of the item with this ID; with no such item no Page
            // row matches.
            var dr = _webProject.DataQuerier.ExecuteRow(string.Format(@"SELECT *
                        FROM [Page] 
                        WHERE [ID] = 
                        (
                            SELECT [PageID] 
                            FROM [PageItem] WHERE
                            [PageItem].[ID] = {0}
                        )", articleID), new DataCacheInformation(new[] { "Page", "PageItem" }));

            if (dr == null)
            {
                return null;
            }

            // Each call builds a new WebPage bound to the project's PageManager and fills it from
            // the row.
            var result = new WebPage(_webProject.PageManager);
            result.Load(dr);

            return result;
        }

        /// <summary>
        /// Neither argument is checked for null. A page counts as a child when the potential
        /// parent's hierarchy element is among its ParentHierarchyIDs or, failing that, when the
        /// potential parent is the inheritance root page of the page's project folder.
        /// </summary>
        public static bool IsPageChildOfOtherPage(WebPage pageToCheck, WebPage potentialParentPage)
        {
            var parentIDs = ((IHierarchy)pageToCheck).ParentHierarchyIDs;

            // Brings the potential parent into the same element form held in ParentHierarchyIDs so
            // Contains can compare them.
            var parentIDToTest = HierarchyHelper.MakeOneElement(potentialParentPage);

            if (parentIDs.Contains(parentIDToTest))
            {
                return true;
            }

            var inheritanceRootPage = InheritanceParentChildPageHelper.CheckGetInheritanceRootPage(pageToCheck.ProjectFolder);
            return inheritanceRootPage != null && inheritanceRootPage.ID == potentialParentPage.ID;
        }

        #endregion
    }
}
