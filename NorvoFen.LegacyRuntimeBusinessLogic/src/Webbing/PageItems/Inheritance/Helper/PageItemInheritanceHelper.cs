/*
 * Resolves the effective inheritance source of an item and collects the IDs of items that copy a
 * given item. It also gathers the items a page could inherit in a given area by walking up the
 * inheritance parents. The effective source is InheritedFromPageItemID when it is positive,
 * otherwise the item's own ID, so a root is its own source.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ralvenor.VoyagerLibrary.Data;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Inheritance.DataAccess;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper;

#endregion

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper
{
    /// <summary>
    /// Behandelt Operationen die einen Artikel betreffen der vererbt bzw. kopiert wird.
    /// </summary>
    public static class PageItemInheritanceHelper
    {
        /// <summary>
        /// Gibt die IDs aller PageItems zurück, die von dem PageItem erben. Die Liste enthält auch die ID des PageItems selbst.
        /// </summary>
        public static Int32[] GetPageItemIDsThatInheritFromItem(WebProject project, int pageItemID)
        {
            // No page filter and no cache information: copies are collected across the whole
            // PageItem table.
            DataTable dt = project.DataQuerier.ExecuteTable(
                String.Format(@"SELECT [ID]
                        FROM [PageItem]
                        WHERE [InheritedFromPageItemID]={0}", pageItemID));
            // The given ID is always first, so the result is never empty; for example, root 12
            // with copies 30 and 31 gives [12, 30, 31].
            List<int> list = new List<int> { pageItemID };

            if (dt != null)
            {
                list.AddRange(dt.Rows.Cast<DataRow>().Select(row => DBHelper.ReadFieldInteger(row["ID"])));
            }
            return list.ToArray();
        }

        public static WebPageItem GetEffectiveInheritedFromPageItem(WebPageItem pageItem)
        {
            int inheritFromPageItemID = GetEffectiveInheritedFromPageItemID(pageItem);
            // Reaching zero or below means the item has no source and is itself unsaved.
            if (inheritFromPageItemID <= 0)
            {
                return null;
            }
            // A root item is its own source, so it is returned without reloading.
            if (inheritFromPageItemID == pageItem.ID)
            {
                return pageItem;
            }
            return pageItem.WebProject.PageItemManager.GetPageItemByID(inheritFromPageItemID);
        }

        internal static int GetEffectiveInheritedFromPageItemID(WebPageItem pageItem)
        {
            // A copy with InheritedFromPageItemID 12 gives 12; a root with ID 12 and source 0 also
            // gives 12.
            int ret = pageItem.InheritedFromPageItemID > 0 ? pageItem.InheritedFromPageItemID : pageItem.ID;
            return ret;
        }

        internal static int GetEffectiveInheritedFromPageItemID(BeforePageItemInfo beforePageItemInfo)
        {
            // Same rule applied to the saved state before a change, so old and new states can be
            // compared.
            int ret = beforePageItemInfo.InheritedFromPageItemID > 0
                ? beforePageItemInfo.InheritedFromPageItemID
                : beforePageItemInfo.PageItemID;
            return ret;
        }

        /// <summary>
        /// Erhält die Artikel, die von der übergebenen Seite an einer Textdarstellung prinzipell geerbt werden können.
        /// </summary>
        public static WebPageItemCollection GetPossiblePageItemsToEntailFromOnPage(WebPage page, string areaName)
        {
            WebPageItemCollection result = new WebPageItemCollection();
            if (page != null)
            {
                // Despite its name, the array holds the source IDs of copies already on this page,
                // so parent items already copied here are skipped. The search starts at the parent
                // page, not the page itself.
                int[] ownPageItemIDs = new PageItemDataAccessHelper(page.WebProject).GetGhostPageItemsOnPage(page.ID).Select(x => x.InheritedFromPageItemID).ToArray();
                doGetPossiblePageItemsToEntailFromOnPage(result, ownPageItemIDs, InheritanceParentChildPageHelper.GetParentPage(page), areaName);
            }
            return result;
        }

        private static void doGetPossiblePageItemsToEntailFromOnPage(List<WebPageItem> result, int[] ownPageItemIDs, WebPage page, string areaName)
        {
            if (page != null)
            {
                PageItemDataAccessHelper pageItemDataAccessHelper = new PageItemDataAccessHelper(page.WebProject);
                // Considers only each ancestor's inheritance-related items, narrowed by area
                // below.
                WebPageItemCollection parentPageItems = pageItemDataAccessHelper.GetInheritanceRelatedArticlesOnPage(page.ID);
                foreach (WebPageItem pageItem in parentPageItems)
                {
                    // string.Equals is ordinal and case-sensitive, and two null area names count
                    // as equal.
                    if (string.Equals(pageItem.AreaName, areaName))
                    {
                        // Skips an ID already found on a closer ancestor, so the nearest page's
                        // instance is kept.
                        if (result.Find(x => (x.ID == pageItem.ID)) == null)
                        {
                            if (!ownPageItemIDs.Contains(pageItem.ID))
                            {
                                result.Add(pageItem);
                            }
                        }
                    }
                }
                // Climbs one parent at a time and stops when GetParentPage returns null, which
                // happens above the root page or for the root itself.
                doGetPossiblePageItemsToEntailFromOnPage(result, ownPageItemIDs, InheritanceParentChildPageHelper.GetParentPage(page), areaName);
            }
        }
    }
}
