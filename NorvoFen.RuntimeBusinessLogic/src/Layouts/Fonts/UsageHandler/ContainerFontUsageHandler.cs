/*
 * Keeps the recorded font usage of one page container in step. Deletion drops its entries, and
 * modification replaces them with the families the container parser finds.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Usage;
using NorvoFen.RuntimeBusinessLogic.Webbing;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.UsageParser;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.UsageHandler
{
	public sealed class ContainerFontUsageHandler : BaseFontUsageHandler
	{
		public ContainerFontUsageHandler(WebProject project)
			: base(project)
		{
		}

		public void HandleDeleted(WebContainer container)
		{
			if (Enabled == false)
			{
				return;
			}

			// Symlinked containers are skipped, leaving their entries untouched.
			if (container.IsSymlink == true)
			{
				return;
			}

			RemoveAll(FontUsageKind.Container, container.ID);
		}

		public void HandleModified(WebContainer container)
		{
			if (Enabled == false)
			{
				return;
			}

			if (container.IsSymlink == true)
			{
				return;
			}

			// Removing before adding stops families the container no longer uses from staying
			// recorded. Unlike articles, inactive containers are still parsed.
			RemoveAll(FontUsageKind.Container, container.ID);
			AddAll(FontUsageKind.Container, container.ID, new ContainerFontUsageParser(Project).GetUsedFontFamilies(container));
		}
	}
}
