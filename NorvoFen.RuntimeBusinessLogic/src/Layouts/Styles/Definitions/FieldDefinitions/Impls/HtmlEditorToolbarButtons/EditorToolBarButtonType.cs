/*
 * Distinguishes a plain toolbar button from a drop-down menu; Button is 0.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls.HtmlEditorToolbarButtons;

public enum EditorToolBarButtonType
{
    Button,
    DropDownMenu,
}
