/*
 * Runs SQL against the PageItem table of one web project to find, count and re-point the items
 * that take part in article inheritance on a page. Each query here is built with string.Format
 * from integer IDs and run through the project's DataQuerier, with cache information naming the
 * PageItem table. Rows become WebPageItem objects through WebPageItemManager.CreateAndLoad. The
 * collection readers return an empty collection when the querier yields no table, and the
 * single-row lookup returns null when nothing matches. The hierarchy check uses
 * PageDataAccessHelper to test whether a ghost item's page lies below the page of its root item.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Inheritance.DataAccess
{
    internal sealed class PageItemDataAccessHelper
    {
        /// <summary>
        /// The project whose DataQuerier runs every query and which is passed to each loaded item;
        /// set once in the constructor.
        /// </summary>
        private readonly WebProject _webProject = null;

        public PageItemDataAccessHelper(WebProject webProject)
        {
            _webProject = webProject;
        }

        /// <summary>
        /// Finds the item on a page that stands for a given root item: either the root itself (its
        /// ID matches) or a ghost of it (its InheritedFromPageItemID matches). Only one row is
        /// taken even if several match.
        /// </summary>
        public WebPageItem GetPageItemByInheritedFromIDOnPage(int inheritedFromPageItemID, int pageID)
        {
            string query = string.Format(@"SELECT * FROM [PageItem]
                    WHERE [PageID]={0}
                    AND ([ID]={1} OR [InheritedFromPageItemID]={1})",
                pageID,
                inheritedFromPageItemID);

            // Cache information names the PageItem table, as in every other query in this class.
            DataRow row = _webProject.DataQuerier.ExecuteRow(query, new DataCacheInformation(new[] { "PageItem" }));
            if (row != null)
            {
                return WebPageItemManager.CreateAndLoad(_webProject, row);
            }
            return null;
        }

        /// <summary>
        /// Loads the items on a page whose UseInheritanceToChildren flag is set, so they pass their
        /// content down to child pages.
        /// </summary>
        public WebPageItemCollection GetAllRootInheritanceArticlesOnPage(int pageID)
        {
            string query = string.Format(@"SELECT *
                        FROM [PageItem] 
                        WHERE [PageID]={0}
                        AND [UseInheritanceToChildren] = $(true)",
                pageID);

            DataTable table = _webProject.DataQuerier.ExecuteTable(query, new DataCacheInformation(new[] { "PageItem" }));
            
            WebPageItemCollection pageItems = new WebPageItemCollection();
            if (table != null)
            {
                pageItems.AddRange(from DataRow row in
                            table.Rows
                            select WebPageItemManager.CreateAndLoad(_webProject, row));
            }

            return pageItems;
        }

        /// <summary>
        /// Loads every item on the page that inherits from another item, meaning any row with an
        /// InheritedFromPageItemID above zero.
        /// </summary>
        public WebPageItemCollection GetGhostPageItemsOnPage(int pageID)
        {
            string query = string.Format(@"SELECT *
                        FROM [PageItem] 
                        WHERE [PageID]={0}
                        AND [InheritedFromPageItemID] > 0",
                pageID);

            DataTable table = _webProject.DataQuerier.ExecuteTable(query, new DataCacheInformation(new[] { "PageItem" }));

            WebPageItemCollection pageItems = new WebPageItemCollection();
            if (table != null)
            {
                pageItems.AddRange(from DataRow row in
                            table.Rows
                                   select WebPageItemManager.CreateAndLoad(_webProject, row));
            }

            return pageItems;
        }

        /// <summary>
        /// Loads items that inherit from a parent, pass content to children, or point at a root
        /// item; one row meeting several conditions appears once.
        /// </summary>
        public WebPageItemCollection GetInheritanceRelatedArticlesOnPage(int pageID)
        {
            string query = string.Format(@"SELECT *
                        FROM [PageItem] 
                        WHERE [PageID]={0}
                        AND 
                        (
                            [UseInheritanceFromParent] = $(true) OR
                            [UseInheritanceToChildren] = $(true) OR
                            [InheritedFromPageItemID] > 0
                        )",
                pageID);

            DataTable table = _webProject.DataQuerier.ExecuteTable(query, new DataCacheInformation(new[] { "PageItem" }));

            WebPageItemCollection pageItems = new WebPageItemCollection();
            if (table != null)
            {
                pageItems.AddRange(from DataRow row in
                            table.Rows
                                   select WebPageItemManager.CreateAndLoad(_webProject, row));
            }

            return pageItems;
        }

        /// <summary>
        /// Counts rows on the page that inherit from the given root item and reports whether there
        /// is at least one; a null page gives false without querying.
        /// </summary>
        public bool HasGhostArticlesOnPage(WebPage page, int inheritedFromPageItemID)
        {
            if (page != null)
            {
                string query = string.Format(@"SELECT COUNT(*) FROM [PageItem]
                            WHERE [PageID]={0}
                            AND [InheritedFromPageItemID]={1}",
                    page.ID,
                    inheritedFromPageItemID);

                int value = ConvertHelper.ToInt32(_webProject.DataQuerier.ExecuteValue(query, new DataCacheInformation(new[] { "PageItem" })));
                return value > 0;
            }
            return false;
        }

        /// <summary>
        /// Re-points, in one statement, every item on the page that inherited from
        /// previousPageItemID so it inherits from currentPageItemID instead. For example, with
        /// previous 10 and current 25, rows on that page holding 10 end up holding 25; rows on
        /// other pages stay unchanged.
        /// </summary>
        public void ChangeRootInheritanceID(int pageID, int previousPageItemID, int currentPageItemID)
        {
            string query = string.Format(@"UPDATE [PageItem]
                    SET [InheritedFromPageItemID]={0}
                    WHERE [PageID]={1}
                    AND [InheritedFromPageItemID]={2}",
            currentPageItemID, 
            pageID,
            previousPageItemID);

            _webProject.DataQuerier.ExecuteNonQuery(query, new DataCacheInformation(new[] { "PageItem" }));
        }

        /// <summary>
        /// Tells whether the page of a ghost item lies below the page that holds the item it
        /// inherits from, as judged by PageDataAccessHelper.IsPageChildOfOtherPage.
        /// </summary>
        public bool IsAssociatedRootArticleWithinHierarchy(WebPageItem pageItem)
        {
            if (pageItem == null ||
                pageItem.ID <= 0)
            {
                // An item with an ID of zero or less is rejected with the same
                // ArgumentNullException as a null item.
                throw new ArgumentNullException("pageItem");
            }

            // Only real or unghosted ghost articles are accepted; any other item raises a plain
            // Exception.
            if (!pageItem.IsRealGhostArticle &&
                !pageItem.IsUnghostedGhostArticle)
            {
                throw new Exception();
            }

            PageDataAccessHelper pageAccess = new PageDataAccessHelper(_webProject);
            // The page is looked up from the root item's ID, not from the ghost's own ID; when no
            // page is found the answer is false.
            WebPage inheritFromPage = pageAccess.GetPageForPageItem(pageItem.InheritedFromPageItemID);

            if (inheritFromPage == null)
            {
                return false;
            }

            WebPage itemPage = pageItem.Page;
            return PageDataAccessHelper.IsPageChildOfOtherPage(itemPage, inheritFromPage);
        }
    }
}
