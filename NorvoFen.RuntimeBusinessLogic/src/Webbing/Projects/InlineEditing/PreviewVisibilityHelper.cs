/*
 * Holds the inline-editing mode behind an instance property whose backing field is static, so
 * every instance reads and writes one shared value. ResetMode sets that shared value back to
 * InlineEditing.
 */
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.InlineEditing;

public sealed class PreviewVisibilityHelper
{
	private const MainWindowInlineEditingMode defaultMode = MainWindowInlineEditingMode.InlineEditing;

	private static MainWindowInlineEditingMode _mode;

	public MainWindowInlineEditingMode Mode
	{
		get
		{
			return _mode;
		}
		set
		{
			_mode = value;
		}
	}

	public PreviewVisibilityHelper(WebProject project)
	{
	}

	public void ResetMode()
	{
		Mode = MainWindowInlineEditingMode.InlineEditing;
	}
}
