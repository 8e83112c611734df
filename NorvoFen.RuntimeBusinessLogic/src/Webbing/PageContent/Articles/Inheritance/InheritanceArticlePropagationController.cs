/*
 * Propagates changes to an article's inheritance settings through the pages below its page.
 * PropagateStore compares the article's state before saving (BeforeArticleInfo) with the saved
 * WebArticle and picks one case. The case can copy content into every descendant page, remove or
 * materialize the copies beneath, refresh those copies from the edited article, or re-pull content
 * from the nearest ancestor that holds the same source. PropagateDeletion reuses the removal case.
 * Each case walks pages recursively through InheritanceParentChildPageHelper and finds a page's
 * copy by its inherited-from article ID through ArticleDataAccessHelper.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Inheritance.DataAccess;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Inheritance.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

using NorvoFen.RuntimeBusinessLogic.Webbing.Base;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Inheritance
{
  internal sealed class InheritanceArticlePropagationController
  {
    /// <summary>
    /// Supplies the page manager and the data access used for every page and article lookup.
    /// </summary>
    private readonly WebProject _webProject;

    public InheritanceArticlePropagationController(WebProject webProject)
    {
      _webProject = webProject;
    }

    /// <summary>
    /// Only entail-root articles or unghosted ghost articles trigger cleanup below the page;
    /// deleting any other article leaves descendant pages untouched. Passing true lets materialized
    /// copies adjust their root inheritance ID.
    /// </summary>
    public void PropagateDeletion(BeforeArticleInfo beforePageItemInfo)
    {
      if (beforePageItemInfo.IsEntailRootArticle || beforePageItemInfo.IsUnghostedGhostArticle)
      {
        propagateStoreCase02(beforePageItemInfo, true); // NOTE: Delete all articles related to the root article on page!
      }
    }

    /// <summary>
    /// Conditions are tested in order and the first match returns, so order matters: the move case,
    /// where both flags are true and PageID differs, must be tested before the general refresh
    /// case, which also matches any article that still inherits to children.
    /// </summary>
    public void PropagateStore(BeforeArticleInfo beforePageItemInfo, WebArticle pageItem, bool isNew)
    {
      // The non-short-circuit | evaluates both sides; a missing before-state and isNew both count
      // as a new article.
      if ((beforePageItemInfo == null | isNew) && pageItem.UseInheritanceToChildren)
      {
        propagateStoreCase01(pageItem);
        return;
      }

      // Inheritance to children was switched off, so copies below the old page are removed or
      // materialized without adjusting the root ID.
      if (beforePageItemInfo != null && !isNew && beforePageItemInfo.UseInheritanceToChildren &&
          !pageItem.UseInheritanceToChildren)
      {
        propagateStoreCase02(beforePageItemInfo, false);
        return;
      }

      if (beforePageItemInfo != null && !isNew && !beforePageItemInfo.UseInheritanceToChildren &&
          pageItem.UseInheritanceToChildren)
      {
        propagateStoreCase03(pageItem);
        return;
      }

      // The article moved while inheriting to children. For example, when it moves from page 5 to
      // page 9, copies under page 5 are cleaned up with root adjustment, then fresh copies are
      // made under page 9.
      if (beforePageItemInfo != null && !isNew && beforePageItemInfo.UseInheritanceToChildren &&
          pageItem.UseInheritanceToChildren && beforePageItemInfo.PageID != pageItem.PageID)
      {
        propagateStoreCase02(beforePageItemInfo, true);
        propagateStoreCase01(pageItem);
        return;
      }

      // The article stopped inheriting from its parent but kept the same source ID, so its own
      // content is pushed to the real ghosts below it.
      if (beforePageItemInfo != null && !isNew && beforePageItemInfo.UseInheritanceFromParent &&
          !pageItem.UseInheritanceFromParent &&
          beforePageItemInfo.InheritedFromArticleID == pageItem.InheritedFromArticleID)
      {
        propagateStoreCase13(pageItem);
        return;
      }

      if (beforePageItemInfo != null && !isNew && !beforePageItemInfo.UseInheritanceFromParent &&
          pageItem.UseInheritanceFromParent &&
          beforePageItemInfo.InheritedFromArticleID == pageItem.InheritedFromArticleID)
      {
        propagateStoreCase15(pageItem);
        return;
      }

      // Any other edit of an article that still inherits to children refreshes the real ghost
      // copies below it.
      if (beforePageItemInfo != null && !isNew && pageItem.UseInheritanceToChildren)
      {
        propagateStoreCase14(pageItem);
        return;
      }

      // Moving an article that inherits from its parent to another page is rejected.
      if (beforePageItemInfo != null && !isNew && beforePageItemInfo.UseInheritanceFromParent &&
          pageItem.UseInheritanceFromParent && beforePageItemInfo.PageID != pageItem.PageID)
      {
        throw new InheritanceException(InheritanceException.InheritanceExceptionType.OperationNotAllowed);
      }

      if ((beforePageItemInfo == null | isNew) && pageItem.UseInheritanceFromParent)
      {
        throw new InheritanceException(InheritanceException.InheritanceExceptionType.OperationNotAllowed);
      }

      // Reached by any combination not matched above.
      throw new InheritanceException(InheritanceException.InheritanceExceptionType.UnexpectedOperation);
    }

    /// <summary>
    /// Starts at the child pages, so the article's own page never receives a copy.
    /// </summary>
    private void propagateStoreCase01(WebArticle pageItem)
    {
      foreach (WebPage page in InheritanceParentChildPageHelper.GetChildPages(pageItem.Page))
      {
        propagateStoreCase01DoRecurse(page, pageItem);
      }
    }

    /// <summary>
    /// Copies into every descendant without checking for existing copies.
    /// </summary>
    private static void propagateStoreCase01DoRecurse(WebPage page, WebArticle pageItem)
    {
      ArticleInheritanceContentCopier.CopyContent(page, pageItem);

      foreach (WebPage childPage in InheritanceParentChildPageHelper.GetChildPages(page))
      {
        propagateStoreCase01DoRecurse(childPage, pageItem);
      }
    }

    /// <summary>
    /// The start page comes from the before-state PageID because the article may have moved or been
    /// deleted.
    /// </summary>
    private void propagateStoreCase02(BeforeArticleInfo beforePageItemInfo, bool adjustRootInheritancePageItemID)
    {
      foreach (WebPage page in
        InheritanceParentChildPageHelper.GetChildPages(_webProject.PageManager.GetPageByID(
          beforePageItemInfo.PageID)))
      {
        propagateStoreCase02DoRecurse(page, beforePageItemInfo, adjustRootInheritancePageItemID);
      }
    }

    private void propagateStoreCase02DoRecurse(WebPage page, BeforeArticleInfo beforePageItemInfo,
      bool adjustRootInheritancePageItemID)
    {
      var effectiveInheritedFromArticleID = ArticleInheritanceHelper.GetEffectiveInheritedFromArticleID(beforePageItemInfo);

      var ghostArticle =
        new ArticleDataAccessHelper(_webProject).GetArticleByInheritedFromIDOnPage(effectiveInheritedFromArticleID,
          page.ID);

      if (ghostArticle != null)
      {
        // A real ghost is deleted and the walk continues, so deeper ghosts are deleted too.
        if (ghostArticle.IsRealGhostArticle)
        {
          ghostArticle.Delete();
        }
        else if (ghostArticle.IsUnghostedGhostArticle)
        {
          // An unghosted copy is kept and materialized; returning stops the descent, leaving its
          // subtree to the helper's adjustment.
          ArticleInheritanceDeleter.MaterializeGhostArticleAndAdjustChildren(ghostArticle,
            adjustRootInheritancePageItemID);
          return;
        }
      }

      // A page without a copy still recurses, so a gap in the chain does not stop the cleanup.
      foreach (WebPage childPage in InheritanceParentChildPageHelper.GetChildPages(page))
      {
        propagateStoreCase02DoRecurse(childPage, beforePageItemInfo, adjustRootInheritancePageItemID);
      }
    }

    private void propagateStoreCase03(WebArticle pageItem)
    {
      propagateStoreCase01(pageItem);
    }

    private void propagateStoreCase13(WebArticle pageItem)
    {
      foreach (WebPage page in InheritanceParentChildPageHelper.GetChildPages(pageItem.Page))
      {
        propagateStoreCase13DoRecurse(page, pageItem);
      }
    }

    /// <summary>
    /// Uses pageItem.InheritedFromArticleID directly and copies into the ghost, not from it.
    /// Descent stops at the first page without a real ghost, so a missing or unghosted copy shields
    /// its whole subtree.
    /// </summary>
    private void propagateStoreCase13DoRecurse(WebPage page, WebArticle pageItem)
    {
      var ghostArticle =
        new ArticleDataAccessHelper(_webProject).GetArticleByInheritedFromIDOnPage(pageItem.InheritedFromArticleID,
          page.ID);

      if (ghostArticle != null && ghostArticle.IsRealGhostArticle)
      {
        ArticleInheritanceContentCopier.CopyContent(ghostArticle, pageItem);

        foreach (WebPage childPage in InheritanceParentChildPageHelper.GetChildPages(page))
        {
          propagateStoreCase13DoRecurse(childPage, pageItem);
        }
      }
    }

    private void propagateStoreCase14(WebArticle pageItem)
    {
      foreach (WebPage page in InheritanceParentChildPageHelper.GetChildPages(pageItem.Page))
      {
        propagateStoreCase14DoRecurse(page, pageItem);
      }
    }

    /// <summary>
    /// Unlike case 13, a missing copy lets recursion continue; only an unghosted copy stops it.
    /// </summary>
    private void propagateStoreCase14DoRecurse(WebPage page, WebArticle pageItem)
    {
      var effectiveInheritedFromArticleID = ArticleInheritanceHelper.GetEffectiveInheritedFromArticleID(pageItem);

      var ghostArticle =
        new ArticleDataAccessHelper(_webProject).GetArticleByInheritedFromIDOnPage(effectiveInheritedFromArticleID,
          page.ID);

      if (ghostArticle != null)
      {
        if (ghostArticle.IsRealGhostArticle)
        {
          ArticleInheritanceContentCopier.CopyContent(ghostArticle, pageItem);
        }
        else if (ghostArticle.IsUnghostedGhostArticle)
        {
          return;
        }
      }

      foreach (WebPage childPage in InheritanceParentChildPageHelper.GetChildPages(page))
      {
        propagateStoreCase14DoRecurse(childPage, pageItem);
      }
    }

    /// <summary>
    /// Searches upward for the nearest ancestor holding an article with the same effective source
    /// ID and copies that article's content into pageItem. It then refreshes real ghosts below that
    /// ancestor, which includes pageItem's own page. If the root is reached without a match,
    /// nothing changes.
    /// </summary>
    private void propagateStoreCase15(WebArticle pageItem)
    {
      var inheritedFromPageItemID = ArticleInheritanceHelper.GetEffectiveInheritedFromArticleID(pageItem);
      WebArticle foundInheritedFromArticle = null;

      WebPage parentPage = InheritanceParentChildPageHelper.GetParentPage(pageItem.Page);
      while (parentPage != null)
      {
        var ghostArticle =
          new ArticleDataAccessHelper(_webProject).GetArticleByInheritedFromIDOnPage(inheritedFromPageItemID,
            parentPage.ID);

        if (ghostArticle != null)
        {
          foundInheritedFromArticle = ghostArticle;
          break;
        }

        parentPage = InheritanceParentChildPageHelper.GetParentPage(parentPage);
      }

      if (foundInheritedFromArticle != null)
      {
        ArticleInheritanceContentCopier.CopyContent(pageItem, foundInheritedFromArticle);


        // parentPage still refers to the ancestor where the match was found, because break leaves
        // the loop before it is reassigned.
        foreach (WebPage page in InheritanceParentChildPageHelper.GetChildPages(parentPage))
        {
          propagateStoreCase15DoRecurse(page, pageItem, inheritedFromPageItemID);
        }
      }
    }

    /// <summary>
    /// Any copy that is not a real ghost stops the descent here, not only an unghosted one as in
    /// case 14.
    /// </summary>
    private void propagateStoreCase15DoRecurse(WebPage page, WebArticle pageItem, int inheritedFromPageItemID)
    {
      var ghostArticle =
        new ArticleDataAccessHelper(_webProject).GetArticleByInheritedFromIDOnPage(inheritedFromPageItemID, page.ID);

      if (ghostArticle != null)
      {
        if (ghostArticle.IsRealGhostArticle)
        {
          ArticleInheritanceContentCopier.CopyContent(ghostArticle, pageItem);
        }
        else
        {
          return;
        }
      }

      foreach (WebPage childPage in InheritanceParentChildPageHelper.GetChildPages(page))
      {
        propagateStoreCase15DoRecurse(childPage, pageItem, inheritedFromPageItemID);
      }
    }
  }
}
