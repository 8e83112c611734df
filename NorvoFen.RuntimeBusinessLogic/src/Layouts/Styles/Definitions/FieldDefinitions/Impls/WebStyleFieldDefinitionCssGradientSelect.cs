/*
 * Describes a single-line style field for selecting a CSS gradient, fixed in vertical size and not
 * holding HTML. InitialHeight is persisted in DynamicSettings as invariant-culture text with a
 * fallback of 1. It is raised to at least 1 once JSON loading has finished. For display, the value
 * is resolved through the web project to a readable object name, and an empty string is used when
 * nothing is found.
 */
using System.Globalization;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;

public class WebStyleFieldDefinitionCssGradientSelect : WebStyleFieldDefinitionBaseSingleLine
{
	public WebStyleFieldDefinitionCssGradientSelect(IArticleStyleLike style)
		: base(StyleFieldType.CssGradientSelect, style)
	{
	}

	public override bool IsCapableOfBeingResizedInY => false;
	public override bool IsHtmlFieldType => false;
	public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider => new StyleFieldDefinitionPropertyGridProviderCssGradientSelect(this);
	public override double InitialHeight
	{
		get => ConvertHelper.ToDouble(DynamicSettings["InitialHeight"], 1, CultureInfo.InvariantCulture);
		set => DynamicSettings["InitialHeight"] = value.ToString(CultureInfo.InvariantCulture);
	}
	public override void LoadFromJson(Newtonsoft.Json.Linq.JObject json, string folderPath)
	{
		base.LoadFromJson(json, folderPath);

		// Math.Max keeps the height at 1 or more after loading, so 0.2 becomes 1 and 3 stays 3.
		InitialHeight = Math.Max(1, InitialHeight);
	}
	/// <summary>
	/// A null lookup result becomes an empty string, so the display text is never null.
	/// </summary>
	public override string FormatString(object fieldValue, WebProject webProject) => WebHelper.GetUserReadableObjectName(ConvertHelper.ToString(fieldValue), webProject) ?? string.Empty;
}
