/*
 * Decides whether an article may be pasted onto a page. A null article is refused. An article that
 * does not inherit from a parent may go anywhere, while an inheriting article may only go back
 * onto its own page, and never onto a null destination.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Inheritance.Helper
{
	public static class ForbiddenArticleOperationsInheritanceChecker
	{
		public static bool AllowPasteArticle(WebArticle article, WebPage destinationPage)
		{
			if (article == null)
				return false;
			if (!article.UseInheritanceFromParent)
				return true;
			if (destinationPage == null)
				return false;
			return destinationPage.ID == article.PageID;
		}
	}
}
