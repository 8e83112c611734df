/*
 * Describes the simple variant of the single-line CSS background image field, with its own field
 * type and grid provider. Apart from those, it behaves like the full variant. It is fixed in
 * vertical size. It keeps InitialHeight as invariant-culture text in DynamicSettings, defaulting
 * to 1 and clamped to at least 1 after loading. It shows values as readable object names resolved
 * through the web project.
 */
using System.Globalization;
using Newtonsoft.Json.Linq;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;

public class WebStyleFieldDefinitionCssBackgroundImageSelectSimple : WebStyleFieldDefinitionBaseSingleLine
{
	public WebStyleFieldDefinitionCssBackgroundImageSelectSimple(IArticleStyleLike style)
		: base(StyleFieldType.CssBackgroundImageSelectSimple, style)
	{
	}

	public override bool IsCapableOfBeingResizedInY => false;
	public override bool IsHtmlFieldType => false;
	public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider => new StyleFieldDefinitionPropertyGridProviderCssBackgroundImageSelectSimple(this);
	/// <summary>
	/// The getter falls back to 1 when the setting is missing or cannot be read as a number. The
	/// setter writes with invariant culture so the getter can parse the text back on any locale.
	/// </summary>
	public override double InitialHeight
	{
		get => ConvertHelper.ToDouble(DynamicSettings["InitialHeight"], 1, CultureInfo.InvariantCulture);
		set => DynamicSettings["InitialHeight"] = value.ToString(CultureInfo.InvariantCulture);
	}
	public override void LoadFromJson(JObject json, string folderPath)
	{
		base.LoadFromJson(json, folderPath);

		// The clamp runs after the base load so it applies to the loaded state. For example 0
		// becomes 1, while 2.5 is kept.
		InitialHeight = Math.Max(1, InitialHeight);
	}
	public override string FormatString(object fieldValue, WebProject webProject) => WebHelper.GetUserReadableObjectName(ConvertHelper.ToString(fieldValue), webProject) ?? string.Empty;
}
