/*
 * Describes a single-line checkbox style field with a fixed height and no HTML content. It reads
 * its value as a boolean and formats it as the field's own label followed by a localized yes or no
 * word. Because that label is already part of the formatted text, the field asks not to show a
 * separate label.
 */
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;

public class WebStyleFieldDefinitionCheckBox : WebStyleFieldDefinitionBaseSingleLine
{
	public WebStyleFieldDefinitionCheckBox(IArticleStyleLike style)
		: base(StyleFieldType.CheckBox, style)
	{
	}

	public override bool IsCapableOfBeingResizedInY => false;
	public override bool IsHtmlFieldType => false;

	public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider => new StyleFieldDefinitionPropertyGridProviderCheckBox(this);

	/// <summary>
	/// FormatString already puts Label in front of the value, so showing the label again would
	/// print it twice.
	/// </summary>
	public override bool WantShowLabel => false;

	public override string FormatString(object fieldValue, WebProject webProject)
	{
		// Whatever ConvertHelper.ToBoolean returns false for is shown as the "no" word, so it does
		// not tell a missing value apart from an unchecked one.
		var val = ConvertHelper.ToBoolean(fieldValue) ? Resources.Str_Yes : Resources.Str_No;
		return Label + ": " + val;
	}
}
