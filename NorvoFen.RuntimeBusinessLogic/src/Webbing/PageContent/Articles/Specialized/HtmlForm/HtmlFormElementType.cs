/*
 * Kinds of elements an HTML form article can hold. Each member pairs a localized display name from
 * the resources with a FormElement token. No member has an explicit value, so TextField is 0 and
 * FileUploadField is 8, and inserting a member shifts every later number.
 */
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.HtmlForm;

public enum HtmlFormElementType
{
	[LocalizableDescription("TextField", typeof(Resources))]
	[FormElement("text")]
	TextField,

	[LocalizableDescription("MemoField", typeof(Resources))]
	[FormElement("textarea")]
	MemoField,

	[LocalizableDescription("ComboField", typeof(Resources))]
	[FormElement("select")]
	ComboField,

	[LocalizableDescription("RadioField", typeof(Resources))]
	[FormElement("radio")]
	RadioField,

	[LocalizableDescription("CheckField", typeof(Resources))]
	[FormElement("checkbox")]
	CheckField,

	[LocalizableDescription("HiddenField", typeof(Resources))]
	[FormElement("hidden")]
	HiddenField,

	/// <summary>
	/// Unlike the other tokens, info and separator are not HTML element or input type names.
	/// </summary>
	[LocalizableDescription("DescriptionField", typeof(Resources))]
	[FormElement("info")]
	DescriptionField,

	[LocalizableDescription("SeparatorField", typeof(Resources))]
	[FormElement("separator")]
	SeparatorField,

	[LocalizableDescription("FileUploadField", typeof(Resources))]
	[FormElement("file")]
	FileUploadField
}
