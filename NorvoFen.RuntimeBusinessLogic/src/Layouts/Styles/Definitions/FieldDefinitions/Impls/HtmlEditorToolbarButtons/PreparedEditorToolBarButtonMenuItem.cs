/*
 * Pairs a deserialized toolbar menu item with the FileInfo of its resolved icon.
 */
using System.IO;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls.HtmlEditorToolbarButtons;

public sealed class PreparedEditorToolBarButtonMenuItem
{
	public EditorToolBarButtonMenuItem MenuItem { get; set; }

	public FileInfo IconFilePath { get; set; }
}
