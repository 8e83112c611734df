namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.InlineEditing;

/// <summary>
/// The two editing views of the main window, and Disabled (no inline editing; the screenshotter leaves it as it is).
/// </summary>
public enum MainWindowInlineEditingMode
{
	InlineEditing,
	Wireframe,
	Disabled
}
