/*
 * Keeps inherited articles consistent when a page is saved, moved to another parent or folder,
 * activated or deactivated, or created. PropagateStore compares BeforePageInfo with the saved
 * WebPage and the page's inheritance queries from PageDataAccessHelper, then runs one case. The
 * cases re-point root inheritance IDs for cloned pages, reconcile ghost copies against the new
 * hierarchy, push the page's inheriting articles down to its descendants, or pull ancestors'
 * inheriting articles into the page and push them below. Upward walks record visited page IDs in a
 * per-instance set, so a controller visits each ancestor at most once across all of its calls.
 */
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Inheritance.DataAccess;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Inheritance.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Inheritance
{
  internal sealed class InheritancePagePropagationController
  {
    private readonly WebProject _webProject;
    /// <summary>
    /// Holds IDs of pages already processed by the upward walk. It is never cleared, so reusing an
    /// instance for later saves skips ancestors handled earlier.
    /// </summary>
    private readonly HashSet<int> _traversed = new HashSet<int>();

    public InheritancePagePropagationController(WebProject webProject)
    {
      _webProject = webProject;
    }

    /// <summary>
    /// Branches are tested in order and the first match returns. Each of the first four branches
    /// repeats the test for a change of parent or folder and differs only in clone state and the
    /// page query used.
    /// </summary>
    public void PropagateStore(BeforePageInfo beforePageInfo, WebPage page, bool isNew)
    {
      if ((beforePageInfo != null && !isNew) &&
          (beforePageInfo.ParentPageID != page.ParentPageID ||
           beforePageInfo.ProjectFolderID != page.ProjectFolderID))
      {
        // A moved page that is not a clone and holds articles inheriting to children returns here,
        // before any later case can run.
        if (beforePageInfo.ClonedFromPageID <= 0 &&
            new PageDataAccessHelper(_webProject).HasDirectInheritanceToChildrenArticlesOnPage(page))
          return;
      }

      if ((beforePageInfo != null && !isNew) &&
          (beforePageInfo.ParentPageID != page.ParentPageID ||
           beforePageInfo.ProjectFolderID != page.ProjectFolderID))
      {
        if (beforePageInfo.ClonedFromPageID <= 0 &&
            new PageDataAccessHelper(_webProject).HasInheritanceFromParentArticlesOnPage(page))
        {
          propagateStoreCase2(page);
          return;
        }
      }

      if ((beforePageInfo != null && !isNew) &&
          (beforePageInfo.ParentPageID != page.ParentPageID ||
           beforePageInfo.ProjectFolderID != page.ProjectFolderID))
      {
        // A moved cloned page with root articles gets its root inheritance IDs rewired, then pulls
        // in articles from its new ancestors.
        if (beforePageInfo.ClonedFromPageID > 0 &&
            new PageDataAccessHelper(_webProject).HasDirectInheritanceToChildrenArticlesOnPage(page))
        {
          propagateStoreCase4(page);
          return;
        }
      }

      if ((beforePageInfo != null && !isNew) &&
          (beforePageInfo.ParentPageID != page.ParentPageID ||
           beforePageInfo.ProjectFolderID != page.ProjectFolderID))
      {
        if (beforePageInfo.ClonedFromPageID > 0 &&
            new PageDataAccessHelper(_webProject).HasInheritanceFromParentArticlesOnPage(page))
        {
          propagateStoreCase5(page);
          return;
        }
      }

      // The page stayed in place but was deactivated while holding root articles. Case 6 only
      // delegates to case 7, so deactivation and reactivation run the same push.
      if (beforePageInfo != null &&
          !isNew &&
          beforePageInfo.ParentPageID == page.ParentPageID &&
          beforePageInfo.ProjectFolderID == page.ProjectFolderID &&
          beforePageInfo.IsActive &&
          !page.IsActive &&
          new PageDataAccessHelper(_webProject).HasDirectInheritanceToChildrenArticlesOnPage(page))
      {
        propagateStoreCase6(page);
        return;
      }

      if (beforePageInfo != null &&
          !isNew &&
          beforePageInfo.ParentPageID == page.ParentPageID &&
          beforePageInfo.ProjectFolderID == page.ProjectFolderID &&
          !beforePageInfo.IsActive &&
          page.IsActive &&
          new PageDataAccessHelper(_webProject).HasDirectInheritanceToChildrenArticlesOnPage(page))
      {
        propagateStoreCase7(page);
        return;
      }

      // An activity change on a page holding only inherited articles needs no work here.
      if (beforePageInfo != null &&
          !isNew &&
          beforePageInfo.ParentPageID == page.ParentPageID &&
          beforePageInfo.ProjectFolderID == page.ProjectFolderID &&
          beforePageInfo.IsActive != page.IsActive &&
          new PageDataAccessHelper(_webProject).HasInheritanceFromParentArticlesOnPage(page))
      {
        // NOTE: Process everything in the above case!!
        return;
      }

      // A new page under ancestors with articles inheriting to children pulls those articles in
      // and pushes them below.
      if ((beforePageInfo == null | isNew) &&
          new PageDataAccessHelper(_webProject).HasParentPagesWithInheritanceToChildrenArticles(page))
      {
        propagateStoreCase9(page);
        return;
      }

      // For an existing page, this runs when the stored ParentPageID differs from page.ParentID or
      // when ancestors carry articles inheriting to children.
      if (beforePageInfo != null)
      {
        if ((beforePageInfo.ParentPageID != page.ParentID) ||
            new PageDataAccessHelper(_webProject).HasParentPagesWithInheritanceToChildrenArticles(page))
        {
          propagateStoreCase9a(page);
          return;
        }
      }

      if ((beforePageInfo == null | isNew))
      {
        return;
      }

      // An unchanged position with either no clone source or no inheriting-from-parent articles
      // needs nothing; any remaining combination throws.
      if ((beforePageInfo.ParentPageID == page.ParentPageID) &&
          (beforePageInfo.ProjectFolderID == page.ProjectFolderID))
      {
        if ((beforePageInfo.ClonedFromPageID <= 0) ||
            !new PageDataAccessHelper(_webProject).HasInheritanceFromParentArticlesOnPage(page))
        {
          return;
        }
      }

      // Data records the inputs and the results of all three inheritance queries for diagnosis.
      throw new InheritanceException(InheritanceException.InheritanceExceptionType.UnexpectedOperation)
      {
        Data =
        {
          { "beforePageInfo", beforePageInfo },
          { "isNew", false },
          { "page.ID", page.ID },
          { "page.NameOrTitle", page.TitleOrName },
          { "page.ProjectFolderID", page.ProjectFolderID },
          { "page.ParentPageID", page.ParentPageID },
          { "page.IsActive", page.IsActive },
          {
            "page.HasDirectInheritanceToChildrenArticlesOnPage",
            new PageDataAccessHelper(_webProject).HasDirectInheritanceToChildrenArticlesOnPage(page)
          },
          {
            "page.HasInheritanceFromParentArticlesOnPage",
            new PageDataAccessHelper(_webProject).HasInheritanceFromParentArticlesOnPage(page)
          },
          {
            "page.HasParentPagesWithInheritanceToChildrenArticles",
            new PageDataAccessHelper(_webProject).HasParentPagesWithInheritanceToChildrenArticles(page)
          }
        }
      };
    }

    /// <summary>
    /// Case 5 already calls case 9, so case 9 runs twice. The second upward walk skips ancestors
    /// recorded in _traversed, but the downward pass has no such guard and copies again.
    /// </summary>
    private void propagateStoreCase2(WebPage page)
    {
      propagateStoreCase5(page);
      propagateStoreCase9(page);
    }

    private void propagateStoreCase4(WebPage page)
    {
      propagateStoreCase4DoRecurse(page);
      propagateStoreCase9(page);
    }

    /// <summary>
    /// For each root article copied from another article (WasCopiedFromArticleID &gt; 0 and
    /// different from its own ID), references are rewritten on this page and every descendant. For
    /// example, a root article 42 copied from 17 gets references to 17 changed to 42. Child pages
    /// are then searched for their own root articles, including inactive and hidden pages.
    /// </summary>
    private void propagateStoreCase4DoRecurse(IWebPage page)
    {
      var articleDataAccessHelper = new ArticleDataAccessHelper(_webProject);

      foreach (var rootArticle in articleDataAccessHelper.GetAllRootInheritanceArticlesOnPage(page.ID))
      {
        var rootArticleID = rootArticle.ID;
        var was_copiedfrom_article_id = rootArticle.WasCopiedFromArticleID;
        if (was_copiedfrom_article_id > 0 && rootArticleID != was_copiedfrom_article_id)
        {
          propagateStoreCase4DoRecurse2(page, was_copiedfrom_article_id, rootArticleID);
        }
      }

      foreach (WebPage childPage in _webProject.PageManager.GetPageChildPages(page, PageActiveMode.All, PageVisibleMode.All))
      {
        propagateStoreCase4DoRecurse(childPage);
      }
    }

    private void propagateStoreCase4DoRecurse2(IWebPage page, int previousArticleID, int currentArticleID)
    {
      new ArticleDataAccessHelper(_webProject).ChangeRootInheritanceID(page.ID, previousArticleID, currentArticleID);

      foreach (WebPage childPage in _webProject.PageManager.GetPageChildPages(page, PageActiveMode.All, PageVisibleMode.All))
      {
        propagateStoreCase4DoRecurse2(childPage, previousArticleID, currentArticleID);
      }
    }

    private void propagateStoreCase5(WebPage page)
    {
      propagateStoreCase5DoRecurse(page);
      propagateStoreCase9(page);
    }

    /// <summary>
    /// A ghost whose root article is still within the hierarchy is refreshed from its source if it
    /// is a real ghost. Otherwise an unghosted ghost is materialized, and a real ghost's subtree of
    /// ghosts is deleted.
    /// </summary>
    private void propagateStoreCase5DoRecurse(IWebPage page)
    {
      var articleDataAccessHelper = new ArticleDataAccessHelper(_webProject);

      foreach (var ghostArticle in articleDataAccessHelper.GetGhostArticlesOnPage(page.ID))
      {
        if (articleDataAccessHelper.IsAssociatedRootArticleWithinHierarchy(ghostArticle))
        {
          if (ghostArticle.IsUnghostedGhostArticle == false)
          {
            var newWebArticle = ghostArticle.InheritedFromArticle;
            ArticleInheritanceContentCopier.CopyContent(ghostArticle, newWebArticle);
          }
        }
        else if (ghostArticle.IsUnghostedGhostArticle == true)
        {
          ArticleInheritanceDeleter.MaterializeGhostArticleAndAdjustChildren(ghostArticle, true);
        }
        else
        {
          ArticleInheritanceDeleter.DeleteSubtreeGhostArticlesIntelligent(ghostArticle);
        }
      }

      foreach (WebPage childPage in _webProject.PageManager.GetPageChildPages(page, PageActiveMode.All, PageVisibleMode.All))
      {
        propagateStoreCase5DoRecurse(childPage);
      }
    }

    private void propagateStoreCase6(IWebPage page)
    {
      propagateStoreCase7(page);
    }

    /// <summary>
    /// Every inheritance-related article on the page is copied into each descendant, including
    /// inactive and hidden pages, with one full walk per article.
    /// </summary>
    private void propagateStoreCase7(IWebPage page)
    {
      var articleDataAccessHelper = new ArticleDataAccessHelper(_webProject);

      foreach (var article in articleDataAccessHelper.GetInheritanceRelatedArticlesOnPage(page.ID))
      {
        foreach (WebPage childPage in _webProject.PageManager.GetPageChildPages(page, PageActiveMode.All, PageVisibleMode.All))
        {
          propagateStoreCase7DoRecurse(childPage, article);
        }
      }
    }

    private void propagateStoreCase7DoRecurse(WebPage page, WebArticle article)
    {
      ArticleInheritanceContentCopier.CopyContent(page, article);
      foreach (WebPage childPage in _webProject.PageManager.GetPageChildPages(page, PageActiveMode.All, PageVisibleMode.All))
      {
        propagateStoreCase7DoRecurse(childPage, article);
      }
    }

    /// <summary>
    /// Ancestors' articles are copied into this page first. Then each descendant receives the
    /// articles of its direct parent, parent before child, so every child copies from a parent that
    /// has already been updated.
    /// </summary>
    private void propagateStoreCase9(WebPage page)
    {
      // Traverse UP-recursively
      var parentPage = InheritanceParentChildPageHelper.GetParentPage(page);
      propagateStoreCase9DoRecurseUp(parentPage, page);

      // Traverse DOWN-recursively
      foreach (WebPage childPage in InheritanceParentChildPageHelper.GetChildPages(page))
      {
        propagateStoreCase9DoRecurseDown(page, childPage);
      }
    }

    private void propagateStoreCase9a(WebPage page)
    {
      propagateStoreCase9(page);
    }

    /// <summary>
    /// Stops at the root, where the parent is null, or at a page already visited by this instance.
    /// </summary>
    private void propagateStoreCase9DoRecurseUp(WebPage page, WebPage insertOnPage)
    {
      if (page != null && _traversed.Contains(page.ID) == false)
      {
        _traversed.Add(page.ID);
        propagateStoreCase9DoCore(page, insertOnPage);
        propagateStoreCase9DoRecurseUp(InheritanceParentChildPageHelper.GetParentPage(page), insertOnPage);
      }
    }

    private void propagateStoreCase9DoRecurseDown(WebPage parentPage, WebPage page)
    {
      propagateStoreCase9DoCore(parentPage, page);

      foreach (WebPage childPage in InheritanceParentChildPageHelper.GetChildPages(page))
      {
        propagateStoreCase9DoRecurseDown(page, childPage);
      }
    }

    /// <summary>
    /// A null page, passed when the start page has no parent, is a no-op.
    /// </summary>
    private void propagateStoreCase9DoCore(IWebPage page, WebPage insertOnPage)
    {
      if (page != null)
      {
        var articleDataAccessHelper = new ArticleDataAccessHelper(_webProject);
        foreach (var article in articleDataAccessHelper.GetInheritanceRelatedArticlesOnPage(page.ID))
        {
          ArticleInheritanceContentCopier.CopyContent(insertOnPage, article);
        }
      }
    }
  }
}
