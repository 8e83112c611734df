/*
 * Records the families used by a layout variant under the Layout kind with ID 0, so each project
 * keeps a single set of layout entries.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Usage;
using NorvoFen.RuntimeBusinessLogic.Layouts.Variants;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.UsageParser;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.UsageHandler
{
	public sealed class LayoutFontUsageHandler : BaseFontUsageHandler
	{
		public LayoutFontUsageHandler(WebProject project)
			: base(project)
		{
			// Constructing the handler already clears the layout entries when handling is enabled.
			if (Enabled == false)
			{
				return;
			}

			RemoveAll(FontUsageKind.Layout, 0);
		}

		public void HandleModified(LayoutVariant variant)
		{
			if (Enabled == false)
			{
				return;
			}

			RemoveAll(FontUsageKind.Layout, 0);
			AddAll(FontUsageKind.Layout, 0, new LayoutFontUsageParser(Project).GetUsedFontFamilies(variant));
		}
	}
}
