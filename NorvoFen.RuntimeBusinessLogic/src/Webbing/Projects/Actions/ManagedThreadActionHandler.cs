namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Actions
{
    /// <summary>
    /// Represents a delegate for the action handler.
    /// </summary>
    public delegate ForegroundThreadActionResult ForegroundThreadActionHandler(
        WebProject webProject);
}
