/*
 * Middle step of a project action: takes the before-step's result, the project and a Cancelable,
 * and returns a result.
 */
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Actions
{
    public delegate BackgroundThreadActionResult BackgroundThreadActionHandler(
        ForegroundThreadBeforeActionResult result,
        WebProject webProject,
        Cancelable cancelable);
}
