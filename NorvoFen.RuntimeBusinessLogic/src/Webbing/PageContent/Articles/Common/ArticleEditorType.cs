/*
 * Lists the article editor kinds and attaches to each one an ArticleEditorTypeDetails record and a
 * localized description, looked up in the business-logic resources by key. The details say whether
 * the editor can have fields, give a JSON name and a format string field name, and carry an HTML
 * help text in German that documents the value keys the editor reads and writes. Those keys match
 * the constants in the specialized helper classes, such as HeaderArticleHelper and
 * HtmlFormArticleHelper, so keep the help text in step when a key changes.
 */
using System.ComponentModel;

using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;

/// <summary>
/// Values are set explicitly and leave gaps: 1 to 6, 9, 11 and 14 have no member. Declaration order
/// is not numeric order either, since ShopPromotedArticleWidget = 20 sits before 17. Code that
/// needs an ordering must sort by value, and a new member needs a number not yet taken.
/// </summary>
public enum ArticleEditorType
{
	/// <summary>
	/// None is the zero value, so a default or uninitialized field holds it. It is the only member
	/// without a FormatStringFieldName, its description key is ArticleEditorType_Unknown, and its
	/// help text describes underscore-prefixed _name keys for default alignment, level and color.
	/// </summary>
	[ArticleEditorTypeDetails(
		CanHaveFields = true,
		JsonValue = "",
		InternalInformation = "<b>Werte-Schlüssel:</b>\r\n\r\n" +
			"- _nameAlign = Standardwert für Ausrichtung (left, center, right)\r\n" +
			"- _nameLevel = Standardwert für Level (h1, h2, h3, h4)\r\n" +
			"- _nameColor = Standardwert für Farbe (HTML-Farbcode o.ä.)"
		)]
	[LocalizableDescription( "ArticleEditorType_Unknown", typeof( Resources ) )]
	None = 0,

	/// <summary>
	/// SingleImage is the first of the five kinds with CanHaveFields false. Its help text keys
	/// image, lightbox, clickurl, clicktarget and clicknofollow equal the SingleImageArticleHelper
	/// constants, and per that text the entered description is kept in the image's own Description
	/// field.
	/// </summary>
	[ArticleEditorTypeDetails(
		CanHaveFields = false,
		FormatStringFieldName = "excerpt",
		JsonValue = "singleImage",
		InternalInformation = "<b>Werte-Schlüssel:</b>\r\n\r\n" +
			"- image = Objekt-ID\r\n" +
			"- lightbox = ja/nein\r\n" +
			"- alt = Text fürs alt-Attribut\r\n" +
			"- clickurl = URL\r\n" +
			"- clicktarget\r\n" +
			"- clicknofollow = ja/nein\r\n\r\n" +
			"Die eingegebene Beschreibung wird im Description-Feld des Bildes gespeichert."
		)]
	[LocalizableDescription( "ArticleEditorType_SingleImage", typeof( Resources ) )]
	SingleImage = 7,

	/// <summary>
	/// The header help text lists settings shared by every slide (duration in milliseconds, effect,
	/// autoplay) and per-slide keys indexed 1..n up to header-count. These are the
	/// HeaderArticleHelper keys with {0} replaced by the index.
	/// </summary>
	[ArticleEditorTypeDetails(
		CanHaveFields = false,
		FormatStringFieldName = "excerpt",
		JsonValue = "pageHeader",
		InternalInformation = "Werte-Schlüssel:\r\n\r\n" +
			"- _imageLookupUniqueID = Elementname in Layout für Dateipfad\r\n" +
			"- _widthLookupUniqueID = Elementname in Layout für Breite\r\n" +
			"- _heightLookupUniqueID = Elementname in Layout für Höhe\r\n" +
			"- _areaLookupUniqueID = Elementname mit Bereich für auto. Header\r\n\r\n" +
			"Global für alle Header-Elemente:\r\n\r\n" +
			"- duration (in Millisekunden)\r\n" +
			"- effect (slide oder fade)\r\n" +
			"- autoplay (ja/nein)\r\n\r\n" +
			"Die einzelnen Header-Elemente:\r\n\r\n" +
			"- header-count (1..n)\r\n" +
			"- header-title-[i] (i = 1..n)\r\n" +
			"- header-title-level-[i] (i = 1..n)\r\n" +
			"- header-title-align-[i] (i = 1..n)\r\n" +
			"- header-title-color-[i] (i = 1..n)\r\n" +
			"- header-description-[i] (i = 1..n)\r\n" +
			"- header-image-[i] (i = 1..n)"
		)]
	[LocalizableDescription( "ArticleEditorType_SlidingPageHeader", typeof( Resources ) )]
	SlidingPageHeader = 8,

	/// <summary>
	/// Album keys here match ImageAlbumArticleHelper. Keys of the form _x_values hold choice lists
	/// written as Name#Value pairs joined by ' :: ', and per the help text the headline itself is
	/// kept in the article name.
	/// </summary>
	[ArticleEditorTypeDetails(
		CanHaveFields = false,
		FormatStringFieldName = "excerpt",
		JsonValue = "imageAlbum",
		InternalInformation = "<b>Werte-Schlüssel allgemein:</b>\r\n\r\n" +
			"- album = Objekt-ID\r\n" +
			"- headline_align (left, center, right)\r\n" +
			"- headline_level (h1, h2, h3, h4)\r\n" +
			"- headline_color (HTML-Farbcode o.ä.)\r\n\r\n" +
			"<b>Werte-Schlüssel für Album:</b>\r\n\r\n" +
			"- height = Höhe der Vorschaubilder in Album\r\n" +
			"- width = Breite der Vorschaubilder in Album\r\n" +
			"- margin = Abstand zwischen Vorschaubildern in Album\r\n\r\n" +
			"<b>Werteschlüssel für Diashow:</b>\r\n\r\n" +
			"- slideshowinterval = Dauer pro Dia in Sekunden\r\n" +
			"- slideshowtemplate = Vorlage\r\n" +
			"- _slideshowtemplate_values = Name1#Value1 :: Name2#Value2 :: ...\r\n\r\n" +
			"<b>Gemeinsame Werteschlüssel für Album und Diashow:</b>\r\n\r\n" +
			"- slideshow = Ob als Diaschau anzeigen (bool)\r\n" +
			"- titleposition = Ob/wie Bildbeschreibung anzeigen\r\n" +
			"- _titleposition_values = Name1#Value1 :: Name2#Value2 :: ...\r\n" +
			"- zoom = Vergrößerungseffekt\r\n" +
			"- _zoom_values = Name1#Value1 :: Name2#Value2 :: ...\r\n" +
			"- transition = Übergangseffekt\r\n" +
			"- _transition_values = Name1#Value1 :: Name2#Value2 :: ...\r\n\r\n" +
			"Die Überschrift selbst wird im Namen des Artikels gespeichert."
		)]
	[LocalizableDescription( "ArticleEditorType_ImageAlbum", typeof( Resources ) )]
	ImageAlbum = 10,

	/// <summary>
	/// Tabs keys match TabsArticleHelper, where tab-content-[i] is the constant KeyTabDescription.
	/// The display key and its _display_values list set how the tabs are shown.
	/// </summary>
	[ArticleEditorTypeDetails(
		CanHaveFields = false,
		FormatStringFieldName = "excerpt",
		JsonValue = "tabs",
		InternalInformation = "<b>Global für alle Tab-Elemente:</b>\r\n\r\n" +
			"- display = Wie die Tabs dargestellt werden (auch Default-Wert)\r\n" +
			"- _display_values = Name1#Value1 :: Name2#Value2 :: ...\r\n\r\n" +
			"<b>Farben:</b>\r\n\r\n" +
			"- color_back_active\r\n" +
			"- color_back_inactive\r\n" +
			"- color_text_active\r\n" +
			"- color_text_inactive\r\n" +
			"- color_border\r\n\r\n" +
			"<b>Die einzelnen Tab-Elemente:</b>\r\n\r\n" +
			"- tab-count (1..n)\r\n" +
			"- tab-title-[i] (i = 1..n)\r\n" +
			"- tab-content-[i] (i = 1..n)"
		)]
	[LocalizableDescription( "ArticleEditorType_Tabs", typeof( Resources ) )]
	Tabs = 12,

	/// <summary>
	/// Form keys match HtmlFormArticleHelper. element-count says how many indexed element groups
	/// exist, and element-value-[i] may hold several values separated by ';'.
	/// </summary>
	[ArticleEditorTypeDetails(
		CanHaveFields = false,
		FormatStringFieldName = "excerpt",
		JsonValue = "htmlForm",
		InternalInformation = "<b>Global für das Formular selbst:</b>\r\n\r\n" +
			"- action_url\r\n" +
			"- email_address\r\n" +
			"- email_subject\r\n" +
			"- error_page_url\r\n" +
			"- error_page_target\r\n" +
			"- success_page_url\r\n" +
			"- success_page_target\r\n\r\n" +
			"- _action_url_values := Name1#Url1 :: Name2#Url2 :: ...\r\n\r\n" +
			"<b>Global für die Formular-Elemente:</b>\r\n\r\n" +
			"- _element-inputtype = Standardwert\r\n" +
			"- _element-inputtype_values = Name1#Value1 :: Name2#Value2 :: ...\r\n\r\n" +
			"- element-count (1..n) = integer\r\n\r\n" +
			"<b>Die einzelnen Formular-Elemente:</b>\r\n\r\n" +
			"- element-attributes-[i] (i = 1..n)\r\n" +
			"- element-default-[i] (i = 1..n)\r\n" +
			"- element-type-[i] (i = 1..n) = text, textarea, combo, radio, check, hidden, info, separator, file.\r\n" +
			"- element-width-[i] (i = 1..n) = integer\r\n" +
			"- element-height-[i] (i = 1..n)\r\n" +
			"- element-ismultiline-[i] (i = 1..n) = boolean\r\n" +
			"- element-isrequired-[i] (i = 1..n) = boolean\r\n" +
			"- element-inputtype-[i] (i = 1..n) = string\r\n" +
			"- element-name-[i] (i = 1..n)\r\n" +
			"- element-value-[i] (i = 1..n) = Ein oder mehrere Werte. Falls mehrere Werte, mit ';' getrennt.\r\n" +
			"- element-inputtype-[i] (i = 1..n) = HTML5-Eingabetyp"
		)]
	[LocalizableDescription( "ArticleEditorType_HtmlForm", typeof( Resources ) )]
	HtmlForm = 13,

	/// <summary>
	/// From here to the end, every kind has CanHaveFields true, like None.
	/// </summary>
	[ArticleEditorTypeDetails(
		CanHaveFields = true,
		FormatStringFieldName = "excerpt",
		JsonValue = "genericListArticleEditor",
		InternalInformation = "<b>TODO</b>"
		)]
	[LocalizableDescription( "ArticleEditorType_GenericListArticleEditForm", typeof( Resources ) )]
	GenericListArticleEditForm = 15,

	[ArticleEditorTypeDetails(
		CanHaveFields = true,
		FormatStringFieldName = "excerpt",
		JsonValue = "shopArticleDetailsWidget",
		InternalInformation = "<b>TODO</b>"
		)]
	[LocalizableDescription( "ArticleEditorType_ShopArticleDetailsWidget", typeof( Resources ) )]
	ShopArticleDetailsWidget = 16,

	[ArticleEditorTypeDetails(
		CanHaveFields = true,
		FormatStringFieldName = "excerpt",
		JsonValue = "shopPromotedArticleWidget",
		InternalInformation = "<b>TODO</b>"
		)]
	[LocalizableDescription( "ArticleEditorType_ShopPromotedArticleWidget", typeof( Resources ) )]
	ShopPromotedArticleWidget = 20,

	[ArticleEditorTypeDetails(
		CanHaveFields = true,
		FormatStringFieldName = "excerpt",
		JsonValue = "shopBasketWidget",
		InternalInformation = "<b>TODO</b>"
		)]
	[LocalizableDescription( "ArticleEditorType_ShopBasketWidget", typeof( Resources ) )]
	ShopBasketWidget = 17,

	[ArticleEditorTypeDetails(
		CanHaveFields = true,
		FormatStringFieldName = "excerpt",
		JsonValue = "shopCategoryWidget",
		InternalInformation = "<b>TODO</b>"
		)]
	[LocalizableDescription( "ArticleEditorType_ShopCategoryWidget", typeof( Resources ) )]
	ShopCategoryWidget = 18,

	[ArticleEditorTypeDetails(
		CanHaveFields = true,
		FormatStringFieldName = "excerpt",
		JsonValue = "shopSearchResultsWidget",
		InternalInformation = "<b>TODO</b>"
		)]
	[LocalizableDescription( "ArticleEditorType_ShopSearchResultsWidget", typeof( Resources ) )]
	ShopSearchResultsWidget = 19,

	[ArticleEditorTypeDetails(
		CanHaveFields = true,
		FormatStringFieldName = "excerpt",
		JsonValue = "shopRevocationButtonWidget",
		InternalInformation = "<b>TODO</b>"
		)]
	[LocalizableDescription( "ArticleEditorType_ShopRevocationButtonWidget", typeof( Resources ) )]
	ShopRevocationButtonWidget = 21,
}
