/*
 * Defines enumerations whose members carry attribute metadata for web style fields, grid height
 * units, URL-rewriting server kinds, and user page permissions, retrieval modes and roles. The
 * enums contain no logic. Nearly all of their meaning sits in the attribute arguments on each
 * member: a localized title resource key, and for style field types also the value type, a
 * definition class, an XML attribute string and whether the field is usable in attributes. Code
 * that reads a member therefore depends on both its number and its attribute data, and an edit
 * must keep the two in step.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions {
    /// <summary>
    /// Members are identified by their explicit numbers, not by their declaration order. The
    /// numbers have gaps (4, 14, 15 and 23 to 110 are unused) and are not declared in ascending
    /// order. Renumbering a member changes what an existing integer maps to, while moving a line
    /// changes nothing. Every member's TypeTitleResourceKey follows the pattern
    /// "Str_StyleFieldType_" plus the member name, and all of them point at the same Resources
    /// type.
    /// </summary>
    public enum StyleFieldType {
        /// <summary>
        /// Unknown is the only member without a WebStyleFieldDefinitionType, and its value type is
        /// object. Code that resolves a definition class from the attribute gets none for it. It is
        /// also excluded from attribute use.
        /// </summary>
        [StyleFieldTypeInformation(typeof(object), IsUsableInAttributes=false, TypeTitleResourceKey="Str_StyleFieldType_Unknown", TypeTitleResourcesType=typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources), XmlAttributeString="unknown")]
        Unknown = -1,
        /// <summary>
        /// The XmlAttributeString values are all distinct, so an exact string lookup finds at most
        /// one member. Several share prefixes ("text-singleline" and "text-singleline-updown";
        /// "text-multiline", "text-multiline-br", "text-multiline-relative" and
        /// "text-multiline-relative-advanced"), so matching on anything but the whole string would
        /// be ambiguous.
        /// </summary>
        [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes=true, WebStyleFieldDefinitionType=typeof(WebStyleFieldDefinitionSingleLine), TypeTitleResourceKey="Str_StyleFieldType_TextBoxSingleLine", TypeTitleResourcesType=typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources), XmlAttributeString="text-singleline")]
        TextBoxSingleLine = 0,
        [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes=true, WebStyleFieldDefinitionType=typeof(WebStyleFieldDefinitionMultiLine), TypeTitleResourceKey="Str_StyleFieldType_TextBoxMultiLine", TypeTitleResourcesType=typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources), XmlAttributeString="text-multiline")]
        TextBoxMultiLine = 1,
        [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes=true, WebStyleFieldDefinitionType=typeof(WebStyleFieldDefinitionMultiLineBR), TypeTitleResourceKey="Str_StyleFieldType_TextBoxMultiLineBR", TypeTitleResourcesType=typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources), XmlAttributeString="text-multiline-br")]
        TextBoxMultiLineBR = 2,
        /// <summary>
        /// The XML string here is "text-multiline-relative" and does not echo the member name.
        /// Renaming either the member or the string independently would break the mapping between
        /// them.
        /// </summary>
        [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes=true, WebStyleFieldDefinitionType=typeof(WebStyleFieldDefinitionSimpleHtmlWysiwygEditor), TypeTitleResourceKey="Str_StyleFieldType_SimpleHtmlWysiwygEditor", TypeTitleResourcesType=typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources), XmlAttributeString="text-multiline-relative")]
        SimpleHtmlWysiwygEditor = 3,
        /// <summary>
        /// The value 111 sits between 3 and 5 in the source but sorts after InheritanceSelect's
        /// neighbours numerically. Ordering by value therefore places it among the 111 to 121
        /// block, not beside the simple editor.
        /// </summary>
        [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes=true, WebStyleFieldDefinitionType=typeof(WebStyleFieldDefinitionAdvancedHtmlWysiwygEditor), TypeTitleResourceKey="Str_StyleFieldType_AdvancedHtmlWysiwygEditor", TypeTitleResourcesType=typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources), XmlAttributeString="text-multiline-relative-advanced")]
        AdvancedHtmlWysiwygEditor = 111,
        /// <summary>
        /// This is one of the few members whose value type is not string. It is typed as
        /// System.DateTime, so values for this field are handled as dates rather than text.
        /// </summary>
        [StyleFieldTypeInformation(typeof(System.DateTime), IsUsableInAttributes=true, WebStyleFieldDefinitionType=typeof(WebStyleFieldDefinitionDateTime), TypeTitleResourceKey="Str_StyleFieldType_DateTime", TypeTitleResourcesType=typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources), XmlAttributeString="datetime")]
        DateTime = 5,
        [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes=true, WebStyleFieldDefinitionType=typeof(WebStyleFieldDefinitionList), TypeTitleResourceKey="Str_StyleFieldType_DropDownList", TypeTitleResourcesType=typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources), XmlAttributeString="list")]
        DropDownList = 6,
        [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes=true, WebStyleFieldDefinitionType=typeof(WebStyleFieldDefinitionImageSelect), TypeTitleResourceKey="Str_StyleFieldType_ImageSelect", TypeTitleResourcesType=typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources), XmlAttributeString="image-select")]
        ImageSelect = 7,
        [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes=true, WebStyleFieldDefinitionType=typeof(WebStyleFieldDefinitionUrlSelect), TypeTitleResourceKey="Str_StyleFieldType_UrlSelect", TypeTitleResourcesType=typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources), XmlAttributeString="url-select")]
        UrlSelect = 8,
        /// <summary>
        /// Annotation is marked unusable in attributes, like the other display-only kinds declared
        /// as false below. Those are Line, WebArticleOverview, LinkLabel, WebBrowser,
        /// HtmlAnnotation, ItemTemplateSelect, SoapCall, StyleGroup and InheritanceSelect.
        /// </summary>
        [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes=false, WebStyleFieldDefinitionType=typeof(WebStyleFieldDefinitionAnnotation), TypeTitleResourceKey="Str_StyleFieldType_Annotation", TypeTitleResourcesType=typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources), XmlAttributeString="infotext")]
        Annotation = 9,
        [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes=false, WebStyleFieldDefinitionType=typeof(WebStyleFieldDefinitionLine), TypeTitleResourceKey="Str_StyleFieldType_Line", TypeTitleResourcesType=typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources), XmlAttributeString="line")]
        Line = 10,
        /// <summary>
        /// The XML string for this member is the generic "custom" rather than a name derived from
        /// the member.
        /// </summary>
        [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes=false, WebStyleFieldDefinitionType=typeof(WebStyleFieldDefinitionWebArticleOverview), TypeTitleResourceKey="Str_StyleFieldType_WebArticleOverview", TypeTitleResourcesType=typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources), XmlAttributeString="custom")]
        WebArticleOverview = 11,
        /// <summary>
        /// The value type here is int, the only numeric field type. CheckBox below is the only bool
        /// type.
        /// </summary>
        [StyleFieldTypeInformation(typeof(int), IsUsableInAttributes=true, WebStyleFieldDefinitionType=typeof(WebStyleFieldDefinitionSingleLineUpDown), TypeTitleResourceKey="Str_StyleFieldType_SingleLineUpDown", TypeTitleResourcesType=typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources), XmlAttributeString="text-singleline-updown")]
        SingleLineUpDown = 12,
        [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes=true, WebStyleFieldDefinitionType=typeof(WebStyleFieldDefinitionImageCategorySelect), TypeTitleResourceKey="Str_StyleFieldType_ImageCategorySelect", TypeTitleResourcesType=typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources), XmlAttributeString="image-category-select")]
        ImageCategorySelect = 13,
        /// <summary>
        /// CheckBox is typed as bool and can be used in attributes.
        /// </summary>
        [StyleFieldTypeInformation(typeof(bool), IsUsableInAttributes=true, WebStyleFieldDefinitionType=typeof(WebStyleFieldDefinitionCheckBox), TypeTitleResourceKey="Str_StyleFieldType_CheckBox", TypeTitleResourcesType=typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources), XmlAttributeString="checkbox")]
        CheckBox = 16,
        [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes=true, WebStyleFieldDefinitionType=typeof(WebStyleFieldDefinitionFormAssetSelect), TypeTitleResourceKey="Str_StyleFieldType_FormAssetSelect", TypeTitleResourcesType=typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources), XmlAttributeString="form-asset-select")]
        FormAssetSelect = 17,
        [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes=false, WebStyleFieldDefinitionType=typeof(WebStyleFieldDefinitionLinkLabel), TypeTitleResourceKey="Str_StyleFieldType_LinkLabel", TypeTitleResourcesType=typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources), XmlAttributeString="link-label")]
        LinkLabel = 18,
        [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes=false, WebStyleFieldDefinitionType=typeof(WebStyleFieldDefinitionWebBrowser), TypeTitleResourceKey="Str_StyleFieldType_WebBrowser", TypeTitleResourcesType=typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources), XmlAttributeString="web-browser")]
        WebBrowser = 19,
        [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes=true, WebStyleFieldDefinitionType=typeof(WebStyleFieldDefinitionHtmlSourceCodeEditor), TypeTitleResourceKey="Str_StyleFieldType_HtmlSourceCodeEditor", TypeTitleResourcesType=typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources), XmlAttributeString="html-source-editor")]
        HtmlSourceCodeEditor = 20,
        [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes=true, WebStyleFieldDefinitionType=typeof(WebStyleFieldDefinitionUserSelect), TypeTitleResourceKey="Str_StyleFieldType_UserSelect", TypeTitleResourcesType=typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources), XmlAttributeString="user-select")]
        UserSelect = 21,
        [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes=true, WebStyleFieldDefinitionType=typeof(WebStyleFieldDefinitionUserGroupSelect), TypeTitleResourceKey="Str_StyleFieldType_UserGroupSelect", TypeTitleResourcesType=typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources), XmlAttributeString="user-group-select")]
        UserGroupSelect = 22,
        /// <summary>
        /// The value 112 continues the 111 to 121 block and does not follow UserGroupSelect's 22.
        /// </summary>
        [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes=true, WebStyleFieldDefinitionType=typeof(WebStyleFieldDefinitionColorSelect), TypeTitleResourceKey="Str_StyleFieldType_ColorSelect", TypeTitleResourcesType=typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources), XmlAttributeString="color-selection")]
        ColorSelect = 112,
        [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes=true, WebStyleFieldDefinitionType=typeof(WebStyleFieldDefinitionFileSelect), TypeTitleResourceKey="Str_StyleFieldType_FileSelect", TypeTitleResourcesType=typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources), XmlAttributeString="file-select")]
        FileSelect = 113,
        [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes=false, WebStyleFieldDefinitionType=typeof(WebStyleFieldDefinitionHtmlAnnotation), TypeTitleResourceKey="Str_StyleFieldType_HtmlAnnotation", TypeTitleResourcesType=typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources), XmlAttributeString="html-infotext")]
        HtmlAnnotation = 114,
        [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes=false, WebStyleFieldDefinitionType=typeof(WebStyleFieldDefinitionItemTemplateSelect), TypeTitleResourceKey="Str_StyleFieldType_ItemTemplateSelect", TypeTitleResourcesType=typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources), XmlAttributeString="itemtemplate-selection")]
        ItemTemplateSelect = 115,
        [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes=true, WebStyleFieldDefinitionType=typeof(WebStyleFieldDefinitionPageItemSelect), TypeTitleResourceKey="Str_StyleFieldType_PageItemSelect", TypeTitleResourcesType=typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources), XmlAttributeString="page-item-selection")]
        PageItemSelect = 116,
        [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes=false, WebStyleFieldDefinitionType=typeof(WebStyleFieldDefinitionSoapCall), TypeTitleResourceKey="Str_StyleFieldType_SoapCall", TypeTitleResourcesType=typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources), XmlAttributeString="soap-call")]
        SoapCall = 117,
        [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes=false, WebStyleFieldDefinitionType=typeof(WebStyleFieldDefinitionStyleGroup), TypeTitleResourceKey="Str_StyleFieldType_StyleGroup", TypeTitleResourcesType=typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources), XmlAttributeString="style-group")]
        StyleGroup = 118,
        [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes=true, WebStyleFieldDefinitionType=typeof(WebStyleFieldDefinitionImageSelectExtended), TypeTitleResourceKey="Str_StyleFieldType_ImageSelectExtended", TypeTitleResourcesType=typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources), XmlAttributeString="image-select-extended")]
        ImageSelectExtended = 119,
        /// <summary>
        /// InternalInformation holds German notes for this member, split across two concatenated
        /// literals. It states that article values use the suffix '_align' for alignment (left,
        /// center, right) and the suffix '_level' for the heading level (h1 to h4).
        /// </summary>
        [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes=true, WebStyleFieldDefinitionType=typeof(WebStyleFieldDefinitionSingleHeadline), TypeTitleResourceKey="Str_StyleFieldType_SingleHeadline", TypeTitleResourcesType=typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources), XmlAttributeString="single-headline", InternalInformation="Artikel-Werte:\r\n\r\n- Suffix \'_align\' für die Ausrichtung (left, center, right),\r\n- Suff" +
            "ix \'_level\' für die Ebene (h1, h2, h3, h4)")]
        SingleHeadline = 120,
        /// <summary>
        /// This is the highest value in the enum at 121. A new member needs an unused number, and
        /// the gaps at 4, 14, 15 and 23 to 110 are also free.
        /// </summary>
        [StyleFieldTypeInformation(typeof(string), IsUsableInAttributes=false, WebStyleFieldDefinitionType=typeof(WebStyleFieldDefinitionInheritanceSelect), TypeTitleResourceKey="Str_StyleFieldType_InheritanceSelect", TypeTitleResourcesType=typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources), XmlAttributeString="inheritance-selection")]
        InheritanceSelect = 121,
    }
}

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider {
    /// <summary>
    /// HeightType is the unit for a grid provider's height: a count of lines or a pixel value. Its
    /// descriptions come from StyleFieldResources, not from the Properties.Resources class used by
    /// the other enums here.
    /// </summary>
    public enum HeightType {
        [NorvoFen.LegacyRuntimeBase.Localization.LocalizableDescription("Str_StyleFieldGridProvider_HeightType_Lines", typeof(StyleFieldResources))]
        Lines = 0,
        [NorvoFen.LegacyRuntimeBase.Localization.LocalizableDescription("Str_StyleFieldGridProvider_HeightType_Pixels", typeof(StyleFieldResources))]
        Pixels = 1,
    }
}

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UrlRewriting {
    /// <summary>
    /// Only two server kinds exist. Each carries a localized description whose key uses the "SR_"
    /// prefix, unlike the "Str_" keys elsewhere in this file.
    /// </summary>
    public enum UrlRewritingServerType {
        [NorvoFen.LegacyRuntimeBase.Localization.LocalizableDescription("SR_UrlRewritingServerType_Apache", typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources))]
        Apache = 0,
        [NorvoFen.LegacyRuntimeBase.Localization.LocalizableDescription("SR_UrlRewritingServerType_MicrosoftIis", typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources))]
        MicrosoftIis = 1,
    }
}

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UserManagement {
    /// <summary>
    /// The Flags attribute makes these values a bit set. Each named value is a single power of two
    /// (1, 2, 4, 16, 8192 and 16777216), so permissions combine with bitwise OR. For example,
    /// EditPage | Read gives 5, and a test such as (p &amp; Read) != 0 is true for it. Bits 8, 32
    /// to 4096 and the others between 8192 and 16777216 carry no name.
    /// </summary>
    [System.Flags()]
    public enum UserPagePermission {
        /// <summary>
        /// None is zero, so it cannot be found by masking. Enum.HasFlag(None) is true for every
        /// value, which means an absence check must compare the whole value against None. It shares
        /// its description key with UserRole.None.
        /// </summary>
        [NorvoFen.LegacyRuntimeBase.Localization.LocalizableDescription("Str_Description_None", typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources))]
        None = 0,
        [NorvoFen.LegacyRuntimeBase.Localization.LocalizableDescription("Str_Description_EditPage", typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources))]
        EditPage = 1,
        [NorvoFen.LegacyRuntimeBase.Localization.LocalizableDescription("Str_Description_EditPageItems", typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources))]
        EditPageItems = 2,
        [NorvoFen.LegacyRuntimeBase.Localization.LocalizableDescription("Str_Description_Read", typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources))]
        Read = 4,
        /// <summary>
        /// Audience takes bit 16, skipping 8. Any value that has bit 8 set is not a named
        /// permission.
        /// </summary>
        [NorvoFen.LegacyRuntimeBase.Localization.LocalizableDescription("Str_Description_Audience", typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources))]
        Audience = 16,
        /// <summary>
        /// AddSubPages is 8192, which is 1 &lt;&lt; 13.
        /// </summary>
        [NorvoFen.LegacyRuntimeBase.Localization.LocalizableDescription("Str_Description_AddSubPages", typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources))]
        AddSubPages = 8192,
        /// <summary>
        /// PseudoForward is 16777216, which is 1 &lt;&lt; 24. It is the only member without a
        /// LocalizableDescription, so code that builds display text from the attribute finds none
        /// for it.
        /// </summary>
        PseudoForward = 16777216,
    }
    
    /// <summary>
    /// UserRetrieveActiveMode selects whether a user query includes inactive users. Its two values
    /// carry no localized descriptions.
    /// </summary>
    public enum UserRetrieveActiveMode {
        ActiveAndInactive = 0,
        OnlyActive = 1,
    }
    
    /// <summary>
    /// UserRole is not marked Flags, and its values 0 to 3 are sequential rather than bit
    /// positions. A user therefore holds a single role, and combining roles with OR produces
    /// another role's number. For example, Administrator | Webmaster gives 3, which is Editor.
    /// </summary>
    public enum UserRole {
        [NorvoFen.LegacyRuntimeBase.Localization.LocalizableDescription("Str_Description_None", typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources))]
        None = 0,
        [NorvoFen.LegacyRuntimeBase.Localization.LocalizableDescription("Str_Description_Administrator", typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources))]
        Administrator = 1,
        [NorvoFen.LegacyRuntimeBase.Localization.LocalizableDescription("Str_Description_Webmaster", typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources))]
        Webmaster = 2,
        [NorvoFen.LegacyRuntimeBase.Localization.LocalizableDescription("Str_Description_Editor", typeof(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources))]
        Editor = 3,
    }
}
