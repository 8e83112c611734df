/*
 * Runs the PageItem queries that article inheritance needs. Each query goes through the project's
 * DataQuerier with a cache hint naming PageItem, and each returned row becomes a WebArticle
 * through WebArticleManager.CreateAndLoad. Items are linked by InheritedFromPageItemID, which
 * points a ghost at its root item, while the UseInheritanceToChildren and UseInheritanceFromParent
 * flags mark roots and inheriting items. SQL is built with string.Format from integer arguments,
 * and the $(true) token is passed in the SQL text unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Inheritance.DataAccess
{
	internal sealed class ArticleDataAccessHelper
	{
		private readonly WebProject _webProject;

		public ArticleDataAccessHelper(WebProject webProject)
		{
			_webProject = webProject;
		}

		/// <summary>
		/// Matches either the root item itself by ID or an item on the page that points to it. With
		/// root 42 on page 7, (42, 7) returns the root and (42, 9) returns page 9's ghost of 42.
		/// Returns null when no row comes back.
		/// </summary>
		public WebArticle GetArticleByInheritedFromIDOnPage(int inheritedFromArticleID, int pageID)
		{
			System.Data.DataRow articleRow = _webProject.DataQuerier.ExecuteRow(string.Format(@"SELECT * FROM [PageItem]
                    WHERE [PageID]={0}
                    AND ([ID]={1} OR [InheritedFromPageItemID]={1})", pageID, inheritedFromArticleID), new DataCacheInformation(new[] { "PageItem" }));
			if (articleRow != null)
				return WebArticleManager.CreateAndLoad(_webProject, articleRow);
			return null;
		}

		/// <summary>
		/// Returns the roots on a page, meaning items that pass inheritance down to children. The
		/// result is an empty list, not null, when the table is null.
		/// </summary>
		public List<WebArticle> GetAllRootInheritanceArticlesOnPage(int pageID)
		{
			System.Data.DataTable articleTable = _webProject.DataQuerier.ExecuteTable(string.Format(@"SELECT *
                        FROM [PageItem] 
                        WHERE [PageID]={0}
                        AND [UseInheritanceToChildren] = $(true)", pageID), new DataCacheInformation(new[] { "PageItem" }));
			List<WebArticle> result = new List<WebArticle>();
			if (articleTable != null)
				result.AddRange(articleTable.Rows.Cast<System.Data.DataRow>().Select(row => WebArticleManager.CreateAndLoad(_webProject, row)));
			return result;
		}

		/// <summary>
		/// Returns every item with a positive InheritedFromPageItemID, whether it still inherits
		/// from its parent or has been unghosted.
		/// </summary>
		public List<WebArticle> GetGhostArticlesOnPage(int pageID)
		{
			System.Data.DataTable articleTable = _webProject.DataQuerier.ExecuteTable(string.Format(@"SELECT *
                        FROM [PageItem] 
                        WHERE [PageID]={0}
                        AND [InheritedFromPageItemID] > 0", pageID), new DataCacheInformation(new[] { "PageItem" }));
			List<WebArticle> result = new List<WebArticle>();
			if (articleTable != null)
				result.AddRange(articleTable.Rows.Cast<System.Data.DataRow>().Select(row => WebArticleManager.CreateAndLoad(_webProject, row)));
			return result;
		}

		/// <summary>
		/// Returns the union of roots, inheriting items and ghosts on a page.
		/// ArticleInheritanceHelper uses this while walking up parent pages to collect candidates.
		/// </summary>
		public List<WebArticle> GetInheritanceRelatedArticlesOnPage(int pageID)
		{
			System.Data.DataTable articleTable = _webProject.DataQuerier.ExecuteTable(string.Format(@"SELECT *
                        FROM [PageItem] 
                        WHERE [PageID]={0}
                        AND 
                        (
                            [UseInheritanceFromParent] = $(true) OR
                            [UseInheritanceToChildren] = $(true) OR
                            [InheritedFromPageItemID] > 0
                        )", pageID), new DataCacheInformation(new[] { "PageItem" }));
			List<WebArticle> result = new List<WebArticle>();
			if (articleTable != null)
				result.AddRange(articleTable.Rows.Cast<System.Data.DataRow>().Select(row => WebArticleManager.CreateAndLoad(_webProject, row)));
			return result;
		}

		/// <summary>
		/// A null page yields false without querying. Unlike GetArticleByInheritedFromIDOnPage,
		/// only items pointing at the root count here, not the root itself matched by ID.
		/// </summary>
		public bool HasGhostArticlesOnPage(WebPage page, int inheritedFromArticleID)
		{
			if (page == null)
				return false;
			return Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToInt32(_webProject.DataQuerier.ExecuteValue(string.Format(@"SELECT COUNT(*) FROM [PageItem]
                            WHERE [PageID]={0}
                            AND [InheritedFromPageItemID]={1}", page.ID, inheritedFromArticleID), new DataCacheInformation(new[] { "PageItem" }))) > 0;
		}

		/// <summary>
		/// Re-points every ghost on this one page from the previous root to the current one. Child
		/// pages are not touched, so callers must walk them themselves.
		/// </summary>
		public void ChangeRootInheritanceID(int pageID, int previousArticleID, int currentArticleID)
		{
			_webProject.DataQuerier.ExecuteNonQuery(string.Format(@"UPDATE [PageItem]
                    SET [InheritedFromPageItemID]={0}
                    WHERE [PageID]={1}
                    AND [InheritedFromPageItemID]={2}", currentArticleID, pageID, previousArticleID), new DataCacheInformation(new[] { "PageItem" }));
		}

		/// <summary>
		/// Requires a stored ghost article, either real or unghosted. Returns whether that
		/// article's page lies below the page that holds its root.
		/// </summary>
		public bool IsAssociatedRootArticleWithinHierarchy(WebArticle article)
		{
			// An ID of zero or below is reported as ArgumentNullException too, so unsaved articles
			// are rejected here.
			if (article == null || article.ID <= 0)
				throw new System.ArgumentNullException("article");
			// A non-ghost article has no root link to check, so it is rejected with a bare
			// Exception.
			if (!article.IsRealGhostArticle && !article.IsUnghostedGhostArticle)
				throw new System.Exception();
			// ReSharper disable LocalVariableHidesMember
			// ReSharper disable InconsistentNaming
			PageDataAccessHelper dataAccessHelper = new PageDataAccessHelper(_webProject);
			WebPage associatedRootArticlePage = dataAccessHelper.GetPageForArticle(article.InheritedFromArticleID);
			// ReSharper restore InconsistentNaming
			// ReSharper restore LocalVariableHidesMember
			if (associatedRootArticlePage == null) //this can happen when a whole inheritance tree got deleted. In such a case we assume the root article is not within the hierarchy
				return false;
			// The argument order asks whether the ghost's page is a child of the root's page, not
			// the reverse.
			return PageDataAccessHelper.IsPageChildOfOtherPage(article.Page, associatedRootArticlePage);
		}
	}
}
