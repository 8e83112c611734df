/*
 * First step of an action: takes the project and returns a result for the later steps.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Actions
{
    public delegate ForegroundThreadBeforeActionResult ForegroundThreadBeforeActionHandler(WebProject webProject);
}
