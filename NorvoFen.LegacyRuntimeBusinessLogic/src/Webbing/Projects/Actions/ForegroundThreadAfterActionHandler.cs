/*
 * Final step, receiving both the before result and the background result along with the project;
 * it returns nothing.
 */
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Actions
{
	public delegate void ForegroundThreadAfterActionHandler(ForegroundThreadBeforeActionResult resultBefore,
		BackgroundThreadActionResult result, WebProject webProject);
}
