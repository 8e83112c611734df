/*
 * Describes one HTML editor toolbar button read from JSON: its grid line and column, type, icon,
 * caption, the HTML it inserts, and an optional list of drop-down menu items. Newtonsoft.Json
 * rejects the input when line, column, type, icon, caption or html is missing or null; toolTip,
 * beginGroup and menuItems may be left out.
 */
using Newtonsoft.Json;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls.HtmlEditorToolbarButtons;

public sealed class EditorToolBarButton
{
	[JsonProperty(PropertyName = "line", Required = Required.Always)]
	public int LineNumber { get; set; }

	[JsonProperty(PropertyName = "column", Required = Required.Always)]
	public int ColumnNumber { get; set; }

	[JsonProperty(PropertyName = "type", Required = Required.Always)]
	public EditorToolBarButtonType ButtonType { get; set; }

	[JsonProperty(PropertyName = "icon", Required = Required.Always)]
	public string IconFileName { get; set; }

	[JsonProperty(PropertyName = "caption", Required = Required.Always)]
	public string Caption { get; set; }

	[JsonProperty(PropertyName = "toolTip", Required = Required.Default)]
	public string TooltipText { get; set; }

	[JsonProperty(PropertyName = "html", Required = Required.Always)]
	public string Html { get; set; }

	[JsonProperty(PropertyName = "beginGroup", Required = Required.Default)]
	public bool BeginGroup { get; set; }

	[JsonProperty(PropertyName = "menuItems", Required = Required.Default)]
	public EditorToolBarButtonMenuItem[] MenuItems { get; set; }
}
