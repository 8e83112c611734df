/*
 * First step: takes only the project and returns the result that the background and after handlers
 * receive.
 */
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Actions
{
	public delegate ForegroundThreadBeforeActionResult ForegroundThreadBeforeActionHandler(WebProject webProject);
}
