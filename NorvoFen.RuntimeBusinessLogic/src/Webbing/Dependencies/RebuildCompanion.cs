// Missing class of this part, written from its caller (RebuildHelper.SetWebProjectRebuildAll, the main menu's "Rebuild all"):
// marks in the project's dynamic settings that its next build is a rebuild-all build. Nothing in the repository reads the mark yet.
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies;

internal sealed class RebuildCompanion
{
	private const string NextBuildHasRebuildAllFlagName = "nextBuildHasRebuildAllFlag";

	private readonly WebProject _webProject;

	public RebuildCompanion(WebProject webProject)
	{
		_webProject = webProject;
	}

	public void MarkNextBuildHasRebuildAllFlag()
	{
		_webProject.SettingsDynamic.PersistValue(NextBuildHasRebuildAllFlagName, true);
	}
}
