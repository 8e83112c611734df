/*
 * Defines the article editor kinds. Each member pairs a resource key for its localized display
 * name with an ArticleEditorTypeDetails record. That record holds whether the editor can have
 * fields, its JSON identifier, the field used as format string, and an HTML-formatted note of the
 * value keys the editor reads and writes. Many of those key names are the same strings that the
 * header, HTML form, image album, single image and tab helper classes declare as constants, so a
 * key renamed in one place needs the same rename in the other.
 */
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Common
{
	/// <summary>
	/// Members carry explicit numbers that skip 1 to 6 and 9, so a new member needs its own
	/// explicit number. None is 0, which makes it the value of any uninitialised field of this
	/// type.
	/// </summary>
	public enum ArticleEditorType
	{
        /// <summary>
        /// Only None, Inherited and GenericListArticleEditForm set CanHaveFields to true. None and
        /// Inherited are also the only members without a FormatStringFieldName; every other member
        /// names excerpt.
        /// </summary>
        [LocalizableDescription("SR_PageItemMetaInfo_Unknown", typeof(Resources))]
        [ArticleEditorTypeDetails(
            CanHaveFields = true,
            JsonValue = "",
            InternalInformation = "<b>Werte-Schlüssel:</b>\r\n" +
            "\r\n" +
            "- _nameAlign = Standardwert für Ausrichtung (left, center, right)\r\n" +
            "- _nameLevel = Standardwert für Level (h1, h2, h3, h4)\r\n" +
            "- _nameColor = Standardwert für Farbe (HTML-Farbcode o.ä.)"
            )]
        None = 0,
        /// <summary>
        /// The keys listed here are the same strings as SingleImageArticleHelper's KeyImageOid,
        /// KeyLightBox, KeyClickUrl, KeyClickTarget and KeyClickNoFollow.
        /// </summary>
        [LocalizableDescription("SR_PageItemMetaInfo_SingleImage", typeof(Resources))]
        [ArticleEditorTypeDetails(
            CanHaveFields = false,
            FormatStringFieldName = "excerpt",
            JsonValue = "singleImage",
            InternalInformation = "<b>Werte-Schlüssel:</b>\r\n" +
            "\r\n" +
            "- image = Objekt-ID\r\n" +
            "- lightbox = ja/nein\r\n" +
            "- alt = Text fürs alt-Attribut\r\n" +
            "- clickurl = URL\r\n" +
            "- clicktarget\r\n" +
            "- clicknofollow = ja/nein\r\n" +
            "\r\n" +
            "Die eingegebene Beschreibung wird im Description-Feld des Bildes gespeichert."
            )]
        SingleImage=7,
        /// <summary>
        /// Keys written with [i] are per-header entries numbered from 1 to the value stored under
        /// header-count. HeaderArticleHelper holds them as format strings, so
        /// string.Format(KeyHeaderTitleText, 2) yields header-title-2 for the second header. The
        /// leading-underscore keys name layout elements rather than header values.
        /// </summary>
        [LocalizableDescription("SR_PageItemMetaInfo_SlidingPageHeader", typeof(Resources))]
        [ArticleEditorTypeDetails(
            CanHaveFields = false,
            FormatStringFieldName = "excerpt",
            JsonValue = "pageHeader",
            InternalInformation = "Werte-Schlüssel:\r\n" +
            "\r\n" +
			"- _imageLookupUniqueID = Elementname in Layout für Dateipfad\r\n" +
			"- _widthLookupUniqueID = Elementname in Layout für Breite\r\n" +
			"- _heightLookupUniqueID = Elementname in Layout für Höhe\r\n" +
			"- _areaLookupUniqueID = Elementname mit Bereich für auto. Header\r\n" +
            "\r\n" +
			"Global für alle Header-Elemente:\r\n" +
            "\r\n" +
			"- duration (in Millisekunden)\r\n" +
			"- effect (slide oder fade)\r\n" +
			"- autoplay (ja/nein)\r\n" +
            "\r\n" +
			"Die einzelnen Header-Elemente:\r\n" +
            "\r\n" +
			"- header-count (1..n)\r\n" +
			"- header-title-[i] (i = 1..n)\r\n" +
			"- header-title-level-[i] (i = 1..n)\r\n" +
			"- header-title-align-[i] (i = 1..n)\r\n" +
			"- header-title-color-[i] (i = 1..n)\r\n" +
			"- header-description-[i] (i = 1..n)\r\n" +
			"- header-image-[i] (i = 1..n)"
            )]
        SlidingPageHeader=8,
        /// <summary>
        /// Each _..._values key holds a choice list as Name#Value pairs joined by " :: ". For
        /// example, "A#1 :: B#2" gives two choices, A with value 1 and B with value 2. The album
        /// key and the three headline keys match ImageAlbumArticleHelper's constants.
        /// </summary>
        [LocalizableDescription("SR_PageItemMetaInfo_ImageAlbum", typeof(Resources))]
        [ArticleEditorTypeDetails(
            CanHaveFields = false,
            FormatStringFieldName = "excerpt",
            JsonValue = "imageAlbum",
            InternalInformation = "<b>Werte-Schlüssel allgemein:</b>\r\n" +
            "\r\n" +
            "- album = Objekt-ID\r\n" +
            "- headline_align (left, center, right)\r\n" +
            "- headline_level (h1, h2, h3, h4)\r\n" +
            "- headline_color (HTML-Farbcode o.ä.)\r\n" +
			"\r\n" +
            "<b>Werte-Schlüssel für Album:</b>\r\n" +
            "\r\n" +
            "- height = Höhe der Vorschaubilder in Album\r\n" +
            "- width = Breite der Vorschaubilder in Album\r\n" +
            "- margin = Abstand zwischen Vorschaubildern in Album\r\n" +
			"\r\n" +
            "<b>Werteschlüssel für Diashow:</b>\r\n" +
            "\r\n" +
            "- slideshowinterval = Dauer pro Dia in Sekunden\r\n" +
            "- slideshowtemplate = Vorlage\r\n" +
            "- _slideshowtemplate_values = Name1#Value1 :: Name2#Value2 :: ...\r\n" +
			"\r\n" +
            "<b>Gemeinsame Werteschlüssel für Album und Diashow:</b>\r\n" +
            "\r\n" +
            "- slideshow = Ob als Diaschau anzeigen (bool)\r\n" +
            "- titleposition = Ob/wie Bildbeschreibung anzeigen\r\n" +
            "- _titleposition_values = Name1#Value1 :: Name2#Value2 :: ...\r\n" +
            "- zoom = Vergrößerungseffekt\r\n" +
            "- _zoom_values = Name1#Value1 :: Name2#Value2 :: ...\r\n" +
            "- transition = Übergangseffekt\r\n" +
            "- _transition_values = Name1#Value1 :: Name2#Value2 :: ...\r\n" +
            "\r\n" +
            "Die Überschrift selbst wird im Namen des Artikels gespeichert."
            )]
        ImageAlbum=10,
        /// <summary>
        /// Inherited lists no value keys of its own. Like None, it can have fields and has no
        /// format string field.
        /// </summary>
        [LocalizableDescription("SR_PageItemMetaInfo_Inherited", typeof(Resources))]
        [ArticleEditorTypeDetails(
            CanHaveFields = true,
            JsonValue = "inherited")]
        Inherited = 11,
        /// <summary>
        /// tab-count gives n, and tab-title-[i] and tab-content-[i] exist for i = 1 to n. These are
        /// the KeyTabTitle and KeyTabDescription format strings of TabsArticleHelper, while the
        /// five colour keys match its KeyColor constants.
        /// </summary>
        [LocalizableDescription("SR_PageItemMetaInfo_Tabs", typeof(Resources))]
        [ArticleEditorTypeDetails(
            CanHaveFields = false,
            FormatStringFieldName = "excerpt",
            JsonValue = "tabs",
            InternalInformation = "<b>Global für alle Tab-Elemente:</b>\r\n" +
            "\r\n" +
            "- display = Wie die Tabs dargestellt werden (auch Default-Wert)\r\n" +
            "- _display_values = Name1#Value1 :: Name2#Value2 :: ...\r\n" +
            "\r\n" +
            "<b>Farben:</b>\r\n" +
            "\r\n" +
            "- color_back_active\r\n" +
            "- color_back_inactive\r\n" +
            "- color_text_active\r\n" +
            "- color_text_inactive\r\n" +
            "- color_border\r\n" +
            "\r\n" +
            "<b>Die einzelnen Tab-Elemente:</b>\r\n" +
            "\r\n" +
            "- tab-count (1..n)\r\n" +
            "- tab-title-[i] (i = 1..n)\r\n" +
            "- tab-content-[i] (i = 1..n)"
            )]
        Tabs=12,
        /// <summary>
        /// element-count gives n for the per-element keys, which HtmlFormArticleHelper declares as
        /// format strings such as element-name-{0}. _element-inputtype supplies the default that
        /// element-inputtype-[i] starts from. element-value-[i] may hold several values separated
        /// by ';', so "a;b;c" gives three values.
        /// </summary>
        [LocalizableDescription("SR_PageItemMetaInfo_HtmlForm", typeof(Resources))]
        [ArticleEditorTypeDetails(
            CanHaveFields = false,
            FormatStringFieldName = "excerpt",
            JsonValue = "htmlForm",
            InternalInformation = "<b>Global für das Formular selbst:</b>\r\n" +
            "\r\n" +
            "- action_url\r\n" +			
			"- email_address\r\n" +
			"- email_subject\r\n" +
			"- error_page_url\r\n" +
			"- error_page_target\r\n" +
			"- success_page_url\r\n" +
			"- success_page_target\r\n" +
			"\r\n" +
            "- _action_url_values := Name1#Url1 :: Name2#Url2 :: ...\r\n" +
			"\r\n" +
            "<b>Global für die Formular-Elemente:</b>\r\n" +
            "\r\n" +
            "- _element-inputtype = Standardwert\r\n" +
            "- _element-inputtype_values = Name1#Value1 :: Name2#Value2 :: ...\r\n" +
			"\r\n" +
            "- element-count (1..n) = integer\r\n" +
			"\r\n" +
            "<b>Die einzelnen Formular-Elemente:</b>\r\n" +
			"\r\n" +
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
        HtmlForm = 13,
        /// <summary>
        /// This editor's InternalInformation names no value keys; its form comes from the
        /// editor.html file in the widget folder.
        /// </summary>
        [LocalizableDescription("SR_PageItemMetaInfo_GenericHtmlArticleEditForm", typeof(Resources))]
        [ArticleEditorTypeDetails(
            CanHaveFields = false,
            FormatStringFieldName = "excerpt",
            JsonValue = "genericHtmlArticleEditor",
            InternalInformation = "Eine im Widget-Ordner vorhandene Datei \"<b>editor.html</b>\" wird in den Webbrowser automatisch geladen."
            )]
        GenericHtmlArticleEditForm = 14,
        /// <summary>
        /// This is the only member that both can have fields and names a format string field.
        /// </summary>
        [LocalizableDescription("SR_PageItemMetaInfo_GenericListArticleEditForm", typeof(Resources))]
        [ArticleEditorTypeDetails(
            CanHaveFields = true,
            FormatStringFieldName = "excerpt",
            JsonValue = "genericListArticleEditor",
            InternalInformation = "<b>TODO</b>"
            )]
        GenericListArticleEditForm = 15,
    }
}
