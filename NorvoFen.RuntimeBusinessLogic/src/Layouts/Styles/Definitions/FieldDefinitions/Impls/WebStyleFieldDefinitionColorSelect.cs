/*
 * Describes a single-line color style field that cannot be resized vertically. It has an extra
 * boolean setting that controls an automatic button. FormatString gives Color objects and
 * parseable HTML color strings a consistent HTML color text. Named colors also get their name
 * appended. Any other input falls back to plain string conversion, so display text is never null.
 */
using System.Drawing;
using Ralvenor.VoyagerLibrary.Common;
using ZetaColorTools;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;

public class WebStyleFieldDefinitionColorSelect : WebStyleFieldDefinitionBaseSingleLine
{
	public WebStyleFieldDefinitionColorSelect(IArticleStyleLike style)
		: base(StyleFieldType.ColorSelect, style)
	{
	}

	public override bool IsCapableOfBeingResizedInY => false;

	public override bool IsHtmlFieldType => false;

	public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider => new StyleFieldDefinitionPropertyGridProviderColorSelect(this);

	public bool ShowAutomaticButton
	{
		get => ConvertHelper.ToBoolean(DynamicSettings["showAutomaticButton"]);
		set => DynamicSettings["showAutomaticButton"] = value.ToString();
	}

	/// <summary>
	/// The cases are taken in order: Color objects, then strings, then everything else.
	/// </summary>
	public override string FormatString(object fieldValue, WebProject webProject)
	{
		switch (fieldValue)
		{
			case Color color:
				return ColorConvertingHelper.Instance.ConvertColorToHtmlColor(color) ?? string.Empty;

			case string fieldValueAsString:
				{
					var fieldValueString = fieldValueAsString;

					// An empty string is returned through ConvertHelper without any attempt to
					// parse it.
					if (string.IsNullOrEmpty(fieldValueString))
					{
						return ConvertHelper.ToString(fieldValue) ?? string.Empty;
					}

					// When the text cannot be parsed as a color, the original text is returned
					// unchanged further down.
					var color = ColorConvertingHelper.Instance.ConvertHtmlColorToColor(fieldValueString);
					if (color != null)
					{
						// A named color gets its HTML form, a comma and its name, giving for
						// example the HTML code followed by ", Red". An unnamed color gets only
						// the HTML form.
						var colorAsHtml = !color.Value.IsNamedColor ?
							ColorConvertingHelper.Instance.ConvertColorToHtmlColor(color.Value) :
							ColorConvertingHelper.Instance.ConvertColorToHtmlColor(color.Value) + ", " + color.Value.Name;

						if (colorAsHtml == null)
						{
							return string.Empty;
						}

						var result = colorAsHtml;
						return result;
					}

					return ConvertHelper.ToString(fieldValue) ?? string.Empty;
				}
			default:
				return ConvertHelper.ToString(fieldValue) ?? string.Empty;
		}
	}
}
