namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.InlineEditing;

/// <summary>
/// The two editing views of the main window.
/// </summary>
public enum MainWindowInlineEditingMode
{
	InlineEditing,
	Wireframe
}
