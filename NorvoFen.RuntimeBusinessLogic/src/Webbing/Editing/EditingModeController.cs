namespace NorvoFen.RuntimeBusinessLogic.Webbing.Editing;

public class EditingModeController
{
}
