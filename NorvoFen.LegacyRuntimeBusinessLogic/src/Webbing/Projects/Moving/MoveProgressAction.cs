/*
 * Callback receiving one progress message string while a project is moved.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Moving
{
	public delegate void MoveProgressAction(string msg);
}
