/*
 * Records the families found in project-wide attributes and dynamic settings under the Project
 * kind with ID 0, replacing the earlier set on each call.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Usage;
using NorvoFen.RuntimeBusinessLogic.Webbing;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.UsageParser;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.UsageHandler
{
	public sealed class ProjectFontUsageHandler : BaseFontUsageHandler
	{
		public ProjectFontUsageHandler(WebProject project)
			: base(project)
		{
		}

		// ReSharper disable once MethodTooLong
		public void HandleModified(WebProject project)
		{
			if (Enabled == false)
			{
				return;
			}

			RemoveAll(FontUsageKind.Project, 0);
			// The parser reads the project passed in, while the removed and added entries belong
			// to the handler's own project.
			AddAll(FontUsageKind.Project, 0, new ProjectFontUsageParser(Project).GetUsedFontFamilies(project));
		}
	}
}
