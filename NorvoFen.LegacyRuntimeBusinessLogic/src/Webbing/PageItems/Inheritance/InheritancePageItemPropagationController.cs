/*
 * Keeps the inherited copies of a page item in step with their source across the page tree when
 * that item is stored or deleted. PropagateStore compares the state captured before the save
 * (BeforePageItemInfo) with the saved WebPageItem and picks exactly one case, testing them in a
 * fixed order so that the first match wins; PropagateDeletion reuses the removal case. Each case
 * walks child pages depth-first through InheritanceParentChildPageHelper, finds the item on each
 * page by its inherited-from ID, and then copies content, deletes, or sets activity. In every case
 * that looks items up, an unghosted ghost article ends the walk down its branch. Combinations that
 * the tests do not allow raise InheritanceException.
 */
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBase.ThreadPooling;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Inheritance.DataAccess;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Inheritance
{
   /// <summary>
   /// Each lookup goes through _webProject, which finds pages by ID and backs a new
   /// PageItemDataAccessHelper per page. Both fields are readonly, so no state carries over from
   /// one propagation to the next.
   /// </summary>
   internal sealed class InheritancePageItemPropagationController
   {
      private readonly ThreadPoolManager _threadPoolManager;
      private readonly WebProject _webProject;


      ////--------------
      ////--------------
      /// <summary>
      /// Konstruktor
      /// </summary>
      public InheritancePageItemPropagationController(ThreadPoolManager threadPoolManager, WebProject webProject)
      {
         _threadPoolManager = threadPoolManager;
         _webProject = webProject;
      }

      /// <summary>
      /// Only a deleted item that heads an inheritance chain (entail root) or is an unghosted ghost
      /// has copies to clean up. For those, the removal walk runs with
      /// adjustRootInheritancePageItemID set to true, and any other deletion propagates nothing.
      /// </summary>
      public void PropagateDeletion(BeforePageItemInfo beforePageItemInfo)
      {
         if (beforePageItemInfo.IsEntailRootArticle || beforePageItemInfo.IsUnghostedGhostArticle)
         {
            propagateStoreCase02(beforePageItemInfo, true);
         }
      }

      /// <summary>
      /// When beforePageItemInfo is null or isNew is true, every test from the second one onward
      /// fails because it needs earlier state. Such an item therefore either gets case01, or hits
      /// the FromParent throw, or falls through to UnexpectedOperation.
      /// </summary>
      public void PropagateStore(BeforePageItemInfo beforePageItemInfo, WebPageItem pageItem, bool isNew)
      {
         if (beforePageItemInfo == null || isNew)
         {
            // A new item that inherits to its children is copied onto every descendant page.
            if (pageItem.UseInheritanceToChildren)
            {
               propagateStoreCase01(pageItem);
               return;
            }
         }

         // Inheritance to children was switched off, so the copies below the recorded page are
         // removed without adjusting the root inheritance page item ID.
         if (beforePageItemInfo != null && !isNew && beforePageItemInfo.UseInheritanceToChildren && !pageItem.UseInheritanceToChildren)
         {
            propagateStoreCase02(beforePageItemInfo, false);
            return;
         }

         // Inheritance to children was switched on for an existing item, so it is handled exactly
         // like a new one.
         if (beforePageItemInfo != null && !isNew && !beforePageItemInfo.UseInheritanceToChildren && pageItem.UseInheritanceToChildren)
         {
            propagateStoreCase03(pageItem);
            return;
         }

         // The item moved to another page while inheriting. Copies below the old page are removed,
         // with the root ID adjusted, and fresh ones are made below the new page. This test comes
         // before the activity tests, so a move that also changes IsActive is treated only as a
         // move.
         if (beforePageItemInfo != null && !isNew && beforePageItemInfo.UseInheritanceToChildren && pageItem.UseInheritanceToChildren &&
             beforePageItemInfo.PageID != pageItem.PageID)
         {
            propagateStoreCase02(beforePageItemInfo, true);
            propagateStoreCase01(pageItem);
            return;
         }

         // The item was deactivated on the same page while inheriting, so the real ghost copies
         // below it are set inactive.
         if (beforePageItemInfo != null && !isNew && beforePageItemInfo.UseInheritanceToChildren && pageItem.UseInheritanceToChildren &&
             beforePageItemInfo.IsActive && !pageItem.IsActive)
         {
            propagateStoreCase09And10(beforePageItemInfo, false);
            return;
         }

         // This is the reverse case: the item was reactivated, so the copies below it are set
         // active again.
         if (beforePageItemInfo != null && !isNew && beforePageItemInfo.UseInheritanceToChildren && pageItem.UseInheritanceToChildren &&
             !beforePageItemInfo.IsActive && pageItem.IsActive)
         {
            propagateStoreCase09And10(beforePageItemInfo, true);
            return;
         }

         // The item stopped inheriting from its parent but keeps the same source ID, so the real
         // ghost copies below it take over this item's content.
         if (beforePageItemInfo != null && !isNew && beforePageItemInfo.UseInheritanceFromParent && !pageItem.UseInheritanceFromParent &&
             beforePageItemInfo.InheritedFromPageItemID == pageItem.InheritedFromPageItemID)
         {
            propagateStoreCase13(pageItem);
            return;
         }

         // The item resumed inheriting from its parent with the same source ID, so its content is
         // pulled back from the nearest ancestor copy.
         if (beforePageItemInfo != null && !isNew && !beforePageItemInfo.UseInheritanceFromParent && pageItem.UseInheritanceFromParent &&
             beforePageItemInfo.InheritedFromPageItemID == pageItem.InheritedFromPageItemID)
         {
            propagateStoreCase15(pageItem);
            return;
         }

         // Any remaining save of an existing item that inherits to children reaches here; it
         // stayed on the same page, did not change IsActive, and had the flag before as well. Its
         // content is pushed down to the real ghost copies.
         if (beforePageItemInfo != null && !isNew && pageItem.UseInheritanceToChildren)
         {
            propagateStoreCase14(pageItem);
            return;
         }

         // An item that inherits from its parent may not be moved to another page.
         if (beforePageItemInfo != null && !isNew && beforePageItemInfo.UseInheritanceFromParent && pageItem.UseInheritanceFromParent &&
             beforePageItemInfo.PageID != pageItem.PageID)
         {
            throw new InheritanceException(InheritanceException.InheritanceExceptionType.OperationNotAllowed);
         }

         if (beforePageItemInfo == null || isNew)
         {
            // A new item may not be saved already marked as inheriting from a parent.
            if (pageItem.UseInheritanceFromParent)
            {
               throw new InheritanceException(InheritanceException.InheritanceExceptionType.OperationNotAllowed);
            }
         }

         // An item that inherits from its parent cannot change IsActive on its own.
         if (beforePageItemInfo != null && !isNew && pageItem.UseInheritanceFromParent && beforePageItemInfo.IsActive != pageItem.IsActive)
         {
            throw new InheritanceException(InheritanceException.InheritanceExceptionType.OperationNotAllowed);
         }

         // Combinations not matched above end here. For example, an item that stops inheriting
         // from its parent while also changing InheritedFromPageItemID matches none of the tests.
         throw new InheritanceException(InheritanceException.InheritanceExceptionType.UnexpectedOperation);
      }


      ////--------------
      ////--------------
      private void propagateStoreCase01(WebPageItem pageItem)
      {
         // The walk starts at the children of the item's own page, so the source page itself
         // receives no copy.
         WebPage page = pageItem.Page;
         WebPageCollection pages = InheritanceParentChildPageHelper.GetChildPages(page);
         foreach (WebPage childPage in pages)
         {
            propagateStoreCase01DoRecurse(childPage,
                                          pageItem);
         }
      }

      /// <summary>
      /// The item is copied onto this page before descending, so every page in the subtree receives
      /// it. No lookup or ghost check is made first.
      /// </summary>
      private static void propagateStoreCase01DoRecurse(WebPage page, WebPageItem pageItem)
      {
         PageItemInheritanceContentCopier.CopyContent(page,
                                                      pageItem);

         WebPageCollection pages = InheritanceParentChildPageHelper.GetChildPages(page);
         foreach (WebPage childPage in pages)
         {
            propagateStoreCase01DoRecurse(childPage,
                                          pageItem);
         }
      }

      /// <summary>
      /// The walk starts from the page recorded before the save, not from the item's current page.
      /// That way the old copies are still found after a move or a deletion.
      /// </summary>
      private void propagateStoreCase02(BeforePageItemInfo beforePageItemInfo, bool adjustRootInheritancePageItemID)
      {
         WebPage beforePage = _webProject.PageManager.GetPageByID(beforePageItemInfo.PageID);

         WebPageCollection pages = InheritanceParentChildPageHelper.GetChildPages(beforePage);
         foreach (WebPage childPage in pages)
         {
            propagateStoreCase02DoRecurse(childPage,
                                          beforePageItemInfo,
                                          adjustRootInheritancePageItemID);
         }
      }

      private void propagateStoreCase02DoRecurse(WebPage page,
                                                 BeforePageItemInfo beforePageItemInfo,
                                                 bool adjustRootInheritancePageItemID)
      {
         // The effective inherited-from ID identifies this item's copies on other pages. It is
         // derived from the same before info on every page.
         int inheritedFromPageItemID = PageItemInheritanceHelper.GetEffectiveInheritedFromPageItemID(beforePageItemInfo);
         PageItemDataAccessHelper dataAccessHelper = new PageItemDataAccessHelper(_webProject);

         // A null result means this page holds no copy, and the walk continues on to its children.
         WebPageItem pageItem2 = dataAccessHelper.GetPageItemByInheritedFromIDOnPage(inheritedFromPageItemID,
                                                                                     page.ID);
         if (pageItem2 != null)
         {
            // A real ghost is deleted, and its own children are still visited.
            if (pageItem2.IsRealGhostArticle)
            {
               pageItem2.Delete();
            }
            else
            {
               if (pageItem2.IsUnghostedGhostArticle)
               {
                  // An unghosted ghost is materialized instead of deleted, with the adjust flag
                  // passed on. This walk does not descend below it.
                  PageItemInheritanceDeleter.MaterializeGhostArticleAndAdjustChildren(pageItem2,
                                                                                      adjustRootInheritancePageItemID);
                  return;
               }
            }
         }

         // This point is reached for pages without a copy, after deleting a real ghost, and for
         // items that are neither kind of ghost.
         WebPageCollection childPages = InheritanceParentChildPageHelper.GetChildPages(page);
         foreach (WebPage childPage in childPages)
         {
            propagateStoreCase02DoRecurse(childPage,
                                          beforePageItemInfo,
                                          adjustRootInheritancePageItemID);
         }
      }

      private void propagateStoreCase03(WebPageItem pageItem)
      {
         propagateStoreCase01(pageItem);
      }

      /// <summary>
      /// The deactivation and reactivation cases share one walk, and setIsActive carries the new
      /// value down. The walk starts from the recorded page, which the case tests guarantee equals
      /// the current one.
      /// </summary>
      private void propagateStoreCase09And10(BeforePageItemInfo beforePageItemInfo, bool setIsActive)
      {
         WebPage beforePage = _webProject.PageManager.GetPageByID(beforePageItemInfo.PageID);

         WebPageCollection pages = InheritanceParentChildPageHelper.GetChildPages(beforePage);
         foreach (WebPage childPage in pages)
         {
            propagateStoreCase09And10DoRecurse(childPage,
                                               beforePageItemInfo,
                                               setIsActive);
         }
      }

      private void propagateStoreCase09And10DoRecurse(WebPage page,
                                                      BeforePageItemInfo beforePageItemInfo,
                                                      bool setIsActive)
      {
         int inheritedFromPageItemID = PageItemInheritanceHelper.GetEffectiveInheritedFromPageItemID(beforePageItemInfo);
         PageItemDataAccessHelper dataAccessHelper = new PageItemDataAccessHelper(_webProject);

         WebPageItem pageItem2 = dataAccessHelper.GetPageItemByInheritedFromIDOnPage(inheritedFromPageItemID,
                                                                                     page.ID);
         if (pageItem2 != null)
         {
            if (pageItem2.IsRealGhostArticle)
            {
               // Only real ghosts follow the source's activity, and each one is stored as soon as
               // it changes.
               pageItem2.IsActive = setIsActive;
               pageItem2.Store();
            }
            else
            {
               // An unghosted ghost keeps its own activity, and the pages below it are not
               // visited.
               if (pageItem2.IsUnghostedGhostArticle)
               {
                  return;
               }
            }
         }

         WebPageCollection childPages = InheritanceParentChildPageHelper.GetChildPages(page);
         foreach (WebPage childPage in childPages)
         {
            propagateStoreCase09And10DoRecurse(childPage,
                                               beforePageItemInfo,
                                               setIsActive);
         }
      }

      private void propagateStoreCase13(WebPageItem pageItem)
      {
         WebPage page = pageItem.Page;
         WebPageCollection pages = InheritanceParentChildPageHelper.GetChildPages(page);
         foreach (WebPage childPage in pages)
         {
            propagateStoreCase13DoRecurse(childPage,
                                          pageItem);
         }
      }

      /// <summary>
      /// This walk matches on pageItem.InheritedFromPageItemID directly, not on the effective ID
      /// that the other walks compute.
      /// </summary>
      private void propagateStoreCase13DoRecurse(WebPage page, WebPageItem pageItem)
      {
         PageItemDataAccessHelper dataAccessHelper = new PageItemDataAccessHelper(_webProject);
         WebPageItem pageItem2 = dataAccessHelper.GetPageItemByInheritedFromIDOnPage(pageItem.InheritedFromPageItemID,
                                                                                     page.ID);

         if (pageItem2 != null)
         {
            // Recursion happens only below a real ghost. A page with no copy, or with a copy that
            // is not a real ghost, ends this branch.
            if (pageItem2.IsRealGhostArticle)
            {
               PageItemInheritanceContentCopier.CopyContent(pageItem2,
                                                            pageItem);

               WebPageCollection childPages = InheritanceParentChildPageHelper.GetChildPages(page);
               foreach (WebPage childPage in childPages)
               {
                  propagateStoreCase13DoRecurse(childPage,
                                                pageItem);
               }
            }
         }
      }

      private void propagateStoreCase14(WebPageItem pageItem)
      {
         WebPage page = pageItem.Page;
         WebPageCollection pages = InheritanceParentChildPageHelper.GetChildPages(page);
         foreach (WebPage childPage in pages)
         {
            propagateStoreCase14DoRecurse(childPage,
                                          pageItem);
         }
      }

      /// <summary>
      /// Because the item's own page is skipped, the saved item never copies onto itself.
      /// </summary>
      private void propagateStoreCase14DoRecurse(WebPage page, WebPageItem pageItem)
      {
         int inheritedFromPageItemID = PageItemInheritanceHelper.GetEffectiveInheritedFromPageItemID(pageItem);
         PageItemDataAccessHelper dataAccessHelper = new PageItemDataAccessHelper(_webProject);

         WebPageItem pageItem2 = dataAccessHelper.GetPageItemByInheritedFromIDOnPage(inheritedFromPageItemID,
                                                                                     page.ID);
         if (pageItem2 != null)
         {
            // A real ghost receives the saved content, and the walk then continues below it.
            if (pageItem2.IsRealGhostArticle)
            {
               PageItemInheritanceContentCopier.CopyContent(pageItem2,
                                                            pageItem);
            }
            else
            {
               // An unghosted ghost keeps its own content and blocks propagation into its subtree.
               if (pageItem2.IsUnghostedGhostArticle)
               {
                  return;
               }
            }
         }

         // Pages without a copy, and items that are neither kind of ghost, are passed through so
         // that deeper copies still update.
         WebPageCollection childPages = InheritanceParentChildPageHelper.GetChildPages(page);
         foreach (WebPage childPage in childPages)
         {
            propagateStoreCase14DoRecurse(childPage,
                                          pageItem);
         }
      }

      private void propagateStoreCase15(WebPageItem pageItem)
      {
         // The search climbs from the parent page upward and stops at the first page holding an
         // item with this effective ID. For example, with pages A > B > C and the item on C, B is
         // checked before A. If A has no parent, the loop ends once A has been checked.
         int inheritedFromPageItemID = PageItemInheritanceHelper.GetEffectiveInheritedFromPageItemID(pageItem);

         WebPageItem resultPageItem = null;
         WebPage parentPage = InheritanceParentChildPageHelper.GetParentPage(pageItem.Page);
         while (parentPage != null)
         {
            PageItemDataAccessHelper dataAccessHelper = new PageItemDataAccessHelper(_webProject);
            WebPageItem pageItem2 = dataAccessHelper.GetPageItemByInheritedFromIDOnPage(inheritedFromPageItemID,
                                                                                        parentPage.ID);

            if (pageItem2 != null)
            {
               resultPageItem = pageItem2;
               // Breaking here leaves parentPage pointing at the page where the match was found,
               // and the downward walk below starts from it.
               break;
            }

            parentPage = InheritanceParentChildPageHelper.GetParentPage(parentPage);
         }

         // If no ancestor holds a matching item, the item keeps its current content and nothing is
         // propagated.
         if (resultPageItem != null)
         {
            // The item first takes the ancestor copy's content, and then the refreshed item is
            // spread to real ghosts under the ancestor's children.
            PageItemInheritanceContentCopier.CopyContent(pageItem,
                                                         resultPageItem);

            WebPageCollection childPages = InheritanceParentChildPageHelper.GetChildPages(parentPage);
            foreach (WebPage childPage in childPages)
            {
               propagateStoreCase15DoRecurse(childPage,
                                             pageItem,
                                             inheritedFromPageItemID);
            }
         }
      }

      /// <summary>
      /// The inherited-from ID is passed in, so it is computed once per call rather than once per
      /// page.
      /// </summary>
      private void propagateStoreCase15DoRecurse(WebPage page, WebPageItem pageItem, int inheritedFromPageItemID)
      {
         PageItemDataAccessHelper dataAccessHelper = new PageItemDataAccessHelper(_webProject);
         WebPageItem pageItem2 = dataAccessHelper.GetPageItemByInheritedFromIDOnPage(inheritedFromPageItemID,
                                                                                     page.ID);

         if (pageItem2 != null)
         {
            if (pageItem2.IsRealGhostArticle)
            {
               PageItemInheritanceContentCopier.CopyContent(pageItem2,
                                                            pageItem);
            }
            else
            {
               // Any copy found that is not a real ghost, whether unghosted or not a ghost at all,
               // ends this branch.
               return;
            }
         }

         // Pages without a copy do not stop the walk; their children are still searched.
         WebPageCollection childPages = InheritanceParentChildPageHelper.GetChildPages(page);
         foreach (WebPage childPage in childPages)
         {
            propagateStoreCase15DoRecurse(childPage,
                                          pageItem,
                                          inheritedFromPageItemID);
         }
      }
   }
}
