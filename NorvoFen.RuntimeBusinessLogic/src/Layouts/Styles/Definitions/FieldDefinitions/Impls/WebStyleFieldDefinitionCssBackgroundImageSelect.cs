/*
 * Describes a single-line style field for picking a CSS background image. Its value is displayed
 * as a readable object name looked up through the web project. The field cannot be resized
 * vertically. Its InitialHeight is stored in DynamicSettings as invariant-culture text, with a
 * default of 1. After JSON loading that height is raised to at least 1.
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

public class WebStyleFieldDefinitionCssBackgroundImageSelect : WebStyleFieldDefinitionBaseSingleLine
{
	public WebStyleFieldDefinitionCssBackgroundImageSelect(IArticleStyleLike style)
		: base(StyleFieldType.CssBackgroundImageSelect, style)
	{
	}

	public override bool IsCapableOfBeingResizedInY => false;

	public override bool IsHtmlFieldType => false;

	public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider => new StyleFieldDefinitionPropertyGridProviderCssBackgroundImageSelect(this);

	/// <summary>
	/// Invariant culture keeps the decimal point as "." whatever the machine locale, so "1.5" reads
	/// back as 1.5 everywhere.
	/// </summary>
	public override double InitialHeight
	{
		get => ConvertHelper.ToDouble(DynamicSettings["InitialHeight"], 1, CultureInfo.InvariantCulture);
		set => DynamicSettings["InitialHeight"] = value.ToString(CultureInfo.InvariantCulture);
	}

	public override void LoadFromJson(JObject json, string folderPath)
	{
		base.LoadFromJson(json, folderPath);

		// This runs after base.LoadFromJson, so the clamp sees whatever state the base load
		// leaves. For example a stored 0.5 or -3 becomes 1.
		InitialHeight = Math.Max(1, InitialHeight);
	}

	public override string FormatString(object fieldValue, WebProject webProject) => WebHelper.GetUserReadableObjectName(ConvertHelper.ToString(fieldValue), webProject) ?? string.Empty;
}
