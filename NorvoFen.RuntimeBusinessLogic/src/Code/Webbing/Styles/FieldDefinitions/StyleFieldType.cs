using System;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles.FieldDefinitions
{
	/// <summary>
	/// Supported style field types
	/// </summary>
	public enum StyleFieldType
	{
		/// <summary>
		/// Unknown type
		/// </summary>
		[StyleFieldTypeInformation(
			typeof(object), // ClrType
			IsUsableInAttributes = false,
			TypeTitleResourceKey = "Str_StyleFieldType_Unknown",
			TypeTitleResourcesType = typeof(Resources),
			XmlAttributeString = "unknown"
		)]
		Unknown = -1,
		/// <summary>
		/// Single line entry
		/// </summary>
		[StyleFieldTypeInformation(
			typeof(string), // ClrType
			IsUsableInAttributes = true,
			WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionSingleLine),
			TypeTitleResourceKey = "Str_StyleFieldType_TextBoxSingleLine",
			TypeTitleResourcesType = typeof(Resources),
			XmlAttributeString = "text-singleline"
		)]
		TextBoxSingleLine = 0,
		/// <summary>
		/// Multi line entry
		/// </summary>
		[StyleFieldTypeInformation(
			typeof(string), // ClrType
			IsUsableInAttributes = true,
			WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionMultiLine),
			TypeTitleResourceKey = "Str_StyleFieldType_TextBoxMultiLine",
			TypeTitleResourcesType = typeof(Resources),
			XmlAttributeString = "text-multiline"
		)]
		TextBoxMultiLine = 1,

		/// <summary>
		/// Multi line entry
		/// </summary>
		[StyleFieldTypeInformation(
			typeof(string), // ClrType
			IsUsableInAttributes = true,
			WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionMultiLineBR),
			TypeTitleResourceKey = "Str_StyleFieldType_TextBoxMultiLineBR",
			TypeTitleResourcesType = typeof(Resources),
			XmlAttributeString = "text-multiline-br"
		)]
		TextBoxMultiLineBR = 2,

		/// <summary>
		/// Simple HTML WYSIWYG editor field
		/// </summary>
		[StyleFieldTypeInformation(
			typeof(string), // ClrType
			IsUsableInAttributes = true,
			WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionSimpleHtmlWysiwygEditor),
			TypeTitleResourceKey = "Str_StyleFieldType_SimpleHtmlWysiwygEditor",
			TypeTitleResourcesType = typeof(Resources),
			XmlAttributeString = "text-multiline-relative"
		)]
		SimpleHtmlWysiwygEditor = 3,

		/// <summary>
		/// Advanced HTML WYSIWYG editor field
		/// </summary>
		[StyleFieldTypeInformation(
			typeof(string), // ClrType
			IsUsableInAttributes = true,
			WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionAdvancedHtmlWysiwygEditor),
			TypeTitleResourceKey = "Str_StyleFieldType_AdvancedHtmlWysiwygEditor",
			TypeTitleResourcesType = typeof(Resources),
			XmlAttributeString = "text-multiline-relative-advanced"
		)]
		AdvancedHtmlWysiwygEditor = 111,

		/// <summary>
		/// Date/time editor
		/// </summary>
		[StyleFieldTypeInformation(
			typeof(DateTime), // ClrType
			IsUsableInAttributes = true,
			WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionDateTime),
			TypeTitleResourceKey = "Str_StyleFieldType_DateTime",
			TypeTitleResourcesType = typeof(Resources),
			XmlAttributeString = "datetime"
		)]
		DateTime = 5,
		/// <summary>
		/// Selection list (drop-down list)
		/// </summary>
		[StyleFieldTypeInformation(
			typeof(string), // ClrType
			IsUsableInAttributes = true,
			WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionList),
			TypeTitleResourceKey = "Str_StyleFieldType_DropDownList",
			TypeTitleResourcesType = typeof(Resources),
			XmlAttributeString = "list"
		)]
		DropDownList = 6,
		/// <summary>
		/// Image selection list
		/// </summary>
		[StyleFieldTypeInformation(
			typeof(string), // ClrType
			IsUsableInAttributes = true,
			WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionImageSelect),
			TypeTitleResourceKey = "Str_StyleFieldType_ImageSelect",
			TypeTitleResourcesType = typeof(Resources),
			XmlAttributeString = "image-select"
		)]
		ImageSelect = 7,
		/// <summary>
		/// URL selection field
		/// </summary>
		[StyleFieldTypeInformation(
			typeof(string), // ClrType
			IsUsableInAttributes = true,
			WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionUrlSelect),
			TypeTitleResourceKey = "Str_StyleFieldType_UrlSelect",
			TypeTitleResourcesType = typeof(Resources),
			XmlAttributeString = "url-select"
		)]
		UrlSelect = 8,
		/// <summary>
		/// Annotation
		/// </summary>
		[StyleFieldTypeInformation(
			typeof(string), // ClrType
			IsUsableInAttributes = false,
			WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionAnnotation),
			TypeTitleResourceKey = "Str_StyleFieldType_Annotation",
			TypeTitleResourcesType = typeof(Resources),
			XmlAttributeString = "infotext"
		)]
		Annotation = 9,
		/// <summary>
		/// Line
		/// </summary>
		[StyleFieldTypeInformation(
			typeof(string), // ClrType
			IsUsableInAttributes = false,
			WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionLine),
			TypeTitleResourceKey = "Str_StyleFieldType_Line",
			TypeTitleResourcesType = typeof(Resources),
			XmlAttributeString = "line"
		)]
		Line = 10,
		/// <summary>
		/// Custom editing field
		/// </summary>
		[StyleFieldTypeInformation(
			typeof(string), // ClrType
			IsUsableInAttributes = false,
			WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionWebArticleOverview),
			TypeTitleResourceKey = "Str_StyleFieldType_WebArticleOverview",
			TypeTitleResourcesType = typeof(Resources),
			XmlAttributeString = "custom"
		)]
		WebArticleOverview = 11,
		/// <summary>
		/// Single line entry with numeric up/down control
		/// </summary>
		[StyleFieldTypeInformation(
			typeof(int), // ClrType
			IsUsableInAttributes = true,
			WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionSingleLineUpDown),
			TypeTitleResourceKey = "Str_StyleFieldType_SingleLineUpDown",
			TypeTitleResourcesType = typeof(Resources),
			XmlAttributeString = "text-singleline-updown"
		)]
		SingleLineUpDown = 12,
		/// <summary>
		/// Image category selection list
		/// </summary>
		[StyleFieldTypeInformation(
			typeof(string), // ClrType
			IsUsableInAttributes = true,
			WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionImageCategorySelect),
			TypeTitleResourceKey = "Str_StyleFieldType_ImageCategorySelect",
			TypeTitleResourcesType = typeof(Resources),
			XmlAttributeString = "image-category-select"
		)]
		ImageCategorySelect = 13,
		/// <summary>
		/// Checkbox
		/// </summary>
		[StyleFieldTypeInformation(
			typeof(bool), // ClrType
			IsUsableInAttributes = true,
			WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionCheckBox),
			TypeTitleResourceKey = "Str_StyleFieldType_CheckBox",
			TypeTitleResourcesType = typeof(Resources),
			XmlAttributeString = "checkbox"
		)]
		CheckBox = 16,
		/// <summary>
		/// Web form selection
		/// </summary>
		[StyleFieldTypeInformation(
			typeof(string), // ClrType
			IsUsableInAttributes = true,
			WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionFormAssetSelect),
			TypeTitleResourceKey = "Str_StyleFieldType_FormAssetSelect",
			TypeTitleResourcesType = typeof(Resources),
			XmlAttributeString = "form-asset-select"
		)]
		FormAssetSelect = 17,
		/// <summary>
		/// Link label
		/// </summary>
		[StyleFieldTypeInformation(
			typeof(string), // ClrType
			IsUsableInAttributes = false,
			WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionLinkLabel),
			TypeTitleResourceKey = "Str_StyleFieldType_LinkLabel",
			TypeTitleResourcesType = typeof(Resources),
			XmlAttributeString = "link-label"
		)]
		LinkLabel = 18,
		/// <summary>
		/// Web browser
		/// </summary>
		[StyleFieldTypeInformation(
			typeof(string), // ClrType
			IsUsableInAttributes = false,
			WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionWebBrowser),
			TypeTitleResourceKey = "Str_StyleFieldType_WebBrowser",
			TypeTitleResourcesType = typeof(Resources),
			XmlAttributeString = "web-browser"
		)]
		WebBrowser = 19,
		/// <summary>
		/// Html source code editor field
		/// </summary>
		[StyleFieldTypeInformation(
			typeof(string), // ClrType
			IsUsableInAttributes = true,
			WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionHtmlSourceCodeEditor),
			TypeTitleResourceKey = "Str_StyleFieldType_HtmlSourceCodeEditor",
			TypeTitleResourcesType = typeof(Resources),
			XmlAttributeString = "html-source-editor"
		)]
		HtmlSourceCodeEditor = 20,
		/// <summary>
		/// User selection
		/// </summary>
		[StyleFieldTypeInformation(
			typeof(string), // ClrType
			IsUsableInAttributes = true,
			WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionUserSelect),
			TypeTitleResourceKey = "Str_StyleFieldType_UserSelect",
			TypeTitleResourcesType = typeof(Resources),
			XmlAttributeString = "user-select"
		)]
		UserSelect = 21,
		/// <summary>
		/// User group selection
		/// </summary>
		[StyleFieldTypeInformation(
			typeof(string), // ClrType
			IsUsableInAttributes = true,
			WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionUserGroupSelect),
			TypeTitleResourceKey = "Str_StyleFieldType_UserGroupSelect",
			TypeTitleResourcesType = typeof(Resources),
			XmlAttributeString = "user-group-select"
		)]
		UserGroupSelect = 22,
		/// <summary>
		/// Color selection
		/// </summary>
		[StyleFieldTypeInformation(
			typeof(string), // ClrType
			IsUsableInAttributes = true,
			WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionColorSelect),
			TypeTitleResourceKey = "Str_StyleFieldType_ColorSelect",
			TypeTitleResourcesType = typeof(Resources),
			XmlAttributeString = "color-selection"
		)]
		ColorSelect = 112,
		/// <summary>
		/// File selection
		/// </summary>
		[StyleFieldTypeInformation(
			typeof(string), // ClrType
			IsUsableInAttributes = true,
			WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionFileSelect),
			TypeTitleResourceKey = "Str_StyleFieldType_FileSelect",
			TypeTitleResourcesType = typeof(Resources),
			XmlAttributeString = "file-select"
		)]
		FileSelect = 113,
		/// <summary>
		/// Annotation
		/// </summary>
		[StyleFieldTypeInformation(
			typeof(string), // ClrType
			IsUsableInAttributes = false,
			WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionHtmlAnnotation),
			TypeTitleResourceKey = "Str_StyleFieldType_HtmlAnnotation",
			TypeTitleResourcesType = typeof(Resources),
			XmlAttributeString = "html-infotext"
		)]
		HtmlAnnotation = 114,
		/// <summary>
		/// Item template selection
		/// </summary>
		[StyleFieldTypeInformation(
			typeof(string), // ClrType
			IsUsableInAttributes = false,
			WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionItemTemplateSelect),
			TypeTitleResourceKey = "Str_StyleFieldType_ItemTemplateSelect",
			TypeTitleResourcesType = typeof(Resources),
			XmlAttributeString = "itemtemplate-selection"
		)]
		ItemTemplateSelect = 115,
		/// <summary>
		/// Page item selection
		/// </summary>
		[StyleFieldTypeInformation(
			typeof(string), // ClrType
			IsUsableInAttributes = true,
			WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionPageItemSelect),
			TypeTitleResourceKey = "Str_StyleFieldType_PageItemSelect",
			TypeTitleResourcesType = typeof(Resources),
			XmlAttributeString = "page-item-selection"
		)]
		PageItemSelect = 116,
		/// <summary>
		/// SOAP call
		/// </summary>
		[StyleFieldTypeInformation(
			typeof(string), // ClrType
			IsUsableInAttributes = false,
			WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionSoapCall),
			TypeTitleResourceKey = "Str_StyleFieldType_SoapCall",
			TypeTitleResourcesType = typeof(Resources),
			XmlAttributeString = "soap-call"
		)]
		SoapCall = 117,
	}
}
