using System;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Inheritance.DataAccess;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Inheritance.Helper
{
	internal static class ArticleInheritanceDeleter
	{
		/// <summary>
		/// The effective root ID is read before deleting, because deleting the article itself
		/// leaves nothing to read it from.
		/// </summary>
		public static void DeleteSubtreeGhostArticlesIntelligent(WebArticle article)
		{
			int inheritedFrommArticleID= ArticleInheritanceHelper.GetEffectiveInheritedFromArticleID(article);
			// Stops at once if the starting article is unghosted; its subtree then belongs to it.
			if (!doDeleteArticle(article))
				return;
			foreach (WebPage childPage in InheritanceParentChildPageHelper.GetChildPages(article.Page))
				doDeleteSubtreeGhostArticlesIntelligent(childPage, inheritedFrommArticleID);
		}

		/// <summary>
		/// Walks down the tree, deleting real ghosts of the root and stopping below any unghosted
		/// copy.
		/// </summary>
		private static void doDeleteSubtreeGhostArticlesIntelligent(WebPage page, int inheritFromArticleID)
		{
			if (!doDeleteArticle(new ArticleDataAccessHelper(page.WebProject).GetArticleByInheritedFromIDOnPage(inheritFromArticleID, page.ID)))
				return;
			foreach (WebPage childPage in InheritanceParentChildPageHelper.GetChildPages(page))
				doDeleteSubtreeGhostArticlesIntelligent(childPage, inheritFromArticleID);
		}

		private static bool doDeleteArticle(WebArticle article)
		{
			//article==null could be, when we walk downwards from an unghosted ghost article once and another time from a real ghost
			if (article==null)
				return true;
			if (article.IsRealGhostArticle)
			{
				article.Delete();
				return true;
			}
			if (article.IsUnghostedGhostArticle)
			{
				//update parent and child pointers
				MaterializeGhostArticleAndAdjustChildren(article, true);
				//no need to adjust following subtree, as this one is unghosted an so takes over ownership
				return false;
			}
			// Neither kind of ghost: reaching here means the walk hit an article outside this
			// inheritance chain.
			throw new Exception();
		}

		/// <summary>
		/// Turns a ghost into a new root. With adjustRootInheritanceArticleID the descendants that
		/// pointed at the old root are re-pointed to this article, e.g. old root 12 and this copy
		/// 40: children with 12 become 40.
		/// </summary>
		public static void MaterializeGhostArticleAndAdjustChildren(WebArticle article, bool adjustRootInheritanceArticleID)
		{
			// Captured before doMaterializeArticle clears InheritedFromArticleID.
			int oldLocationID = article.InheritedFromArticleID;
			int newLocationID = article.ID;
			doMaterializeArticle(article, adjustRootInheritanceArticleID);
			// re-adjust out old ownership here... to the newly found location 
			if (adjustRootInheritanceArticleID)
				foreach (WebPage childPage in InheritanceParentChildPageHelper.GetChildPages(article.Page))
					adjustChildrenToNewRootArticleDoRecurse(oldLocationID, newLocationID, childPage);
			//last copy over values if new local ghost was empty
			ArticleInheritanceContentCopier.CopyContent(article.Page, article);
		}

		private static void adjustChildrenToNewRootArticleDoRecurse(int oldInheritFromArticleID, int newInheritFromArticleID, WebPage page)
		{
			// Skips when nothing changes or there was no old root, so the walk cannot run without
			// end.
			if (oldInheritFromArticleID != newInheritFromArticleID && oldInheritFromArticleID > 0)
			{
				WebArticle foundChildArticle = new ArticleDataAccessHelper(page.WebProject).GetArticleByInheritedFromIDOnPage(oldInheritFromArticleID, page.ID);
				//foundChildArticle == null can be, if we delete a whole hierarchy and start the cascaded method
				if (foundChildArticle != null)
				{
					foundChildArticle.InheritedFromArticleID = newInheritFromArticleID;
					foundChildArticle.Store();
				}
				foreach (WebPage childPage in InheritanceParentChildPageHelper.GetChildPages(page))
					adjustChildrenToNewRootArticleDoRecurse(oldInheritFromArticleID, newInheritFromArticleID, childPage);
			}
		}

		/// <summary>
		/// With the flag false the old root link is kept, so the article stays tied to its former
		/// root while owning content.
		/// </summary>
		private static void doMaterializeArticle(WebArticle article, bool adjustRootInheritanceArticleID)
		{
			if (adjustRootInheritanceArticleID)
				article.InheritedFromArticleID = 0;
			article.UseInheritanceFromParent = false;
			article.UseInheritanceToChildren = true;
			article.Store();
		}
	}
}
