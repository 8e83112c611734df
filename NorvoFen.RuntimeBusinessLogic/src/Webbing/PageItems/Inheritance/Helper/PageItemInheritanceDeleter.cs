/*
 * Removes ghost copies of an inherited article through the inheritance page tree, and turns
 * unghosted copies into new root articles. Deletion starts at one item, then walks child pages
 * recursively looking for the copy that belongs to the same root ID. A real ghost is deleted and
 * the walk continues below it. An unghosted ghost is materialized instead, which stops the walk on
 * that branch because its descendants are re-pointed to it. Materializing writes the item's flags,
 * moves matching items on descendant pages to the new root ID, and then calls
 * PageItemInheritanceContentCopier.CopyContent.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Inheritance.DataAccess;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper
{
    internal static class PageItemInheritanceDeleter
    {
        public static void DeleteSubtreeGhostPageItemsIntelligent(WebPageItem pageItem)
        {
            // The root ID is taken before the item is touched, because deleting or materializing
            // the item would change what it reports.
            int inheritFromPageItemID = PageItemInheritanceHelper.GetEffectiveInheritedFromPageItemID(pageItem);

            // The starting item must be a real or unghosted ghost; a root article makes
            // doDeletePageItem throw.
            bool correct = doDeletePageItem(pageItem);
            if (!correct)
            {
                return;
            }

            WebPageCollection children = InheritanceParentChildPageHelper.GetChildPages(pageItem.Page);
            foreach (WebPage childPage in children)
            {
                doDeleteSubtreeGhostPageItemsIntelligent(childPage, inheritFromPageItemID);
            }
        }

        private static void doDeleteSubtreeGhostPageItemsIntelligent(WebPage page, int inheritFromPageItemID)
        {
            PageItemDataAccessHelper dataAccess = new PageItemDataAccessHelper(page.WebProject);
            // Matches either the root item itself or a copy that inherits from it on this page.
            WebPageItem pageItem = dataAccess.GetPageItemByInheritedFromIDOnPage(inheritFromPageItemID, page.ID);

            bool correct = doDeletePageItem(pageItem);
            if (!correct)
            {
                return;
            }

            WebPageCollection children = InheritanceParentChildPageHelper.GetChildPages(page);
            foreach (WebPage childPage in children)
            {
                doDeleteSubtreeGhostPageItemsIntelligent(childPage, inheritFromPageItemID);
            }
        }

        /// <summary>
        /// Returns whether the walk should go on below the item's page. A null item (no copy on
        /// that page) continues, a real ghost is deleted and continues, an unghosted ghost is
        /// materialized and stops the branch, and any other item raises a plain Exception.
        /// </summary>
        private static bool doDeletePageItem(WebPageItem pageItem)
        {
            if (pageItem == null)
            {
                return true;
            }

            if (pageItem.IsRealGhostArticle)
            {
                pageItem.Delete();
                return true;
            }

            if (pageItem.IsUnghostedGhostArticle)
            {
                MaterializeGhostArticleAndAdjustChildren(pageItem, true);
                return false;
            }

            throw new Exception();
        }

        /// <summary>
        /// Turns a ghost item into an item that passes content to children instead of taking it
        /// from a parent. When adjustRootInheritancePageItemID is true, it also clears the item's
        /// own root link and moves descendant copies of the old root to this item. Old and new IDs
        /// are read first because doMaterializePageItem zeroes InheritedFromPageItemID. Example: an
        /// item with ID 25 inheriting from 10 ends with InheritedFromPageItemID 0, and child-page
        /// copies of 10 are switched to 25.
        /// </summary>
        public static void MaterializeGhostArticleAndAdjustChildren(WebPageItem pageItem, bool adjustRootInheritancePageItemID)
        {
            int oldInheritFromPageItemID = pageItem.InheritedFromPageItemID;
            int newInheritFromPageItemID = pageItem.ID;
            doMaterializePageItem(pageItem, adjustRootInheritancePageItemID);

            if (adjustRootInheritancePageItemID)
            {
                WebPageCollection children = InheritanceParentChildPageHelper.GetChildPages(pageItem.Page);
                foreach (WebPage childPage in children)
                {
                    adjustChildrenToNewRootArticleDoRecurse(oldInheritFromPageItemID, newInheritFromPageItemID, childPage);
                }
            }

            PageItemInheritanceContentCopier.CopyContent(pageItem.Page, pageItem);
        }

        /// <summary>
        /// Walks child pages recursively, setting the matching copy of the old root to the new root
        /// ID and storing it. The walk continues into children even when a page has no match. It
        /// does nothing when the two IDs are equal or the old ID is zero or less.
        /// </summary>
        private static void adjustChildrenToNewRootArticleDoRecurse(int oldInheritFromPageItemID,
             int newInheritFromPageItemID,
            WebPage page)
        {
            if (oldInheritFromPageItemID != newInheritFromPageItemID)
            {
                if (oldInheritFromPageItemID > 0)
                {
                    PageItemDataAccessHelper dataAccess = new PageItemDataAccessHelper(page.WebProject);
                    WebPageItem pageItem = dataAccess.GetPageItemByInheritedFromIDOnPage(oldInheritFromPageItemID, page.ID);
                    if (pageItem != null)
                    {
                        pageItem.InheritedFromPageItemID = newInheritFromPageItemID;
                        pageItem.Store();
                    }

                    WebPageCollection children = InheritanceParentChildPageHelper.GetChildPages(page);
                    foreach (WebPage childPage in children)
                    {
                        adjustChildrenToNewRootArticleDoRecurse(oldInheritFromPageItemID, newInheritFromPageItemID, childPage);
                    }
                }
            }
        }

        /// <summary>
        /// Without adjustment the item keeps its InheritedFromPageItemID while its flags are
        /// switched; all changes are saved by one Store call.
        /// </summary>
        private static void doMaterializePageItem(WebPageItem pageItem, bool adjustRootInheritancePageItemID)
        {
            if (adjustRootInheritancePageItemID)
            {
                pageItem.InheritedFromPageItemID = 0;
            }
            pageItem.UseInheritanceFromParent = false;
            pageItem.UseInheritanceToChildren = true;
            pageItem.Store();
        }
    }
}
