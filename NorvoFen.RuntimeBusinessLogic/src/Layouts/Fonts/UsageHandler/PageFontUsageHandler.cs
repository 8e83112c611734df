/*
 * Keeps the recorded font usage of one page in step. Deletion drops its entries, and modification
 * replaces them with the families the page parser finds.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Usage;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.UsageParser;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.UsageHandler
{
	public sealed class PageFontUsageHandler : BaseFontUsageHandler
	{
		public PageFontUsageHandler(WebProject project)
			: base(project)
		{
		}

		public void HandleDeleted(WebPage page)
		{
			if (Enabled == false)
			{
				return;
			}

			// Pages are not checked for symlinks, unlike containers, paragraphs, columns and
			// articles.
			RemoveAll(FontUsageKind.Page, page.ID);
		}

		public void HandleModified(WebPage page)
		{
			if (Enabled == false)
			{
				return;
			}

			RemoveAll(FontUsageKind.Page, page.ID);
			AddAll(FontUsageKind.Page, page.ID, new PageFontUsageParser(Project).GetUsedFontFamilies(page));
		}
	}
}
