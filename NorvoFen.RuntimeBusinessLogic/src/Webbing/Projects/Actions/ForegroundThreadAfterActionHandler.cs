/*
 * Last step of an action, receiving both earlier results and the project.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Actions
{
    public delegate void ForegroundThreadAfterActionHandler(ForegroundThreadBeforeActionResult resultBefore, BackgroundThreadActionResult result, WebProject webProject);
}
