/*
 * Keeps the recorded font usage of one article in step with its content. Deletion drops the
 * article's entries, and modification replaces them with the families the article parser finds.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Usage;
using NorvoFen.RuntimeBusinessLogic.Webbing;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.UsageParser;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.UsageHandler
{
	public sealed class ArticleFontUsageHandler : BaseFontUsageHandler
	{
		public ArticleFontUsageHandler(WebProject project)
			: base(project)
		{
		}

		public void HandleDeleted(WebArticle article)
		{
			if (Enabled == false)
			{
				return;
			}

			// Symlinked articles are skipped in both methods, so their entries are left as they
			// are.
			if (article.IsSymlink == true)
			{
				return;
			}

			RemoveAll(FontUsageKind.Article, article.ID);
		}

		public void HandleModified(WebArticle article)
		{
			if (Enabled == false)
			{
				return;
			}

			if (article.IsSymlink == true)
			{
				return;
			}

			RemoveAll(FontUsageKind.Article, article.ID);

			// Old entries are already gone, so an inactive article, or one whose page is missing
			// or inactive, ends with no entries.
			if (article == null || article.IsActive == false || article.Page is not { IsActive: true }) return;
			AddAll(FontUsageKind.Article, article.ID, new ArticleFontUsageParser(Project).GetUsedFontFamilies(article));
		}
	}
}
