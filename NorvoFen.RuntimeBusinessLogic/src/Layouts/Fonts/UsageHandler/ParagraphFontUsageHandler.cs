/*
 * Keeps the recorded font usage of one paragraph in step. Deletion drops its entries, and
 * modification replaces them with the families the paragraph parser finds.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Usage;
using NorvoFen.RuntimeBusinessLogic.Webbing;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.UsageParser;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.UsageHandler
{
	public sealed class ParagraphFontUsageHandler : BaseFontUsageHandler
	{
		public ParagraphFontUsageHandler(WebProject project)
			: base(project)
		{
		}

		public void HandleDeleted(WebParagraph paragraph)
		{
			if (Enabled == false)
			{
				return;
			}

			// Symlinked paragraphs are skipped in both methods, leaving their entries untouched.
			if (paragraph.IsSymlink == true)
			{
				return;
			}

			RemoveAll(FontUsageKind.Paragraph, paragraph.ID);
		}

		public void HandleModified(WebParagraph paragraph)
		{
			if (Enabled == false)
			{
				return;
			}

			if (paragraph.IsSymlink == true)
			{
				return;
			}

			// Removing first keeps repeated calls from piling up duplicate entries for the
			// paragraph.
			RemoveAll(FontUsageKind.Paragraph, paragraph.ID);
			AddAll(FontUsageKind.Paragraph, paragraph.ID, new ParagraphFontUsageParser(Project).GetUsedFontFamilies(paragraph));
		}
	}
}
