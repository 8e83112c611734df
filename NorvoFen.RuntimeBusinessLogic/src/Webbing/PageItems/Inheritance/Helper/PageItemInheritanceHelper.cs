/*
 * Helpers for working out which root article an item belongs to and which ancestor articles a page
 * could inherit. The effective root ID of an item is its InheritedFromPageItemID when that is
 * above zero, otherwise its own ID. The candidate search climbs the inheritance tree from the
 * page's parent through InheritanceParentChildPageHelper.GetParentPage until that returns null. It
 * collects matching items from each ancestor, nearest page first, and leaves out duplicates and
 * roots already copied onto the starting page.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ralvenor.VoyagerLibrary.Data;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Inheritance.DataAccess;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper
{
    public static class PageItemInheritanceHelper
    {
        /// <summary>
        /// Returns the given ID first, followed by the IDs of all items in the project that inherit
        /// from it, on any page. Example: item 7 with inheritors 12 and 15 gives [7, 12, 15]; with
        /// no table the result is just [7]. Unlike PageItemDataAccessHelper, no cache information
        /// is passed.
        /// </summary>
        public static int[] GetPageItemIDsThatInheritFromItem(WebProject project, int pageItemID)
        {
            string query = string.Format(@"SELECT [ID]
                        FROM [PageItem]
                        WHERE [InheritedFromPageItemID]={0}",
                            pageItemID);

            DataTable table = project.DataQuerier.ExecuteTable(query);

            List<int> resultIDs = new List<int>(){pageItemID};
            if (table != null)
            {
                resultIDs.AddRange((from DataRow row in 
                              table.Rows
                                    select DBHelper.ReadFieldInteger(row["ID"])));
            }

            return resultIDs.ToArray();
        }

        /// <summary>
        /// Returns null when the effective ID is zero or less, the item itself when it is its own
        /// root, and otherwise the root loaded through the project's PageItemManager.
        /// </summary>
        public static WebPageItem GetEffectiveInheritedFromPageItem(WebPageItem pageItem)
        {
            int inheritedFrompageItemID = GetEffectiveInheritedFromPageItemID(pageItem);
            if (inheritedFrompageItemID <= 0)
            {
                return null;
            }
            if (inheritedFrompageItemID == pageItem.ID)
            {
                return pageItem;
            }
            return pageItem.WebProject.PageItemManager.GetPageItemByID(inheritedFrompageItemID);
        }

        internal static int GetEffectiveInheritedFromPageItemID(WebPageItem pageItem)
        {
            // Example: an item with ID 42 and InheritedFromPageItemID 0 gives 42, and one
            // inheriting from 10 gives 10.
            int inheritedFrompageItemID = pageItem.InheritedFromPageItemID > 0 ? 
                pageItem.InheritedFromPageItemID : pageItem.ID;
            return inheritedFrompageItemID;
        }

        internal static int GetEffectiveInheritedFromPageItemID(BeforePageItemInfo beforePageItemInfo)
        {
            // Same rule as the WebPageItem overload, using the recorded PageItemID when no root ID
            // above zero is recorded.
            int inheritedFrompageItemID = beforePageItemInfo.InheritedFromPageItemID > 0 ?
                beforePageItemInfo.InheritedFromPageItemID : beforePageItemInfo.PageItemID;
            return inheritedFrompageItemID;
        }

        /// <summary>
        /// Lists ancestor items in the given area that the page could inherit from; a null page
        /// gives an empty collection. The search starts at the parent, not the page itself.
        /// </summary>
        public static WebPageItemCollection GetPossiblePageItemsToEntailFromOnPage(WebPage page,
            string areaName)
        {
            WebPageItemCollection result = new WebPageItemCollection();
            if (page != null)
            {
                PageItemDataAccessHelper dataAccess = new PageItemDataAccessHelper(page.WebProject);
                // These are the root IDs already copied onto this page; they are excluded from the
                // candidates.
                int[] ownPageItemIDs = dataAccess.GetGhostPageItemsOnPage(page.ID).Select(x => x.InheritedFromPageItemID).ToArray();
                doGetPossiblePageItemsToEntailFromOnPage(result, ownPageItemIDs, InheritanceParentChildPageHelper.GetParentPage(page), areaName);
            }
            return result;
        }

        private static void doGetPossiblePageItemsToEntailFromOnPage(List<WebPageItem> result,
             int[] ownPageItemIDs,
            WebPage page,
            string areaName)
        {
            if (page != null)
            {
                PageItemDataAccessHelper dataAccess = new PageItemDataAccessHelper(page.WebProject);
                WebPageItemCollection resultsOfPage = dataAccess.GetInheritanceRelatedArticlesOnPage(page.ID);
                foreach (WebPageItem pageItem in resultsOfPage)
                {
                    // Area names are compared with string.Equals, so case matters, and a null area
                    // matches only items whose area is null.
                    if (string.Equals(pageItem.AreaName, areaName))
                    {
                        if (result.Find(x => x.ID == pageItem.ID) == null)
                        {
                            if (!ownPageItemIDs.Contains(pageItem.ID))
                            {
                                result.Add(pageItem);
                            }
                        }
                    }
                }

                // Recursion climbs one page per call and stops when GetParentPage returns null,
                // which happens at the inheritance root.
                doGetPossiblePageItemsToEntailFromOnPage(result, ownPageItemIDs, InheritanceParentChildPageHelper.GetParentPage(page), areaName);
            }
        }
    }
}
