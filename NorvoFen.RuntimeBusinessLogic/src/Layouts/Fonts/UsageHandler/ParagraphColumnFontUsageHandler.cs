/*
 * Keeps the recorded font usage of one paragraph column in step. Deletion drops its entries, and
 * modification replaces them with the families the column parser finds.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Usage;
using NorvoFen.RuntimeBusinessLogic.Webbing;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.UsageParser;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.UsageHandler
{
	public sealed class ParagraphColumnFontUsageHandler : BaseFontUsageHandler
	{
		public ParagraphColumnFontUsageHandler(WebProject project)
			: base(project)
		{
		}

		public void HandleDeleted(WebParagraphColumn paragraphColumn)
		{
			if (Enabled == false)
			{
				return;
			}

			// Symlinked columns are skipped in both methods.
			if (paragraphColumn.IsSymlink == true)
			{
				return;
			}

			RemoveAll(FontUsageKind.ParagraphColumn, paragraphColumn.ID);
		}

		public void HandleModified(WebParagraphColumn paragraphColumn)
		{
			if (Enabled == false)
			{
				return;
			}

			if (paragraphColumn.IsSymlink == true)
			{
				return;
			}

			// Because entries are removed before adding, a column that no longer names a family
			// loses that entry on its next modification.
			RemoveAll(FontUsageKind.ParagraphColumn, paragraphColumn.ID);
			AddAll(FontUsageKind.ParagraphColumn, paragraphColumn.ID, new ParagraphColumnFontUsageParser(Project).GetUsedFontFamilies(paragraphColumn));
		}
	}
}
