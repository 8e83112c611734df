/*
 * Callback that receives one progress message string during project creation.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Create
{
	public delegate void CreateProgressAction(string msg);
}
