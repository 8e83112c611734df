/*
 * Keeps the recorded font usage of one attribute in step. Deletion drops its entries, and
 * modification replaces them with the families found by the attribute parser.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Usage;
using NorvoFen.RuntimeBusinessLogic.Webbing;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using System;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.UsageParser;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.UsageHandler
{

	public sealed class AttributeFontUsageHandler : BaseFontUsageHandler
	{
		public AttributeFontUsageHandler(WebProject project)
			: base(project)
		{
		}

		public void HandleDeleted(WebAttribute attribute)
		{
			if (Enabled == false)
			{
				return;
			}

			RemoveAll(FontUsageKind.Attribute, attribute.ID);
		}

		public void HandleModified(WebAttribute attribute)
		{
			if (Enabled == false)
			{
				return;
			}

			// Unlike the page-content handlers there is no symlink or active check; the
			// attribute's entries are rebuilt whenever handling is enabled.
			RemoveAll(FontUsageKind.Attribute, attribute.ID);

			AddAll(FontUsageKind.Attribute, attribute.ID, new AttributeFontUsageParser(Project).GetUsedFontFamilies(attribute));
		}
	}
}
