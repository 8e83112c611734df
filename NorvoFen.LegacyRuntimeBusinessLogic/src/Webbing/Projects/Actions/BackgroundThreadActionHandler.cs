/*
 * Takes the before handler's result plus the project and returns a background result that is later
 * passed to the after handler.
 */
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Actions
{
	public delegate BackgroundThreadActionResult BackgroundThreadActionHandler(ForegroundThreadBeforeActionResult result,
		WebProject webProject);
}
