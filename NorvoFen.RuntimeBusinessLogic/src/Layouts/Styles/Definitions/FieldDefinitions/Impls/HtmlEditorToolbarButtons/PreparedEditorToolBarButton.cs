/*
 * Pairs a deserialized toolbar button with its resolved icon file and with its menu items in the
 * same prepared form.
 */
using System.IO;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls.HtmlEditorToolbarButtons;

public sealed class PreparedEditorToolBarButton
{
	public EditorToolBarButton Button { get; set; }

	public FileInfo IconFilePath { get; set; }

	public PreparedEditorToolBarButtonMenuItem[] MenuItems { get; set; }
}
