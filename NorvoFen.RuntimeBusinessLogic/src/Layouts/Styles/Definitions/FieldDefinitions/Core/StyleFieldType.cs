/*
 * Lists the kinds of field a style definition can hold. The StyleFieldTypeInformation attribute on
 * each member records several facts about that kind: the .NET type of its value, whether it is
 * usable in attributes, the web field definition class from the Impls namespace that implements
 * it, a title resource key in Properties.Resources, and its JSON name. These facts exist only in
 * the attributes, so a new field kind needs a member with a complete attribute. The using
 * directive is needed because every typeof for those classes refers to the Impls namespace.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;

/// <summary>
/// Values are assigned by hand and do not follow declaration order. For example, HtmlWysiwygEditor
/// is 111 and HtmlWysiwygEditorNative is 140, although they are declared third and fourth.
/// Enum.GetValues sorts by unsigned magnitude, so it returns TextBoxSingleLine (0) first and
/// Unknown (-1) last, because -1 read as unsigned is 0xFFFFFFFF. The numbers 2–4, 9, 14, 15, 17,
/// 121 and 122 are unused here.
/// </summary>
public enum StyleFieldType
{
    /// <summary>
    /// Unknown is the only member with value type object and the only one without a
    /// WebStyleFieldDefinitionType. It is also not usable in attributes.
    /// </summary>
    [StyleFieldTypeInformation(typeof(object), IsUsableInAttributes = false, TypeTitleResourceKey = "Str_StyleFieldType_Unknown", TypeTitleResourcesType = typeof(Properties.Resources), JsonName = "unknown")]
    Unknown = -1,
    /// <summary>
    /// The first attribute argument is the value type. It is string for most members; the
    /// exceptions are DateTime (DateTime), SingleLineUpDown (int), CheckBox (bool) and Unknown
    /// (object).
    /// </summary>
    [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = true, WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionTextBoxSingleLine), TypeTitleResourceKey = "Str_StyleFieldType_TextBoxSingleLine", TypeTitleResourcesType = typeof(Properties.Resources), JsonName = "text-singleline")]
    TextBoxSingleLine = 0,
    [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = true, WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionTextBoxMultiLine), TypeTitleResourceKey = "Str_StyleFieldType_TextBoxMultiLine", TypeTitleResourcesType = typeof(Properties.Resources), JsonName = "text-multiline")]
    TextBoxMultiLine = 1,
    /// <summary>
    /// The Native variant has a separate definition class, resource key and JSON name; only the
    /// added "-native" suffix separates its JSON name from this one.
    /// </summary>
    [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = true, WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionHtmlWysiwygEditor), TypeTitleResourceKey = "Str_StyleFieldType_HtmlWysiwygEditor", TypeTitleResourcesType = typeof(Properties.Resources), JsonName = "html-wysiwyg-editor")]
    HtmlWysiwygEditor = 111,
    [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = true, WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionHtmlWysiwygEditorNative), TypeTitleResourceKey = "Str_StyleFieldType_HtmlWysiwygEditorNative", TypeTitleResourcesType = typeof(Properties.Resources), JsonName = "html-wysiwyg-editor-native")]
    HtmlWysiwygEditorNative = 140,
    [StyleFieldTypeInformation(typeof(DateTime), IsUsableInAttributes = true, WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionDateTime), TypeTitleResourceKey = "Str_StyleFieldType_DateTime", TypeTitleResourcesType = typeof(Properties.Resources), JsonName = "datetime")]
    DateTime = 5,
    /// <summary>
    /// InternalInformation holds German guidance text. Here it asks for one list entry per line,
    /// with a name and its value separated by | on the same line. CheckedList carries exactly the
    /// same text.
    /// </summary>
    [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = true, WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionDropDownList), TypeTitleResourceKey = "Str_StyleFieldType_DropDownList", TypeTitleResourcesType = typeof(Properties.Resources), JsonName = "list", InternalInformation = "Ein Listenwert pro Zeile eingeben. \r\nName-Werte-Paar in einer Zeile mit | trennen.")]
    DropDownList = 6,
    [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = true, WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionImageSelect), TypeTitleResourceKey = "Str_StyleFieldType_ImageSelect", TypeTitleResourcesType = typeof(Properties.Resources), JsonName = "image-selection")]
    ImageSelect = 7,
    [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = true, WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionUrlSelect), TypeTitleResourceKey = "Str_StyleFieldType_UrlSelect", TypeTitleResourcesType = typeof(Properties.Resources), JsonName = "url-selection")]
    UrlSelect = 8,
    /// <summary>
    /// IsUsableInAttributes is false for 24 of the 43 members. These are Unknown, Line,
    /// WebArticleOverview, LinkLabel, WebBrowser, HtmlAnnotation, ItemTemplateSelect, SoapCall,
    /// StyleGroup, SingleHeadline, TabularData, the three CSS background and gradient kinds, Label,
    /// InfoIcon, TokenEdit, PictureBox, the three padding kinds, FlexboxAlign,
    /// MultiplePageSelection and TablePanel.
    /// </summary>
    [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = false, WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionLine), TypeTitleResourceKey = "Str_StyleFieldType_Line", TypeTitleResourcesType = typeof(Properties.Resources), JsonName = "line")]
    Line = 10,
    [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = false, WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionWebArticleOverview), TypeTitleResourceKey = "Str_StyleFieldType_WebArticleOverview", TypeTitleResourcesType = typeof(Properties.Resources), JsonName = "article-overview")]
    WebArticleOverview = 11,
    /// <summary>
    /// SingleLineUpDown is the only member whose value type is int. Its JSON name appends "-updown"
    /// to that of TextBoxSingleLine.
    /// </summary>
    [StyleFieldTypeInformation(typeof(int), IsUsableInAttributes = true, WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionSingleLineUpDown), TypeTitleResourceKey = "Str_StyleFieldType_SingleLineUpDown", TypeTitleResourcesType = typeof(Properties.Resources), JsonName = "text-singleline-updown")]
    SingleLineUpDown = 12,
    [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = true, WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionImageCategorySelect), TypeTitleResourceKey = "Str_StyleFieldType_ImageCategorySelect", TypeTitleResourcesType = typeof(Properties.Resources), JsonName = "image-category-selection")]
    ImageCategorySelect = 13,
    /// <summary>
    /// CheckBox is the only member whose value type is bool.
    /// </summary>
    [StyleFieldTypeInformation(typeof(bool), IsUsableInAttributes = true, WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionCheckBox), TypeTitleResourceKey = "Str_StyleFieldType_CheckBox", TypeTitleResourcesType = typeof(Properties.Resources), JsonName = "checkbox")]
    CheckBox = 16,
    [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = false, WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionLinkLabel), TypeTitleResourceKey = "Str_StyleFieldType_LinkLabel", TypeTitleResourcesType = typeof(Properties.Resources), JsonName = "link-label")]
    LinkLabel = 18,
    [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = false, WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionWebBrowser), TypeTitleResourceKey = "Str_StyleFieldType_WebBrowser", TypeTitleResourcesType = typeof(Properties.Resources), JsonName = "web-browser")]
    WebBrowser = 19,
    [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = true, WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionHtmlSourceCodeEditor), TypeTitleResourceKey = "Str_StyleFieldType_HtmlSourceCodeEditor", TypeTitleResourcesType = typeof(Properties.Resources), JsonName = "html-source-editor")]
    HtmlSourceCodeEditor = 20,
    [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = true, WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionColorSelect), TypeTitleResourceKey = "Str_StyleFieldType_ColorSelect", TypeTitleResourcesType = typeof(Properties.Resources), JsonName = "color-selection")]
    ColorSelect = 112,
    [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = true, WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionFileSelect), TypeTitleResourceKey = "Str_StyleFieldType_FileSelect", TypeTitleResourcesType = typeof(Properties.Resources), JsonName = "file-selection")]
    FileSelect = 113,
    /// <summary>
    /// JsonName is not derived from the member name. HtmlAnnotation maps to "infotext",
    /// ArticleSelect to "page-item-selection", StyleGroup to "group" and TokenEdit to "tags". All
    /// JSON names in this enum are distinct, so a new member must not reuse any of them.
    /// </summary>
    [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = false, WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionHtmlAnnotation), TypeTitleResourceKey = "Str_StyleFieldType_HtmlAnnotation", TypeTitleResourcesType = typeof(Properties.Resources), JsonName = "infotext")]
    HtmlAnnotation = 114,
    [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = false, WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionItemTemplateSelect), TypeTitleResourceKey = "Str_StyleFieldType_ItemTemplateSelect", TypeTitleResourcesType = typeof(Properties.Resources), JsonName = "itemtemplate-selection")]
    ItemTemplateSelect = 115,
    [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = true, WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionArticleSelect), TypeTitleResourceKey = "Str_StyleFieldType_ArticleSelect", TypeTitleResourcesType = typeof(Properties.Resources), JsonName = "page-item-selection")]
    ArticleSelect = 116,
    [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = false, WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionSoapCall), TypeTitleResourceKey = "Str_StyleFieldType_SoapCall", TypeTitleResourcesType = typeof(Properties.Resources), JsonName = "soap-call")]
    SoapCall = 117,
    [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = false, WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionStyleGroup), TypeTitleResourceKey = "Str_StyleFieldType_StyleGroup", TypeTitleResourcesType = typeof(Properties.Resources), JsonName = "group")]
    StyleGroup = 118,
    [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = true, WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionImageSelectExtended), TypeTitleResourceKey = "Str_StyleFieldType_ImageSelectExtended", TypeTitleResourcesType = typeof(Properties.Resources), JsonName = "image-select-extended")]
    ImageSelectExtended = 119,
    /// <summary>
    /// The InternalInformation text describes article values with the suffix '_align', taking left,
    /// center or right, and '_level', taking h1, h2, h3 or h4.
    /// </summary>
    [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = false, WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionSingleHeadline), TypeTitleResourceKey = "Str_StyleFieldType_SingleHeadline", TypeTitleResourcesType = typeof(Properties.Resources), JsonName = "single-headline", InternalInformation = "Artikel-Werte:\r\n\r\n- Suffix '_align' = die Ausrichtung (left, center, right),\r\n- Suffix '_level' = die Ebene (h1, h2, h3, h4)")]
    SingleHeadline = 120,
    /// <summary>
    /// The text is split across two literals joined with +. The compiler folds them into one
    /// constant string, which an attribute argument must be. It lists default keys: six
    /// htmlAttributes* strings (table, head row, head cells, even rows, odd rows, cells), showHead
    /// as a boolean, and columns as a JSON array of TabularDataColumnModel objects.
    /// </summary>
    [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = false, WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionTabularData), TypeTitleResourceKey = "Str_StyleFieldType_TabularData", TypeTitleResourcesType = typeof(Properties.Resources), JsonName = "tabular-data", InternalInformation = "Standardwerte:\r\n\r\n- htmlAttributesTable := string\r\n- htmlAttributesHeadRow := string\r\n- htmlAttributesHeadCells := string\r\n- htmlAttributesEvenRows := string\r\n- htmlAttributesOddRows := string\r\n- htmlAttributesCells := string\r\n- " +
            "showHead := boolean\r\n- columns := JSON-Array aus TabularDataColumnModel-Objekten")]
    TabularData = 123,
    /// <summary>
    /// FontSize and FontFamily store their selection as a string and are both usable in attributes.
    /// </summary>
    [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = true, WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionFontSize), TypeTitleResourceKey = "Str_StyleFieldType_FontSize", TypeTitleResourcesType = typeof(Properties.Resources), JsonName = "font-size-selection")]
    FontSize = 124,
    [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = true, WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionFontFamily), TypeTitleResourceKey = "Str_StyleFieldType_FontFamily", TypeTitleResourcesType = typeof(Properties.Resources), JsonName = "font-family-selection")]
    FontFamily = 125,
    /// <summary>
    /// The default keys here are background-attachment, -color, -position, -repeat and -size. The
    /// Simple variant at 130 lists the same keys without background-color. CssGradientSelect lists
    /// color, gradient, size and repeat.
    /// </summary>
    [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = false, WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionCssBackgroundImageSelect), TypeTitleResourceKey = "Str_StyleFieldType_CssBackgroundImageSelect", TypeTitleResourcesType = typeof(Properties.Resources), JsonName = "css-background-image-select", InternalInformation = "Standardwerte:\r\n\r\n- background-attachment := Siehe CSS-Doku\r\n- background-color := Siehe CSS-Doku\r\n- background-position := Siehe CSS-Doku\r\n- background-repeat := Siehe CSS-Doku\r\n- background-size := Siehe CSS-Doku")]
    CssBackgroundImageSelect = 126,
    [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = false, WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionCssGradientSelect), TypeTitleResourceKey = "Str_StyleFieldType_CssGradientSelect", TypeTitleResourcesType = typeof(Properties.Resources), JsonName = "css-gradient-select", InternalInformation = "Standardwerte:\r\n\r\n- background-color := Siehe CSS-Doku\r\n- background-gradient := Siehe CSS-Doku\r\n- background-size := Siehe CSS-Doku\r\n- background-repeat := Siehe CSS-Doku")]
    CssGradientSelect = 127,
    [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = true, WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionCheckedList), TypeTitleResourceKey = "Str_StyleFieldType_CheckedList", TypeTitleResourcesType = typeof(Properties.Resources), JsonName = "checked-list", InternalInformation = "Ein Listenwert pro Zeile eingeben. \r\nName-Werte-Paar in einer Zeile mit | trennen.")]
    CheckedList = 128,
    [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = false, WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionLabel), TypeTitleResourceKey = "Str_StyleFieldType_Label", TypeTitleResourcesType = typeof(Properties.Resources), JsonName = "label")]
    Label = 129,
    [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = false, WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionCssBackgroundImageSelectSimple), TypeTitleResourceKey = "Str_StyleFieldType_CssBackgroundImageSelectSimple", TypeTitleResourcesType = typeof(Properties.Resources), JsonName = "css-background-image-select-simple", InternalInformation = "Standardwerte:\r\n\r\n- background-attachment := Siehe CSS-Doku\r\n- background-position := Siehe CSS-Doku\r\n- background-repeat := Siehe CSS-Doku\r\n- background-size := Siehe CSS-Doku")]
    CssBackgroundImageSelectSimple = 130,
    [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = false, WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionInfoIcon), TypeTitleResourceKey = "Str_StyleFieldType_InfoText", TypeTitleResourcesType = typeof(Properties.Resources), JsonName = "info-icon")]
    InfoIcon = 131,
    [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = false, WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionTokenEdit), TypeTitleResourceKey = "Str_StyleFieldType_TokenEdit", TypeTitleResourcesType = typeof(Properties.Resources), JsonName = "tags")]
    TokenEdit = 132,
    [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = false, WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionPictureBox), TypeTitleResourceKey = "Str_StyleFieldType_PictureBox", TypeTitleResourcesType = typeof(Properties.Resources), JsonName = "picturebox")]
    PictureBox = 133,
    /// <summary>
    /// The default keys are left, top, right and bottom, each a string such as "4px". Padding2Lr
    /// keeps only left and right, and Padding2Tb keeps only top and bottom.
    /// </summary>
    [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = false, WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionPadding4), TypeTitleResourceKey = "Str_StyleFieldType_Padding4", TypeTitleResourcesType = typeof(Properties.Resources), JsonName = "padding-4", InternalInformation = "Standardwerte:\r\n\r\n- left := string, z. B. \"4px\"\r\n- top := string, z. B. \"4px\"\r\n- right := string, z. B. \"4px\"\r\n- bottom := string, z. B. \"4px\"")]
    Padding4 = 134,
    [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = false, WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionPadding2Lr), TypeTitleResourceKey = "Str_StyleFieldType_Padding2Lr", TypeTitleResourcesType = typeof(Properties.Resources), JsonName = "padding-2lr", InternalInformation = "Standardwerte:\r\n\r\n- left := string, z. B. \"4px\"\r\n- right := string, z. B. \"4px\"")]
    Padding2Lr = 135,
    [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = false, WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionPadding2Tb), TypeTitleResourceKey = "Str_StyleFieldType_Padding2Tb", TypeTitleResourcesType = typeof(Properties.Resources), JsonName = "padding-2tb", InternalInformation = "Standardwerte:\r\n\r\n- top := string, z. B. \"4px\"\r\n- bottom := string, z. B. \"4px\"")]
    Padding2Tb = 136,
    /// <summary>
    /// The single default key, alignment, is a string such as "flex-start".
    /// </summary>
    [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = false, WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionFlexboxAlign), TypeTitleResourceKey = "Str_StyleFieldType_FlexboxAlign", TypeTitleResourcesType = typeof(Properties.Resources), JsonName = "flexbox-align", InternalInformation = "Standardwerte:\r\n\r\n- alignment := string, z. B. \"flex-start\"")]
    FlexboxAlign = 137,
    [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = false, WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionMultiplePageSelection), TypeTitleResourceKey = "Str_StyleFieldType_MultiplePageSelection", TypeTitleResourcesType = typeof(Properties.Resources), JsonName = "multiple-page-selection")]
    MultiplePageSelection = 138,
    /// <summary>
    /// TablePanel (139) is declared last, but the highest value belongs to HtmlWysiwygEditorNative
    /// (140).
    /// </summary>
    [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = false, WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionTablePanel), TypeTitleResourceKey = "Str_StyleFieldType_TablePanel", TypeTitleResourcesType = typeof(Properties.Resources), JsonName = "table-panel")]
    TablePanel = 139,
}
