using System;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
	/// <summary>
	/// Definiert die Art, wie ein zu bearbeitender Inhalt angezeigt wird. Die Werte sind schon seit/gemäß Version 5.0.6.2 fix, da sie in der Projektvorlage fest mit 'Content_Styles[...] gesetzt sind und somit intern verwendet werden.<br />
	/// <br />
	/// Bitte bei dieser Enumeration auch das XSD-Schema anpassen.
	/// </summary>
	public enum StyleFieldType
	{
		/// <summary>
		/// Dies ist kein gültiger Wert, steht aber aus Kompatibilitätszwecken zur Verfügung.
		/// </summary>
		[StyleFieldTypeInformation(typeof(object), IsUsableInAttributes = false, TypeTitleResourceKey = "Str_StyleFieldType_Unknown", TypeTitleResourcesType = typeof(Resources), XmlAttributeString = "unknown")]
		Unknown = -1,
		/// <summary>
		/// Einzelne nicht umbrochene Textzeile.
		/// </summary>
		[StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = true, TypeTitleResourceKey = "Str_StyleFieldType_TextBoxSingleLine", TypeTitleResourcesType = typeof(Resources), XmlAttributeString = "text-singleline", WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionSingleLine))]
		TextBoxSingleLine = 0,
		/// <summary>
		/// Text über mehrere Zeilen, line-breaks werden normal in den HTML-Text geschrieben, HTML-Tags müssen witer unten beachtet werden.
		/// </summary>
		[StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = true, TypeTitleResourceKey = "Str_StyleFieldType_TextBoxMultiLine", TypeTitleResourcesType = typeof(Resources), XmlAttributeString = "text-multiline", WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionMultiLine))]
		TextBoxMultiLine = 1,
		/// <summary>
		/// Text über mehrere Zeilen, line-breaks werden als html-breaks (in Textform) in den HTML-Text geschrieben, HTML-Tags müssen witer unten beachtet werden.
		/// </summary>
		[StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = true, TypeTitleResourceKey = "Str_StyleFieldType_TextBoxMultiLineBR", TypeTitleResourcesType = typeof(Resources), XmlAttributeString = "text-multiline-br", WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionMultiLineBR))]
		TextBoxMultiLineBR = 2,
		/// <summary>
		/// HTML-Text, für den ein einfacher WYSIWYG-Editor eingesetzt wird.
		/// </summary>
		[StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = true, TypeTitleResourceKey = "Str_StyleFieldType_SimpleHtmlWysiwygEditor", TypeTitleResourcesType = typeof(Resources), XmlAttributeString = "text-multiline-relative", WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionSimpleHtmlWysiwygEditor))]
		SimpleHtmlWysiwygEditor = 3,
		/// <summary>
		/// HTML-Text, für den ein fortgeschrittener WYSIWYG-Editor eingesetzt wird.
		/// </summary>
		[StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = true, TypeTitleResourceKey = "Str_StyleFieldType_AdvancedHtmlWysiwygEditor", TypeTitleResourcesType = typeof(Resources), XmlAttributeString = "text-multiline-relative-advanced", WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionAdvancedHtmlWysiwygEditor))]
		AdvancedHtmlWysiwygEditor = 111,
		/// <summary>
		/// Datum und Uhrzeit (in einem oder getrennten Eingabefeldern).
		/// </summary>
		[StyleFieldTypeInformation(typeof(DateTime), IsUsableInAttributes = true, TypeTitleResourceKey = "Str_StyleFieldType_DateTime", TypeTitleResourcesType = typeof(Resources), XmlAttributeString = "datetime", WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionDateTime))]
		DateTime = 5,
		/// <summary>
		/// Ein Dropdown-Menü zur Defintion definierbarer Inhalte.
		/// </summary>
		[StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = true, TypeTitleResourceKey = "Str_StyleFieldType_DropDownList", TypeTitleResourcesType = typeof(Resources), XmlAttributeString = "list", WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionList))]
		DropDownList = 6,
		/// <summary>
		/// Diese Feldart ist als veraltet markiert, daher bitte auf 'FormAssetSelect' ausweichen.//Eingabe/Anzeige/Auswahl von/für Bildern( genaugenommen AssetUsages), *Daten: Guid(!), nicht der Text oder eine lokale Pfadangabe, eingebae Pfadeangabe zu Bild nicht mehr noetig, URL wird im Content-TplDisplayEngine ersetzt bzw. auf aktuellen http:// Pfad normalisiert.
		/// </summary>
		[StyleFieldTypeInformation(typeof(String), IsUsableInAttributes = true, TypeTitleResourceKey = "Str_StyleFieldType_ImageSelect", TypeTitleResourcesType = typeof(Resources), XmlAttributeString = "image-select", WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionImageSelect))]
		ImageSelect = 7,
		/// <summary>
		/// Ermoeglicht es einen http:/https:-Pfad oder einen Pfad zu einem Element (Seite bzw. Bild) auszuwaehlen.//*Daten: Pfar/URL, Filesystem oder http:, Pfad transformiert vollautomatisch die TplSystemDisplayEngine, Bilder werden mit http ersetzt, Seiten: versucht lauffähige Navigation aufzubauen bzw. liefert Text im Layout NavTarget_PageXYZ
		/// </summary>
		[StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = true, TypeTitleResourceKey = "Str_StyleFieldType_UrlSelect", TypeTitleResourcesType = typeof(Resources), XmlAttributeString = "url-select", WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionUrlSelect))]
		UrlSelect = 8,
		/// <summary>
		/// Stellt eine reine Informationsanzeige dar (Trenner bzw. Artikel-Einleitung für Übersichtsseiten).<br />
		/// <br />
		/// Weist darauf hin, dass Informationen in anderen Bausteinen zu diesem Baustein gespeichert werden!!!
		/// </summary>
		[StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = false, TypeTitleResourceKey = "Str_StyleFieldType_Annotation", TypeTitleResourcesType = typeof(Resources), XmlAttributeString = "infotext", WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionAnnotation))]
		Annotation = 9,
		/// <summary>
		/// Stellt eine grafische horizontale Linie dar. Sollte eine Horizontale Linie zusammen mit Annotationen ausgegeben werden muss bei Annotationen ein Padding im CSS gesetzt werden.
		/// </summary>
		[StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = false, TypeTitleResourceKey = "Str_StyleFieldType_Line", TypeTitleResourcesType = typeof(Resources), XmlAttributeString = "line", WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionLine))]
		Line = 10,
		/// <summary>
		/// Zeigt eine Übersicht über mehrere Artikel-Intro-Baustien an, die selbstständig aufgelöst werden und somit programmierbare und unterschiedliche Ausgabeformate ermöglichen.
		/// </summary>
		[StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = false, TypeTitleResourceKey = "Str_StyleFieldType_WebArticleOverview", TypeTitleResourcesType = typeof(Resources), XmlAttributeString = "custom", WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionWebArticleOverview))]
		WebArticleOverview = 11,
		/// <summary>
		/// Einzelne nicht umbrochene Textzeile mit einem Numeric-Up-Down-Feld zur schnellen Eingabe von Zahlenwerten.
		/// </summary>
		[StyleFieldTypeInformation(typeof(int), IsUsableInAttributes = true, TypeTitleResourceKey = "Str_StyleFieldType_SingleLineUpDown", TypeTitleResourcesType = typeof(Resources), XmlAttributeString = "text-singleline-updown", WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionSingleLineUpDown))]
		SingleLineUpDown = 12,
		/// <summary>
		/// Auswahl vom Typ "AssetUsage", zeigt Inhalts-Kategorien für Grafiken an.
		/// </summary>
		[StyleFieldTypeInformation(typeof(String), IsUsableInAttributes = true, TypeTitleResourceKey = "Str_StyleFieldType_ImageCategorySelect", TypeTitleResourcesType = typeof(Resources), XmlAttributeString = "image-category-select", WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionImageCategorySelect))]
		ImageCategorySelect = 13,
		/// <summary>
		/// Eine boolsche Auswahlbox.
		/// </summary>
		[StyleFieldTypeInformation(typeof(bool), IsUsableInAttributes = true, TypeTitleResourceKey = "Str_StyleFieldType_CheckBox", TypeTitleResourcesType = typeof(Resources), XmlAttributeString = "checkbox", WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionCheckBox))]
		CheckBox = 16,
		/// <summary>
		/// Eingabe/Anzeige/Auswahl von/für Formulare (Contracts mit NamedObjInstanceID), *Daten: Wert als NamedObjInstanceID, Guid, Anzeige: im aktuellen CultureInfo komplett von Content-TplDisplayEngine ausgefüllt.
		/// </summary>
		[StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = true, TypeTitleResourceKey = "Str_StyleFieldType_FormAssetSelect", TypeTitleResourcesType = typeof(Resources), XmlAttributeString = "form-asset-select", WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionFormAssetSelect))]
		FormAssetSelect = 17,
		/// <summary>
		/// Anzeige/Bearbeitung von Artikel-Link-Beziehungen (Pfadauflösung zu Artikel).
		/// </summary>
		[StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = false, TypeTitleResourceKey = "Str_StyleFieldType_LinkLabel", TypeTitleResourcesType = typeof(Resources), XmlAttributeString = "link-label", WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionLinkLabel))]
		LinkLabel = 18,
		/// <summary>
		/// Zeigte alte Version des Inhaltes an.
		/// </summary>
		[StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = false, TypeTitleResourceKey = "Str_StyleFieldType_WebBrowser", TypeTitleResourcesType = typeof(Resources), XmlAttributeString = "web-browser", WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionWebBrowser))]
		WebBrowser = 19,
		/// <summary>
		/// HTML-Quelltext
		/// </summary>
		[StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = true, TypeTitleResourceKey = "Str_StyleFieldType_HtmlSourceCodeEditor", TypeTitleResourcesType = typeof(Resources), XmlAttributeString = "html-source-editor", WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionHtmlSourceCodeEditor))]
		HtmlSourceCodeEditor = 20,
		/// <summary>
		/// Drop-Down-Liste für die Auswahl eines NorvoFen.RuntimeBusinessLogic.Webbing.Membership.UserEntry-Datensatzes.
		/// </summary>
		[StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = true, TypeTitleResourceKey = "Str_StyleFieldType_UserSelect", TypeTitleResourcesType = typeof(Resources), XmlAttributeString = "user-select", WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionUserSelect))]
		UserSelect = 21,
		/// <summary>
		/// Liste für die Auswahl eines NorvoFen.RuntimeBusinessLogic.Webbing.Membership.GroupEntry-Datensatzes.
		/// </summary>
		[StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = true, TypeTitleResourceKey = "Str_StyleFieldType_UserGroupSelect", TypeTitleResourcesType = typeof(Resources), XmlAttributeString = "user-group-select", WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionUserGroupSelect))]
		UserGroupSelect = 22,
		/// <summary>
		/// Auswahl einer Farbe.
		/// </summary>
		[StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = true, TypeTitleResourceKey = "Str_StyleFieldType_ColorSelect", TypeTitleResourcesType = typeof(Resources), XmlAttributeString = "color-selection", WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionColorSelect))]
		ColorSelect = 112,
		/// <summary>
		/// Auswahl einer Datei aus dem Dateibrowser.
		/// </summary>
		[StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = true, TypeTitleResourceKey = "Str_StyleFieldType_FileSelect", TypeTitleResourcesType = typeof(Resources), XmlAttributeString = "file-select", WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionFileSelect))]
		FileSelect = 113,
		/// <summary>
		/// Definert einen zum Style gehoerenden Anzeigetext und soll zur Anzeige von HTML-Text verwendet werden.
		/// </summary>
		[StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = false, TypeTitleResourceKey = "Str_StyleFieldType_HtmlAnnotation", TypeTitleResourcesType = typeof(Resources), XmlAttributeString = "html-infotext", WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionHtmlAnnotation))]
		HtmlAnnotation = 114,
		/// <summary>
		/// Auswahl eines Vorlagen-Baustein-Startseiten-Ersatz-Textes (Platzhalter-Text aus Vorlagenbaustein bzw. Anzeige in Projekt ohne ausgewählte Seite).
		/// </summary>
		[StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = false, TypeTitleResourceKey = "Str_StyleFieldType_ItemTemplateSelect", TypeTitleResourcesType = typeof(Resources), XmlAttributeString = "itemtemplate-selection", WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionItemTemplateSelect))]
		ItemTemplateSelect = 115,
		/// <summary>
		/// Auswahl einer Seite (Platzhalter in Übersichtsseiten, Auswahl einer anderen Seite)
		/// </summary>
		[StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = true, TypeTitleResourceKey = "Str_StyleFieldType_PageItemSelect", TypeTitleResourcesType = typeof(Resources), XmlAttributeString = "page-item-selection", WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionPageItemSelect))]
		PageItemSelect = 116,

		/// <summary>
		/// Einbindung eines asynchronen SOAP-Service-Client-Aufrufes.
		/// </summary>
		[StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = false, TypeTitleResourceKey = "Str_StyleFieldType_SoapCall", TypeTitleResourcesType = typeof(Resources), XmlAttributeString = "soap-call", WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionSoapCall))]
		SoapCall = 117,

		/// <summary>
		/// Gruppierende Anzeige in Form einer zusammenklappbaren Gruppe.
		/// </summary>
		[StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = false, TypeTitleResourceKey = "Str_StyleFieldType_StyleGroup", TypeTitleResourcesType = typeof(Resources), XmlAttributeString = "style-group", WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionStyleGroup))]
		StyleGroup = 118,


		/// <summary>
		/// Auswahl einer eindeutigen Bildgalerie bzw. Eingabe oder anzeige von so einer.
		/// </summary>
		[StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = true, TypeTitleResourceKey = "Str_StyleFieldType_ImageSelectExtended", TypeTitleResourcesType = typeof(Resources), XmlAttributeString = "image-select-extended", WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionImageSelectExtended))]
		ImageSelectExtended = 119,


		/// <summary>
		/// Auswahl von HTML-Überschriften (H1-H6), inkl. Ausrichtung.
		/// </summary>
		[StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = true, TypeTitleResourceKey = "Str_StyleFieldType_SingleHeadline", TypeTitleResourcesType = typeof(Resources), XmlAttributeString = "single-headline", InternalInformation = "Artikel-Werte:\r\n\r\n- Suffix '_align' für die Ausrichtung (left, center, right),\r\n- Suffix '_level' für die Ebene (h1, h2, h3, h4)", WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionSingleHeadline))]
		SingleHeadline = 120,

		/// <summary>
		/// Auswahl einer Vererbung anderer Style-Assets bzw. zum vervollständigen zu einer (XXX-Type.Style - Definition aus dem Typsystem erzeugt, fehlt die Style-Eigenschaft wird sie benötigt dann automatisch erzeugt).
		/// </summary>
		[StyleFieldTypeInformation(typeof(string), IsUsableInAttributes = false, TypeTitleResourceKey = "Str_StyleFieldType_InheritanceSelect", TypeTitleResourcesType = typeof(Resources), XmlAttributeString = "inheritance-selection", WebStyleFieldDefinitionType = typeof(WebStyleFieldDefinitionInheritanceSelect))]
		InheritanceSelect = 121,
	}
}
