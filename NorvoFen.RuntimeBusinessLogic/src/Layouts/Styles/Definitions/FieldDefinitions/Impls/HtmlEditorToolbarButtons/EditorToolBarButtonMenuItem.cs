/*
 * One drop-down entry of a toolbar button in JSON. Newtonsoft.Json requires icon, caption and html
 * to be present and non-null, while beginGroup defaults to false.
 */
using Newtonsoft.Json;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls.HtmlEditorToolbarButtons;

public sealed class EditorToolBarButtonMenuItem
{
	[JsonProperty(PropertyName = "icon", Required = Required.Always)]
	public string IconFileName { get; set; }

	[JsonProperty(PropertyName = "caption", Required = Required.Always)]
	public string Caption { get; set; }

	[JsonProperty(PropertyName = "html", Required = Required.Always)]
	public string Html { get; set; }

	[JsonProperty(PropertyName = "beginGroup", Required = Required.Default)]
	public bool BeginGroup { get; set; }
}
