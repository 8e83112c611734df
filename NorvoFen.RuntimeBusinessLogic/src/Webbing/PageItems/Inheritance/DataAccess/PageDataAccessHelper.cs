/*
 * Answers questions about article inheritance on pages by running COUNT queries over the Page and
 * PageItem tables through the project's DataQuerier. Each check has a WebPage overload that
 * returns false for null and an int overload that returns false for IDs of zero or less without
 * querying. The checks differ in which PageItem flags they match: any inheritance at all, items
 * that pass content to children without inheriting themselves, or items that inherit from a
 * parent. The remaining methods walk up the parent chain, load the page that owns a page item, and
 * test whether one page lies below another.
 */
using System;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Hierarchy;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Inheritance.DataAccess
{
    internal sealed class PageDataAccessHelper
    {
        private readonly WebProject webProject;

        public PageDataAccessHelper(WebProject webProject)
        {
            this.webProject = webProject;
        }

        public bool IsInheritanceRelated(WebPage page)
        {
            return (page != null) && IsInheritanceRelated(page.ID);
        }

        public bool IsInheritanceRelated(int pageID)
        {
            if (pageID > 0)
            {
                string stmt = string.Format(@"SELECT COUNT(*) 
                            FROM [Page] 
                            WHERE [ID]={0} AND [ID] IN 
                            (
                                SELECT [PageID] 
                                FROM [PageItem] WHERE
                                [InheritedFromPageItemID] > 0 OR
                                [UseInheritanceFromParent] = $(true) OR
                                [UseInheritanceToChildren] = $(true)
                            )", pageID);

                // Any positive count means at least one item on the page matches the conditions.
                return ConvertHelper.ToInt32(webProject.DataQuerier.ExecuteValue(stmt, new DataCacheInformation(new[] {"Page", "PageItem"}))) > 0;
            }
            return false;
        }

        public bool HasDirectInheritanceToChildrenArticlesOnPage(WebPage page)
        {
            return (page != null) && HasDirectInheritanceToChildrenArticlesOnPage(page.ID);
        }

        public bool HasDirectInheritanceToChildrenArticlesOnPage(int pageID)
        {
            if (pageID > 0)
            {
                // Matches items that pass inheritance to children but have no source item
                // themselves, counting a NULL InheritedFromPageItemID as none; items that received
                // their content from another item do not count.
                string stmt = string.Format(@"SELECT COUNT(*) 
                            FROM [Page] 
                            WHERE [ID]={0} AND [ID] IN 
                            (
                                SELECT [PageID] 
                                FROM [PageItem] WHERE
                                [UseInheritanceToChildren] = $(true) AND
                                ([InheritedFromPageItemID] <= 0 OR [InheritedFromPageItemID] IS NULL)
                            )", pageID);

                return ConvertHelper.ToInt32(webProject.DataQuerier.ExecuteValue(stmt, new DataCacheInformation(new[] { "Page", "PageItem" }))) > 0;
            }
            return false;
        }



        public bool HasDirectOrIndirectInheritanceToChildrenArticlesOnPage(WebPage page)
        {
            return (page != null) && HasDirectOrIndirectInheritanceToChildrenArticlesOnPage(page.ID);
        }

        public bool HasDirectOrIndirectInheritanceToChildrenArticlesOnPage(int pageID)
        {
            if (pageID > 0)
            {
                // These are the same three conditions as in IsInheritanceRelated, joined by OR, so
                // both methods give the same answer for a page.
                string stmt = string.Format(@"SELECT COUNT(*) 
                            FROM [Page] 
                            WHERE [ID]={0} AND [ID] IN 
                            (
                                SELECT [PageID] 
                                FROM [PageItem] WHERE
                                [UseInheritanceToChildren] = $(true) OR
                                [UseInheritanceFromParent] = $(true) OR
                                [InheritedFromPageItemID] > 0 
                            )", pageID);

                return ConvertHelper.ToInt32(webProject.DataQuerier.ExecuteValue(stmt, new DataCacheInformation(new[] { "Page", "PageItem" }))) > 0;
            }
            return false;
        }

        public bool HasInheritanceFromParentArticlesOnPage(WebPage page)
        {
            return (page != null) && HasInheritanceFromParentArticlesOnPage(page.ID);
        }

        public bool HasInheritanceFromParentArticlesOnPage(int pageID)
        {
            if (pageID > 0)
            {
                // Requires both a source item ID above zero and the from-parent flag, so an item
                // that kept its source ID after the flag was cleared does not count.
                string stmt = string.Format(@"SELECT COUNT(*) 
                            FROM [Page] 
                            WHERE [ID]={0} AND [ID] IN 
                            (
                                SELECT [PageID] 
                                FROM [PageItem] WHERE
                                [InheritedFromPageItemID] > 0 AND
                                [UseInheritanceFromParent] = $(true) 
                            )", pageID);

                return ConvertHelper.ToInt32(webProject.DataQuerier.ExecuteValue(stmt, new DataCacheInformation(new[] { "Page", "PageItem" }))) > 0;
            }
            return false;
        }

        public bool HasParentPagesWithInheritanceToChildrenArticles(WebPage page)
        {
            if (page == null || page.ID <= 0)
            {
                return false;
            }
            // Starts at the parent, so the page's own items are never checked.
            return doGetHasParentPagesWithInheritanceToChildrenArticles(InheritanceParentChildPageHelper.GetParentPage(page));
        }

        private bool doGetHasParentPagesWithInheritanceToChildrenArticles(WebPage page) {
            if (page == null || page.ID <= 0) {
                return false;
            }

            // Recurses up the chain with one query per ancestor, stopping at the first ancestor
            // whose items carry any inheritance flag or source ID, or at a missing parent or one
            // with an ID of zero or less; the test is IsInheritanceRelated, which is broader than
            // the to-children flag alone.
            return IsInheritanceRelated(page) || doGetHasParentPagesWithInheritanceToChildrenArticles(InheritanceParentChildPageHelper.GetParentPage(page));
        }

        public WebPage GetPageForPageItem(int pageItemID)
        {
            // pageItemID is not range-checked; an ID that matches no page yields null once no row
            // comes back.
            string stmt = string.Format(@"SELECT *
                        FROM [Page] 
                        WHERE [ID] = 
                        (
                            SELECT [PageID] 
                            FROM [PageItem] WHERE
                            [PageItem].[ID] = {0}
                        )", pageItemID);

            var dataRow = webProject.DataQuerier.ExecuteRow(stmt, new DataCacheInformation(new[] { "Page", "PageItem" }));

            if (dataRow == null) {
                return null;
            }

            // Each call builds a new WebPage from the row, tied to the project's PageManager.
            WebPage result = new WebPage(webProject.PageManager);
            result.Load(dataRow);
            return result;
        }

        public static bool IsPageChildOfOtherPage(WebPage pageToCheck, WebPage potentialParentPage)
        {
            // Both pages must be non-null, since both are dereferenced without a check.
            var parentHierarchyIDs = ((IHierarchy)pageToCheck).ParentHierarchyIDs;

            var parentOfPotentialParentPage = HierarchyHelper.MakeOneElement(potentialParentPage);

            // First test: the potential parent's entry from HierarchyHelper.MakeOneElement appears
            // among pageToCheck's parent hierarchy IDs.
            if (parentHierarchyIDs.Contains(parentOfPotentialParentPage))
            {
                return true;
            }

            // Otherwise the potential parent still counts when its ID matches the inheritance root
            // page of pageToCheck's project folder.
            var inheritanceRootPage = InheritanceParentChildPageHelper.CheckGetInheritanceRootPage(pageToCheck.ProjectFolder);

            return inheritanceRootPage != null && inheritanceRootPage.ID == potentialParentPage.ID;
        }
    }
}
