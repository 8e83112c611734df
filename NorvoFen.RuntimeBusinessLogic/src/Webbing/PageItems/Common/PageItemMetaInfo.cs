/*
 * Lists the kinds of page item. Through two attributes per member, each kind gets a localized
 * description resource key and editor details. PageItemMetaInfoDetails says whether the item can
 * have fields. The members that cannot (SingleImage, SlidingPageHeader, ImageAlbum and Tabs)
 * instead name "excerpt" as their format string field and store their settings under the value
 * keys spelled out in InternalInformation. Every member has an explicit value, so reordering
 * members keeps their numbers; 5 and 9 belong to no member.
 */
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBase.Localization;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common
{
    public enum PageItemMetaInfo
    {
        /// <summary>
        /// Opaque/unspecific field type: this type always has to be ignored. Is used for
        /// easier implementation and binding compatibility.
        /// </summary>
        [PageItemMetaInfoDetails(CanHaveFields = true, InternalInformation = "Werte-Schlüssel:\r\n\r\n" +
            "- _nameAlign = Standardwert für Ausrichtung (left, center, right)\r\n" +
            "- _nameLevel = Standardwert für Level (h1, h2, h3, h4)")]
        [LocalizableDescription("SR_PageItemMetaInfo_Unknown", typeof(Properties.Resources))]
        Unknown = 0,

        /// <summary>
        /// SiteSearch, SiteMap, Toc, Form and Overview can have fields and carry no
        /// InternalInformation text.
        /// </summary>
        [PageItemMetaInfoDetails(CanHaveFields = true)]
        [LocalizableDescription("SR_PageItemMetaInfo_SiteSearch", typeof(Properties.Resources))]
        SiteSearch = 1,
        /// <summary>
        /// The order of the two attributes varies between members and carries no meaning in C#.
        /// </summary>
        [LocalizableDescription("SR_PageItemMetaInfo_SiteMap", typeof(Properties.Resources))]
        [PageItemMetaInfoDetails(CanHaveFields = true)]
        SiteMap = 2,
        [LocalizableDescription("SR_PageItemMetaInfo_Toc", typeof(Properties.Resources))]
        [PageItemMetaInfoDetails(CanHaveFields = true)]
        Toc = 3,
        [PageItemMetaInfoDetails(CanHaveFields = true)]
        [LocalizableDescription("SR_PageItemMetaInfo_Form", typeof(Properties.Resources))]
        Form = 4,
        /// <summary>
        /// Overview is 6. No member has 5, so casting 5 to this enum yields a value outside the
        /// named set.
        /// </summary>
        [LocalizableDescription("SR_PageItemMetaInfo_Overview", typeof(Properties.Resources))]
        [PageItemMetaInfoDetails(CanHaveFields = true)]
        Overview = 6,
        /// <summary>
        /// SingleImage keeps the image as an object ID and has yes/no flags for lightbox and
        /// nofollow. The entered description is stored in the image's own Description field.
        /// </summary>
        [LocalizableDescription("SR_PageItemMetaInfo_SingleImage", typeof(Properties.Resources))]
        [PageItemMetaInfoDetails(
            CanHaveFields = false,
            FormatStringFieldName = "excerpt",
            InternalInformation = "Werte-Schlüssel:\r\n\r\n" +
                "- image = Objekt-ID\r\n" +
                "- lightbox = ja/nein\r\n" +
                "- alt = Text fürs alt-Attribut\r\n" +
                "- clickurl = URL\r\n" +
                "- clicktarget\r\n" +
                "- clicknofollow = ja/nein\r\n\r\n" +
                "Die eingegebene Beschreibung wird im Description-Feld des Bildes gespeichert.")]
        SingleImage = 7,
        /// <summary>
        /// The global and per-header keys listed here are the ones HeaderArticleHelper defines. A
        /// header-count of n gives entries numbered 1 to n, so a count of 3 yields header-title-1,
        /// header-title-2 and header-title-3. Duration is in milliseconds and effect is slide or
        /// fade. The underscore keys name layout elements to look up.
        /// </summary>
        [LocalizableDescription("SR_PageItemMetaInfo_SlidingPageHeader", typeof(Properties.Resources))]
        [PageItemMetaInfoDetails(
            CanHaveFields = false,
            FormatStringFieldName = "excerpt",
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
            "- header-description-[i] (i = 1..n)\r\n" +
            "- header-image-[i] (i = 1..n)")]
        SlidingPageHeader = 8,
        /// <summary>
        /// Option lists such as _zoom_values use the form Name1#Value1 :: Name2#Value2: pairs are
        /// split by " :: " and a name is split from its value by "#". The slideshow interval is in
        /// seconds, unlike the millisecond header duration. The heading is stored in the article's
        /// name. ImageAlbum is 10; 9 has no member.
        /// </summary>
        [LocalizableDescription("SR_PageItemMetaInfo_ImageAlbum", typeof(Properties.Resources))]
        [PageItemMetaInfoDetails(
            CanHaveFields = false,
            FormatStringFieldName = "excerpt",
            InternalInformation = "<b>Werte-Schlüssel allgemein:</b>\r\n\r\n" +
            "- album = Objekt-ID\r\n" +
            "- headline_align (left, center, right)\r\n" +
            "- headline_level (h1, h2, h3, h4)\r\n\r\n" +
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
            "Die Überschrift selbst wird im Namen des Artikels gespeichert.")]
        ImageAlbum = 10,

        /// <summary>
        /// Inherited can have fields, like the plain item kinds above.
        /// </summary>
        [PageItemMetaInfoDetails(CanHaveFields = true)]
        [LocalizableDescription("SR_PageItemMetaInfo_Inherited", typeof(Properties.Resources))]
        Inherited = 11,

        /// <summary>
        /// Keys match TabsArticleHelper: a tab-count of n gives tab-title-i and tab-content-i for i
        /// from 1 to n. _display_values lists the display choices in the same Name#Value :: form
        /// used by the album.
        /// </summary>
        [LocalizableDescription("SR_PageItemMetaInfo_Tabs", typeof(Properties.Resources))]
        [PageItemMetaInfoDetails(
            CanHaveFields = false,
            FormatStringFieldName = "excerpt",
            InternalInformation = "Global für alle Tab-Elemente:\r\n\r\n" +
            "- display = Wie die Tabs dargestellt werden (auch Default-Wert)\r\n" +
            "- _display_values = Name1#Value1 :: Name2#Value2 :: ...\r\n\r\n" +
            "Farben:\r\n\r\n" +
            "- color_back_active\r\n" +
            "- color_back_inactive\r\n" +
            "- color_text_active\r\n" +
            "- color_text_inactive\r\n" +
            "- color_border\r\n\r\n" +
            "Die einzelnen Tab-Elemente:\r\n\r\n" +
            "- tab-count (1..n)\r\n" +
            "- tab-title-[i] (i = 1..n)\r\n" +
            "- tab-content-[i] (i = 1..n)")]
        Tabs = 12,
    }
}
