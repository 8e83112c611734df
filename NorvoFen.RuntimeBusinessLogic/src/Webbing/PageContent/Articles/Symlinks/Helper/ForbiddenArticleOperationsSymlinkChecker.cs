/*
 * Permits pasting for any non-null article, whether given as a WebArticle or an ArticleModel;
 * symlink state is not consulted.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModels;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Symlinks.Helper;

public static class ForbiddenArticleOperationsSymlinkChecker
{
	public static bool AllowPasteArticle(WebArticle article)
	{
		return article != null;
	}

	public static bool AllowPasteArticle(ArticleModel article)
	{
		return article != null;
	}
}
