/*
 * Defines the kinds of page item as enum members and attaches metadata to each through two
 * attributes. LocalizableDescription gives the resource key and resource type for a member's
 * display text. PageItemMetaInfoDetails records whether the item can have fields, an optional
 * format-string field name and an optional free-text internal note. Members without an explicit
 * number take the previous value plus one, counting from Unknown = 0, so each value comes from its
 * member's position and any explicit pin before it. Code that reads these attributes by reflection
 * gets the metadata this way, not from the numbers.
 */
using System;
using System.Data;
using System.Windows.Forms;

using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBase;
using NorvoFen.LegacyRuntimeBase.Localization;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common
{
    /// <summary>
    /// Numbers are explicit at some members, so values have gaps: Overview is 6, not 5, and
    /// ImageAlbum is 10. Stored values depend on these numbers, so do not reorder or insert
    /// members.
    /// </summary>
    public enum PageItemMetaInfo
    {
        /// <summary>
        /// Unknown holds 0, which is also default(PageItemMetaInfo), so an uninitialised field or a
        /// stored zero reads as this member. Its internal note lists two value keys: _nameAlign
        /// takes left, center or right, and _nameLevel takes h1 to h4. The resource type is written
        /// fully qualified here, but it is the same Resources class that the other members reach
        /// through the Properties using directive.
        /// </summary>
        [LocalizableDescription("SR_PageItemMetaInfo_Unknown", typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources))]
        [PageItemMetaInfoDetails(
             CanHaveFields = true,
             InternalInformation =
                           "Werte-Schlüssel:\r\n" +
                           "\r\n" +
                           "- _nameAlign = Standardwert für Ausrichtung (left, center, right)\r\n" +
                           "- _nameLevel = Standardwert für Level (h1, h2, h3, h4)")]
        Unknown = 0,

        /// <summary>
        /// SiteSearch follows Unknown with no explicit number, so its value is 1. Its details
        /// attribute comes first while other members list the description first; attribute order on
        /// a member has no effect on how either attribute is read. Only CanHaveFields is set, so
        /// FormatStringFieldName and InternalInformation keep whatever defaults
        /// PageItemMetaInfoDetails gives them.
        /// </summary>
        [PageItemMetaInfoDetails(CanHaveFields = true)]
        [LocalizableDescription("SR_PageItemMetaInfo_SiteSearch", typeof(Resources))]
        SiteSearch,

        /// <summary>
        /// SiteMap takes the next implicit value, 2, because SiteSearch is 1. As with SiteSearch,
        /// the details attribute sets only CanHaveFields, to true. No internal note lists value
        /// keys for this kind, so any keys it reads are not described in this enum.
        /// </summary>
        [LocalizableDescription("SR_PageItemMetaInfo_SiteMap", typeof(Resources))]
        [PageItemMetaInfoDetails(CanHaveFields = true)]
        SiteMap,

        /// <summary>
        /// Toc is implicitly 3. Moving it or adding a member before it would change this number.
        /// Any value already stored for this kind would then map to a different member.
        /// </summary>
        [PageItemMetaInfoDetails(CanHaveFields = true)]
        [LocalizableDescription("SR_PageItemMetaInfo_Toc", typeof(Resources))]
        Toc,

        /// <summary>
        /// Form is implicitly 4, the last value before the gap at 5. If one member were added above
        /// Form, Form would become 5. If two were added, the member after Form would also become 6,
        /// the same value as Overview. C# accepts duplicate enum values without an error, so the
        /// two members could no longer be told apart when a stored 6 is read back. Adding a member
        /// between Form and Overview would take the unused 5. That would not shift Overview,
        /// because Overview is pinned, but it would still give meaning to a number that stored data
        /// never had.
        /// </summary>
        [PageItemMetaInfoDetails(CanHaveFields = true)]
        [LocalizableDescription("SR_PageItemMetaInfo_Form", typeof(Resources))]
        Form,

        /// <summary>
        /// The value 5 is skipped here; Overview must stay 6.
        /// </summary>
        [LocalizableDescription("SR_PageItemMetaInfo_Overview", typeof(Resources))]
        [PageItemMetaInfoDetails(CanHaveFields = true)]
        Overview = 6,

        /// <summary>
        /// Follows Overview, so its value is 7.
        /// </summary>
        [PageItemMetaInfoDetails(
             CanHaveFields = false,
             FormatStringFieldName = "excerpt",
             InternalInformation =
                           "Werte-Schlüssel:\r\n" +
                           "\r\n" +
                           "- image = Objekt-ID\r\n" +
                           "- lightbox = ja/nein\r\n" +
                           "- alt = Text fürs alt-Attribut\r\n" +
                           "- clickurl = URL\r\n" +
                           "- clicktarget\r\n" +
                           "- clicknofollow = ja/nein\r\n" +
                           "\r\n" +
                           "Die eingegebene Beschreibung wird im Description-Feld des Bildes gespeichert.")]
        [LocalizableDescription("SR_PageItemMetaInfo_SingleImage", typeof(Resources))]
        SingleImage,

        /// <summary>
        /// Value 8. Header entries are numbered from 1 up to header-count.
        /// </summary>
        [LocalizableDescription("SR_PageItemMetaInfo_SlidingPageHeader", typeof(Resources))]
        [PageItemMetaInfoDetails(
             CanHaveFields = false,
             FormatStringFieldName = "excerpt",
             InternalInformation =
                           "Werte-Schlüssel:\r\n" +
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
                           "- header-description-[i] (i = 1..n)\r\n" +
                           "- header-image-[i] (i = 1..n)")]
        SlidingPageHeader,


        /// <summary>
        /// Pinned to 10, so the value 9 is unused.
        /// </summary>
        [LocalizableDescription("SR_PageItemMetaInfo_ImageAlbum", typeof(Resources))]
        [PageItemMetaInfoDetails(
             CanHaveFields = false,
             FormatStringFieldName = "excerpt",
             InternalInformation =
                           "<b>Werte-Schlüssel allgemein:</b>\r\n" +
                           "\r\n" +
                           "- album = Objekt-ID\r\n" +
                           "- headline_align (left, center, right)\r\n" +
                           "- headline_level (h1, h2, h3, h4)\r\n" +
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
                           "Die Überschrift selbst wird im Namen des Artikels gespeichert.")]
        ImageAlbum = 10,

        /// <summary>
        /// Follows ImageAlbum, so its value is 11.
        /// </summary>
        [LocalizableDescription("SR_PageItemMetaInfo_Inherited", typeof(Resources))]
        [PageItemMetaInfoDetails(CanHaveFields = true)]
        Inherited,

        /// <summary>
        /// Value 12. Tab entries are numbered from 1 up to tab-count; display also acts as the
        /// default value.
        /// </summary>
        [LocalizableDescription("SR_PageItemMetaInfo_Tabs", typeof(Resources))]
        [PageItemMetaInfoDetails(
             CanHaveFields = false,
             FormatStringFieldName = "excerpt",
             InternalInformation =
                           "Global für alle Tab-Elemente:\r\n" +
                           "\r\n" +
                           "- display = Wie die Tabs dargestellt werden (auch Default-Wert)\r\n" +
                           "- _display_values = Name1#Value1 :: Name2#Value2 :: ...\r\n" +
                           "\r\n" +
                           "Farben:\r\n" +
                           "\r\n" +
                           "- color_back_active\r\n" +
                           "- color_back_inactive\r\n" +
                           "- color_text_active\r\n" +
                           "- color_text_inactive\r\n" +
                           "- color_border\r\n" +
                           "\r\n" +
                           "Die einzelnen Tab-Elemente:\r\n" +
                           "\r\n" +
                           "- tab-count (1..n)\r\n" +
                           "- tab-title-[i] (i = 1..n)\r\n" +
                           "- tab-content-[i] (i = 1..n)")]
        Tabs,
    }
}
