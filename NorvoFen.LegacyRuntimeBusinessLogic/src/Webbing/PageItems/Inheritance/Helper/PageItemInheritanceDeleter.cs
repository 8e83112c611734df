#region

using System;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Inheritance.DataAccess;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;

#endregion

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper
{
    internal static class PageItemInheritanceDeleter
    {
        /// <param name="pageItem">Der zu löschende Artikel. Wenn es sich um einen Kopien-Artikel handelt, dann muss die
        /// Darstellung der Vererbung auf dieser Seite aufgebrochen werden (Artikel materialisieren).</param>
        public static void DeleteSubtreeGhostPageItemsIntelligent(WebPageItem pageItem)
        {
            int inheritFromPageItemID = PageItemInheritanceHelper.GetEffectiveInheritedFromPageItemID(pageItem);

            bool deleteSucceeded = doDeletePageItem(pageItem);
            // The walk stops when the article was materialized instead of deleted, because its
            // children were already pointed at it.
            if (!deleteSucceeded)
            {
                return;
            }
            WebPageCollection pages = InheritanceParentChildPageHelper.GetChildPages(pageItem.Page);
            foreach (WebPage page in pages)
            {
                doDeleteSubtreeGhostPageItemsIntelligent(page, inheritFromPageItemID);
            }
        }

        private static void doDeleteSubtreeGhostPageItemsIntelligent(WebPage page, int inheritFromPageItemID)
        {
            WebPageItem childPageItem = new PageItemDataAccessHelper(page.WebProject).GetPageItemByInheritedFromIDOnPage(inheritFromPageItemID, page.ID);

            // A page without a copy still lets the walk go on to its children, since
            // doDeletePageItem returns true for null.
            bool deleteSucceeded = doDeletePageItem(childPageItem);
            if (!deleteSucceeded)
            {
                return;
            }
            WebPageCollection childPages = InheritanceParentChildPageHelper.GetChildPages(page);
            foreach (WebPage childPage in childPages)
            {
                doDeleteSubtreeGhostPageItemsIntelligent(childPage, inheritFromPageItemID);
            }
        }

        /// <summary>
        /// Löscht einen Artikel aus der Seitenstruktur ohne jede hierarchischen Abhängiglichkeiten zu prüfen.
        /// </summary>
        /// <returns>Diese Methode gibt zurück, ob das Löschen fortgesetzt werden sollte. Falls 
        /// Hunderttausend Artikel gelöscht werden die alle auf Kopien von einem Root waren und somit der "Unmanage"-Code aufgerufen wird, dann
        /// ist es falsch die ganzen Kongruenzartikel abzufragen und in den Löschen-Strudel mit hineinzuziehen.</returns>
        private static bool doDeletePageItem(WebPageItem pageItem)
        {
            // Null means this page holds no copy; the walk carries on below it.
            if (pageItem == null)
            {
                // ist ok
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
            // Any article that is neither kind of copy ends the delete with an exception.
            throw new Exception();
        }

        /// <summary>
        /// Diese Methode ist in der Lage einen Kopien-Artikel in einen eigenständigen Artikel umzuwandeln.
        /// Darunterliegende Artikelkopien werden angepasst, so dass sie vom Artikel abstammen.
        /// Die Methode ist rekursiv.
        /// </summary>
        /// <param name="adjustRootInheritancePageItemID">Wenn es ein neuer Kopien-Artikel in einer bestehenden Artikelkopien-Strecke ist, dann muss diese ID von allen Kopien-Artikeln bearbeitet werden im darunterliegenden Bereich. Bei true wird das gemacht, werden die Inkongruenzartikel auch bearbeitet.</param>
        public static void MaterializeGhostArticleAndAdjustChildren(WebPageItem pageItem, bool adjustRootInheritancePageItemID)
        {
            int inheritFromPageItemIDBefore = pageItem.InheritedFromPageItemID;
            int pageItemIDBefore = pageItem.ID;

            // materialize 
            doMaterializePageItem(pageItem, adjustRootInheritancePageItemID);

            if (adjustRootInheritancePageItemID)
            {
                // adjust
                WebPageCollection pages = InheritanceParentChildPageHelper.GetChildPages(pageItem.Page);
                foreach (WebPage page in pages)
                {
                    adjustChildrenToNewRootArticleDoRecurse(inheritFromPageItemIDBefore, pageItemIDBefore, page);
                }
            }

            // copy content of POC (and children)
            PageItemInheritanceContentCopier.CopyContent(pageItem.Page, pageItem);
        }

        /// <summary>
        /// Methode rekursiv.
        /// </summary>
        private static void adjustChildrenToNewRootArticleDoRecurse(int oldInheritFromPageItemID, int newInheritFromPageItemID, WebPage page)
        {
            // When the old ID is 0 or equal to the new one there is nothing to repoint, and the
            // recursion stops at this page.
            if (oldInheritFromPageItemID != newInheritFromPageItemID && oldInheritFromPageItemID > 0) // nach Materialisierung hat man eine InheritedFromPageItemID = 0
            {
                PageItemDataAccessHelper pageItemDataAccessHelper = new PageItemDataAccessHelper(page.WebProject);

                WebPageItem childPageItem = pageItemDataAccessHelper.GetPageItemByInheritedFromIDOnPage(oldInheritFromPageItemID, page.ID);
                if (childPageItem != null)
                {
                    childPageItem.InheritedFromPageItemID = newInheritFromPageItemID;
                    childPageItem.Store();
                }

                // rekursiv
                WebPageCollection childPages = InheritanceParentChildPageHelper.GetChildPages(page);
                foreach (WebPage childPage in childPages)
                {
                    adjustChildrenToNewRootArticleDoRecurse(oldInheritFromPageItemID, newInheritFromPageItemID, childPage);
                }
            }
        }

        private static void doMaterializePageItem(WebPageItem pageItem, bool adjustRootInheritancePageItemID)
        {
            // Setting the ID to 0 turns the article into a root of its own. With false, the link
            // to the old source stays in place.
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
