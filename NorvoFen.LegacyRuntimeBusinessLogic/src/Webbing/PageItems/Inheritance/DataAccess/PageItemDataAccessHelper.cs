/*
 * Runs SQL against the PageItem table for one web project and turns the result rows into page
 * items through WebPageItemManager.CreateAndLoad. Every SQL statement here is limited to a single
 * page ID and passes a DataCacheInformation tagged "PageItem" to the project's DataQuerier. The
 * lookups find an item's copy on a page, root items that hand inheritance down, copy items, and
 * all inheritance-related items. A count tells whether copies exist, and an update points a page's
 * copies at a new root ID. The hierarchy check needs no query of its own: it combines the copy's
 * root page, found through PageDataAccessHelper, with the copy's own page.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

#endregion

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Inheritance.DataAccess
{
    internal sealed class PageItemDataAccessHelper
    {
        /// <summary>
        /// Supplies the DataQuerier for every query and is passed to each page item created from a
        /// row.
        /// </summary>
        private readonly WebProject _webProject;

        public PageItemDataAccessHelper(WebProject webProject)
        {
            _webProject = webProject;
        }

        public WebPageItem GetPageItemByInheritedFromIDOnPage(int inheritedFromPageItemID, int pageID)
        {
            // The OR matches the root item itself when it sits on this page, or a copy pointing to
            // it, so passing a root ID finds whichever of the two this page holds; only one row
            // becomes an item.
            DataRow row =
                _webProject.DataQuerier.ExecuteRow(
                    String.Format(@"SELECT * FROM [PageItem]
                    WHERE [PageID]={0}
                    AND ([ID]={1} OR [InheritedFromPageItemID]={1})", pageID, inheritedFromPageItemID),
                    new DataCacheInformation("PageItem")
                    );
            // No matching row yields null rather than an empty item.
            if (row != null)
            {
                return WebPageItemManager.CreateAndLoad(_webProject, row);
            }
            return null;
        }

        /// <summary>
        /// Returns the items on the page that pass inheritance down to child pages; a null table
        /// gives an empty collection, never null.
        /// </summary>
        public WebPageItemCollection GetAllRootInheritanceArticlesOnPage(int pageID)
        {
            DataTable dt = _webProject.DataQuerier.ExecuteTable(
                String.Format(@"SELECT *
                        FROM [PageItem] 
                        WHERE [PageID]={0}
                        AND [UseInheritanceToChildren] = $(true)", pageID)
                , new DataCacheInformation("PageItem"));
            WebPageItemCollection pageItems = new WebPageItemCollection();
            if (dt != null)
            {
                pageItems.AddRange(dt.Rows.Cast<DataRow>().Select(row => WebPageItemManager.CreateAndLoad(_webProject, row)));
            }
            return pageItems;
        }

        /// <summary>
        /// A copy ("ghost") is any item whose InheritedFromPageItemID is positive, so materialized
        /// items with 0 are excluded.
        /// </summary>
        public WebPageItemCollection GetGhostPageItemsOnPage(int pageID)
        {
            DataTable dt = _webProject.DataQuerier.ExecuteTable(
                String.Format(@"SELECT *
                        FROM [PageItem] 
                        WHERE [PageID]={0}
                        AND [InheritedFromPageItemID] > 0", pageID)
                , new DataCacheInformation("PageItem"));
            WebPageItemCollection pageItems = new WebPageItemCollection();
            if (dt != null)
            {
                pageItems.AddRange(dt.Rows.Cast<DataRow>().Select(row => WebPageItemManager.CreateAndLoad(_webProject, row)));
            }
            return pageItems;
        }

        /// <summary>
        /// Union of three cases: items inheriting from a parent, items handing down to children,
        /// and copies.
        /// </summary>
        public WebPageItemCollection GetInheritanceRelatedArticlesOnPage(int pageID)
        {
            DataTable dt = _webProject.DataQuerier.ExecuteTable(
                String.Format(@"SELECT *
                        FROM [PageItem] 
                        WHERE [PageID]={0}
                        AND 
                        (
                            [UseInheritanceFromParent] = $(true) OR
                            [UseInheritanceToChildren] = $(true) OR
                            [InheritedFromPageItemID] > 0
                        )", pageID)
                , new DataCacheInformation("PageItem"));
            WebPageItemCollection pageItems = new WebPageItemCollection();
            if (dt != null)
            {
                pageItems.AddRange(dt.Rows.Cast<DataRow>().Select(row => WebPageItemManager.CreateAndLoad(_webProject, row)));
            }
            return pageItems;
        }

        /// <summary>
        /// Bestätigt, ob auf dieser Seite kongruente Artikel verbunden sind, die von diesem Artikel eine physische Kopie erstellen.
        /// </summary>
        public bool HasGhostArticlesOnPage(WebPage page, int inheritedFromPageItemID)
        {
            // A null page returns false without querying; otherwise the COUNT is converted and any
            // value above zero means at least one copy of the given root lives on the page.
            if (page != null)
            {
                return ConvertHelper.ToInt32(
                    _webProject.DataQuerier.ExecuteValue(
                        String.Format(@"SELECT COUNT(*) FROM [PageItem]
                            WHERE [PageID]={0}
                            AND [InheritedFromPageItemID]={1}", page.ID, inheritedFromPageItemID)
                        , new DataCacheInformation("PageItem"))) > 0;
            }
            return false;
        }

        /// <summary>
        /// Verändert die ID des Artikels, von der die Kongruenzrelationen ausgehen.
        /// </summary>
        public void ChangeRootInheritanceID(int pageID, int previousPageItemID, int currentPageItemID)
        {
            // Repoints only this page's copies. For example, previous 12 and current 40 turn every
            // row on the page with InheritedFromPageItemID 12 into 40, and copies on other pages
            // keep 12.
            _webProject.DataQuerier.ExecuteNonQuery(
                String.Format(@"UPDATE [PageItem]
                    SET [InheritedFromPageItemID]={0}
                    WHERE [PageID]={1}
                    AND [InheritedFromPageItemID]={2}", currentPageItemID, pageID, previousPageItemID)
                , new DataCacheInformation("PageItem"));
        }

        public bool IsAssociatedRootArticleWithinHierarchy(WebPageItem pageItem)
        {
            // An unsaved item (ID zero or below) is rejected with the same exception as null.
            if (pageItem == null || pageItem.ID <= 0)
            {
                throw new ArgumentNullException("pageItem");
            }
            // Only copy items, real or unghosted, have a root to check against, so any other item
            // throws.
            if (!pageItem.IsRealGhostArticle && !pageItem.IsUnghostedGhostArticle)
            {
                throw new Exception();
            }
            // Finds the page that holds the root item the copy points to; no such page means the
            // copy is not linked into the hierarchy.
            WebPage rootInheritancePage = new PageDataAccessHelper(_webProject).GetPageForPageItem(pageItem.InheritedFromPageItemID);
            if (rootInheritancePage == null)
            {
                return false;
            }
            WebPage page = pageItem.Page;
            // The answer is whatever IsPageChildOfOtherPage reports for the copy's page against
            // the root's page.
            return PageDataAccessHelper.IsPageChildOfOtherPage(page, rootInheritancePage);
        }
    }
}
