namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;

using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Text;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools.Imaging;
using NorvoFen.CommonInterfaces;
using NorvoFen.LicensingV12;
using NorvoFen.LicensingV125;
using Version = System.Version;
using NorvoFen.RuntimeBase;
using NorvoFen.RuntimeBase.Images;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBase.Sys.Json;
using NorvoFen.RuntimeBusinessLogic.Layouts.Assets;
using NorvoFen.RuntimeBusinessLogic.Layouts.Attributes;
using NorvoFen.RuntimeBusinessLogic.Layouts.Bundling.Rendering;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.Downloading;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.StyleCompatibilityAdapters;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Reading;
using NorvoFen.RuntimeBusinessLogic.Publishing;
using NorvoFen.RuntimeBusinessLogic.Publishing.Requirements;
using NorvoFen.RuntimeBusinessLogic.Webbing;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using ZetaShortPaths;

/// <summary>
/// Klasse: WebArticleStyle
/// </summary>
[DebuggerDisplay("{Name}, {Version}, {LoadedFromJsonFilePath}")]
public class WebArticleStyle : IArticleStyleLike, IOnPageInsertable, IStyleDefaultHolder, IComparable, IComparable<WebArticleStyle>, IEquatable<WebArticleStyle>
{
    private readonly List<WebAttribute> _attributes = new List<WebAttribute>();
    private byte[] _bitmapImageBytes;
    private List<BundleSourceInfo> _assets = [];
    private List<WebStyleFieldDefinitionBase> _fieldDefinitions = new List<WebStyleFieldDefinitionBase>();
    private List<ItemTemplate> _itemTemplates = new List<ItemTemplate>();
    private byte[] _svgImageBytes;

    /// <summary>
    /// PHP Settings
    /// </summary>
    public PhpRequirementsModel PhpRequirements { get; private set; }

    /// <inheritdoc/>
    public WebArticleStyle Clone()
    {
        return new WebArticleStyle().CopyFrom(this);
    }

    /// <summary>
    /// From another instance of WebArticleStyle to this: Copy all content members.
    /// </summary>
    /// <param name="source"> Quelle.</param>
    /// <returns>This for Chaining.</returns>
    public WebArticleStyle CopyFrom(WebArticleStyle source)
    {
        // Copying from itself or from null leaves the instance unchanged.
        if (source == this || source is null)
        {
            return this;
        }

        this.DynamicSettings = new StringStringDictionary(source.DynamicSettings);

        // Field definitions are cloned against this instance so their owner is the copy. Item
        // templates, assets, image bytes, ExtendedJson and PhpRequirements are shared with the
        // source.
        this._fieldDefinitions = this.cloneFieldDefinitions(source._fieldDefinitions);
        this._itemTemplates = source._itemTemplates.ToList();
        this.ExtendedJson = source.ExtendedJson;

        this._assets = source._assets.ToList();
        this._attributes.Clear();
        this._attributes.AddRange(source._attributes);
        this._bitmapImageBytes = source._bitmapImageBytes;
        this._svgImageBytes = source._svgImageBytes;
        this.LoadedFromJsonFilePath = source.LoadedFromJsonFilePath;
        this.LoadedFromScope = source.LoadedFromScope;
        this.Name = source.Name;
        this.PhpRequirements = source.PhpRequirements;
        return this;
    }

    private List<WebStyleFieldDefinitionBase> cloneFieldDefinitions(IEnumerable<WebStyleFieldDefinitionBase> fieldDefinitions)
    {
        return fieldDefinitions.Select(fd => fd.Clone(this)).ToList();
    }

    /// <inheritdoc/>
    [Pure]
    public override string ToString()
    {
        return $"{this.Name}, {this.Version}, {this.LoadedFromJsonFilePath}";
    }

    /// <summary>
    /// Gets a value indicating whether property IsDeprecated.
    /// </summary>
    public bool IsDeprecated
    {
        get
        {
            // A style counts as deprecated if its folder sits directly inside a folder named
            // "_deprecated" (case-insensitive), or if the userSelectable setting is false.
            if (!string.IsNullOrEmpty(this.LoadedFromJsonFolderPath)
                && new DirectoryInfo(this.LoadedFromJsonFolderPath).Parent?.Name.EqualsNoCase("_deprecated") == true)
            {
                return true;
            }

            return this.userSelectable == false;
        }
    }

    /// <summary>
    /// Gets or sets the unique style name, derived from folder name.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets the widget name, same as Name.
    /// </summary>
    public string WidgetName => this.Name;

    /// <summary>
    /// Style-Version for Online-Updating-System.
    /// </summary>
    public Version Version
    {
        get
        {
            var strValue = ConvertHelper.ToString(this.DynamicSettings["version"], WebArticleStyleJsonDefaults.GetDefaultForSettings<string>("version"));
            if (!string.IsNullOrEmpty(strValue))
            {
                // Version.Parse throws on a malformed value. MinAppVersion uses TryParse instead
                // and falls back to 0.0.
                return Version.Parse(strValue);
            }

            return new Version();
        }

        set
        {
            this.DynamicSettings["version"] = value.ToString();
        }
    }

    /// <summary>
    /// MinAppVersion for Online-Updating-System.
    /// </summary>
    public Version MinAppVersion
    {
        get
        {
            var strValue = ConvertHelper.ToString(this.DynamicSettings["minAppVersion"], WebArticleStyleJsonDefaults.GetDefaultForSettings<string>("minAppVersion"));
            if (!string.IsNullOrEmpty(strValue))
            {
                return Version.TryParse(strValue, out var version) ? version : new Version();
            }

            return new Version();
        }

        set
        {
            this.DynamicSettings["minAppVersion"] = value.ToString();
        }
    }

    /// <summary>
    /// Get a style specific settings by key.
    /// </summary>
    /// <param name="name">Name des Eintrages.</param>
    /// <returns>Der Wert.</returns>
    public string GetStyleValue(string name)
    {
        var obj = this.DynamicSettings[name];
        var retVal = ConvertHelper.ToString(obj, WebArticleStyleJsonDefaults.GetDefaultForSettings<string>(name));
        return retVal ?? string.Empty;
    }

    /// <summary>
    /// Filter/Search value, that can be used base on this category, zime, etc..
    /// </summary>
    public string FilterAndSearchKeywords => ConvertHelper.ToString(this.DynamicSettings["searchKeywords"]);

    /// <summary>
    /// Gets/sets Name of the main category this style is part of (interner name).
    /// </summary>
    public string RootCategoryInternalName
    {
        get
        {
            return ConvertHelper.ToString(this.DynamicSettings["mainCategory"], WebArticleStyleJsonDefaults.GetDefaultForSettings<string>("mainCategory"));
        }

        set
        {
            this.DynamicSettings["mainCategory"] = value;
        }
    }

    /// <summary>
    /// Gets/sets Name of the category this style is part of (interner name).
    /// </summary>
    public string ChildCategoryInternalName
    {
        get { return ConvertHelper.ToString(this.DynamicSettings["category"], WebArticleStyleJsonDefaults.GetDefaultForSettings<string>("category")); }
        set { this.DynamicSettings["category"] = value; }
    }

    /// <summary>
    /// Userfreundliche Beschreibung (UI-Name) der Textbausteinvorlage.
    /// </summary>
    public string UIName
    {
        get
        {
            return ConvertHelper.ToString(this.DynamicSettings["uiName"], WebArticleStyleJsonDefaults.GetDefaultForSettings<string>("uiName"));
        }

        set
        {
            this.DynamicSettings["uiName"] = value;
        }
    }

    /// <summary>
    /// Userfreundliche Beschreibung (UI-Name) der Textbausteinvorlage.
    /// </summary>
    public string Description
    {
        get { return ConvertHelper.ToString(this.DynamicSettings["description"], WebArticleStyleJsonDefaults.GetDefaultForSettings<string>("description")); }
        set { this.DynamicSettings["description"] = value; }
    }

    /// <summary>
    /// Die zul‰ssigen Areas, in die diese Textbausteinvorlage hineinkopiert
    /// werden kann.
    /// </summary>
    public string[] AllowedAreaNames => ArticleStyleHelper.SplitAreaNames(ConvertHelper.ToString(this.DynamicSettings["allowedAreas"], WebArticleStyleJsonDefaults.GetDefaultForSettings<string>("allowedAreas")));

    /// <summary>
    /// Gets dependent widget names.
    /// </summary>
    public string[] DepdendentWidgets => ArticleStyleHelper.SplitAreaNames(ConvertHelper.ToString(this.DynamicSettings["depdendentWidgets"], WebArticleStyleJsonDefaults.GetDefaultForSettings<string>("depdendentWidgets")));

    /// <summary>
    /// Display-/UI-Name mit Fall-Back-Internal, in case UIName empty.
    /// </summary>
    public string UINameIntelligent => !string.IsNullOrEmpty(this.UIName) ? this.UIName : this.Name;

    /// <summary>
    /// If public writing via API shall be generated, this controls whether
    /// an added article shall be marked as to be included in Rss Feed.
    /// </summary>
    public bool IncludeArticleInRssFeed
    {
        get
        {
            return this.DynamicSettings["includeInRssFeed"].ToBoolean(
                WebArticleStyleJsonDefaults.GetDefaultForSettings<bool>("includeInRssFeed", false));
        }

        set
        {
            this.DynamicSettings["includeInRssFeed"] = value.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Controls whether the page shall always be built, independet of if any inster widget exists or not.
    /// </summary>
    public bool AlwaysBuildPage
    {
        get
        {
            return this.DynamicSettings["alwaysBuildPage"].ToBoolean(
                WebArticleStyleJsonDefaults.GetDefaultForSettings<bool>("alwaysBuildPage", false));
        }

        set
        {
            this.DynamicSettings["alwaysBuildPage"] = value.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// This defaults to true when the setting is absent, so styles are selectable unless they say
    /// otherwise.
    /// </summary>
    private bool userSelectable => this.DynamicSettings["userSelectable"].ToBoolean(true);

    /// <summary>
    /// If public writing via API shall be generated, this controls whether
    /// if this instance shall allow to have a title.
    /// </summary>
    public bool CanEntail
    {
        get
        {
            return this.DynamicSettings["canEntail"].ToBoolean(
                WebArticleStyleJsonDefaults.GetDefaultForSettings<bool>("canEntail", false));
        }

        set
        {
            this.DynamicSettings["canEntail"] = value.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Gets/Sets a value indicating whether this is a style used for explicit
    /// inline editing like for image text editing.
    /// </summary>
    public bool IsExplicitInlineEditingStyle
    {
        get
        {
            return this.DynamicSettings["onlyForInlineEditing"].ToBoolean(WebArticleStyleJsonDefaults.GetDefaultForSettings<bool>("onlyForInlineEditing"));
        }

        set
        {
            this.DynamicSettings["onlyForInlineEditing"] = value.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Gets/Sets name of the default template to use.
    /// </summary>
    public string DefaultItemTemplateName
    {
        get
        {
            return ConvertHelper.ToString(this.DynamicSettings["defaultItemTemplate"], WebArticleStyleJsonDefaults.GetDefaultForSettings<string>("defaultItemTemplate"));
        }

        set
        {
            this.DynamicSettings["defaultItemTemplate"] = value;
        }
    }

    /// <summary>
    /// Per default, typically in admin area (for advanced article types),
    /// this usually virutal string controls how to create an insert link for this article type.
    /// </summary>
    public ArticleEditorType EditorType
    {
        get
        {
            return ArticleEditorTypeDetailsAttributeExtensions.FromJsonValue(ConvertHelper.ToString(this.DynamicSettings["editorType"], WebArticleStyleJsonDefaults.GetDefaultForSettings<string>("editorType")));
        }

        set
        {
            this.DynamicSettings["editorType"] = value.ToJsonValue();
        }
    }

    /// <summary>
    /// Gets a internal information to show next to widgets in admin area on welcome pages,
    /// typically specifying which editor to use to open them.
    /// </summary>
    public string PageItemMetaInfoInternalInformation
    {
        get
        {
            return ArticleEditorTypeDetailsAttribute.Get(this.EditorType).InternalInformation;
        }
    }

    /// <summary>
    /// Gets the editor type details attribute.
    /// </summary>
    public ArticleEditorTypeDetailsAttribute ArticleEditorTypeDetails
    {
        get
        {
            return ArticleEditorTypeDetailsAttribute.Get(this.EditorType);
        }
    }

    /// <summary>
    /// Gets the field definitions.
    /// </summary>
    [JsonIgnore]
    public WebStyleFieldDefinitionBase[] FieldDefinitions
    {
        get
        {
            return this._fieldDefinitions.ToArray();
        }
    }

    /// <summary>
    /// Changes the field definitions.
    /// </summary>
    /// <param name="fieldDefinitions">The field definitions.</param>
    public void ChangeFieldDefinitions(WebStyleFieldDefinitionBase[] fieldDefinitions)
    {
        // This method keeps the given list as it is and does not assign IDs or positions. The
        // IEnumerable overload also accepts null, which yields an empty list.
        this._fieldDefinitions = fieldDefinitions.ToList();
    }

    /// <summary>
    /// Gets the item templates.
    /// </summary>
    public IEnumerable<ItemTemplate> ItemTemplates => this._itemTemplates;

    /// <summary>
    /// Gets the assets.
    /// </summary>
    public IEnumerable<BundleSourceInfo> Assets => this._assets;

    /// <summary>
    /// Gets the attributes.
    /// </summary>
    public IEnumerable<WebAttribute> Attributes => this._attributes;

    /// <summary>
    /// If true, this widget will be included in the search index.
    /// </summary>
    public bool IncludeInSearchIndex
    {
        get
        {
            return this.DynamicSettings["includeInSearchIndex"].ToBoolean(WebArticleStyleJsonDefaults.GetDefaultForSettings<bool>("includeInSearchIndex", false));
        }

        set
        {
            this.DynamicSettings["includeInSearchIndex"] = value.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// If true, the additonal CSS input fields section (as in Producer, including responsive breakpoints...)
    /// is shown to users.
    /// </summary>
    public bool ShowCssInputFields
    {
        get
        {
            return this.DynamicSettings["showCssInputFields"].ToBoolean(WebArticleStyleJsonDefaults.GetDefaultForSettings<bool>("showCssInputFields", false));
        }

        set
        {
            this.DynamicSettings["showCssInputFields"] = value.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// If true, this styles uses fast update, only updating the HTML, but
    /// does not cause a rebuild for the whole page.
    /// </summary>
    public bool FastUpdates
    {
        get
        {
            return this.DynamicSettings["fastUpdates"].ToBoolean(WebArticleStyleJsonDefaults.GetDefaultForSettings<bool>("fastUpdates", false));
        }

        set
        {
            this.DynamicSettings["fastUpdates"] = value.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// If true, this styles uses fast insert, only inserting the new HTML, but
    /// does not cause a rebuild for the whole page.
    /// </summary>
    public bool FastInserts
    {
        get
        {
            return this.DynamicSettings["fastInserts"].ToBoolean(WebArticleStyleJsonDefaults.GetDefaultForSettings<bool>("fastInserts", false));
        }

        set
        {
            this.DynamicSettings["fastInserts"] = value.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// If true, this styles uses fast delete, only deleting the the HTML, but
    /// does not cause a rebuild for the whole page.
    /// Furhtermore non of the deletion prevention methods are used, so deletion
    /// will always succeed.
    /// </summary>
    public bool FastDeletes
    {
        get
        {
            return this.DynamicSettings["fastDeletes"].ToBoolean(WebArticleStyleJsonDefaults.GetDefaultForSettings<bool>("fastDeletes", true));
        }

        set
        {
            this.DynamicSettings["fastDeletes"] = value.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Feature that this style requires.
    /// </summary>
    public FeatureTypes RequiredFeature => this.DynamicSettings["requiredFeature"].ToEnum<FeatureTypes>(WebArticleStyleJsonDefaults.GetDefaultForSettings<FeatureTypes>("requiredFeature"));

    /// <summary>
    /// Gets or sets the type of dialog width.
    /// </summary>
    /// <value>
    /// The type of dialog width.
    /// </value>
    public DialogSizeType DialogWidthType
    {
        get
        {
            return this.DynamicSettings["dialogWidthType"].ToEnum<DialogSizeType>(WebArticleStyleJsonDefaults.GetDefaultForSettings<DialogSizeType>("dialogWidthType"));
        }

        set
        {
            this.DynamicSettings["dialogWidthType"] = value.ToString();
        }
    }

    /// <summary>
    /// Gets or sets the value of dialog width.
    /// </summary>
    /// <value>
    /// The value of dialog width.
    /// </value>
    public int DialogWidthValue
    {
        get
        {
            return this.DynamicSettings["dialogWidthValue"].ToInt32(WebArticleStyleJsonDefaults.GetDefaultForSettings<int>("dialogWidthValue"));
        }

        set
        {
            this.DynamicSettings["dialogWidthValue"] = value.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to [use dialog width].
    /// </summary>
    /// <value>
    ///   <c>true</c> if [use dialog width]; otherwise, <c>false</c>.
    /// </value>
    public bool UseDialogWidth
    {
        get
        {
            return this.DynamicSettings["useDialogWidth"].ToBoolean(WebArticleStyleJsonDefaults.GetDefaultForSettings<bool>("useDialogWidth"));
        }

        set
        {
            this.DynamicSettings["useDialogWidth"] = value.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to [Show Global Fields]
    /// </summary>
    /// <value>
    ///   <c>true</c> if [Show Global Fields]; otherwise, <c>false</c>.
    /// </value>
    public bool ShowGlobalFields
    {
        get
        {
            return this.DynamicSettings["showGlobalFields"].ToBoolean(WebArticleStyleJsonDefaults.GetDefaultForSettings<bool>("ShowGlobalFields"));
        }

        set
        {
            this.DynamicSettings["showGlobalFields"] = value.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Gets or sets the type of dialog height.
    /// </summary>
    /// <value>
    /// The type of dialog height.
    /// </value>
    public DialogSizeType DialogHeightType
    {
        get
        {
            return this.DynamicSettings["dialogHeightType"].ToEnum<DialogSizeType>(WebArticleStyleJsonDefaults.GetDefaultForSettings<DialogSizeType>("dialogHeightType"));
        }

        set
        {
            this.DynamicSettings["dialogHeightType"] = value.ToString();
        }
    }

    /// <summary>
    /// Gets or sets the mode of dialog layout - i.e. whether it is 2 column layout.
    /// Or 3 column layout, this is only as long supported as the style contains
    /// grouped specific settings with "." in path (for later use).
    /// </summary>
    public DialogLayoutMode DialogLayoutMode
    {
        get
        {
            return this.DynamicSettings["dialogLayoutMode"].ToEnum<DialogLayoutMode>(WebArticleStyleJsonDefaults.GetDefaultForSettings<DialogLayoutMode>("dialogLayoutMode"));
        }

        set
        {
            this.DynamicSettings["dialogLayoutMode"] = value.ToString();
        }
    }

    /// <summary>
    /// Gets or sets the value of dialog height.
    /// </summary>
    /// <value>
    /// The value of dialog height.
    /// </value>
    public int DialogHeightValue
    {
        get
        {
            return this.DynamicSettings["dialogHeightValue"].ToInt32(WebArticleStyleJsonDefaults.GetDefaultForSettings<int>("dialogHeightValue"));
        }

        set
        {
            this.DynamicSettings["dialogHeightValue"] = value.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to [use dialog height].
    /// </summary>
    /// <value>
    ///   <c>true</c> if [use dialog height]; otherwise, <c>false</c>.
    /// </value>
    public bool UseDialogHeight
    {
        get
        {
            return this.DynamicSettings["useDialogHeight"].ToBoolean(WebArticleStyleJsonDefaults.GetDefaultForSettings<bool>("useDialogHeight"));
        }

        set
        {
            this.DynamicSettings["useDialogHeight"] = value.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Gets or sets the raw text editor string from style's definition JSON.
    /// </summary>
    public string RawDefaults
    {
        get
        {
            return ConvertHelper.ToString(this.DynamicSettings["defaults"], WebArticleStyleJsonDefaults.GetDefaultForSettings<string>("defaults"));
        }

        set
        {
            this.DynamicSettings["defaults"] = value;
        }
    }

    /// <summary>
    /// Gets default settings for this asset representation.
    /// </summary>
    public IEnumerable<StyleDefault> Defaults => StyleDefaultHelper.MakeDefaults(this.RawDefaults);

    /// <summary>
    /// Gets or sets a value indicating whether the user can resize the dialog.
    /// Otherwise it will be always in the size the style defined.
    /// </summary>
    public bool UserCanResizeDialog
    {
        get
        {
            return this.DynamicSettings["userCanResizeDialog"].ToBoolean(WebArticleStyleJsonDefaults.GetDefaultForSettings<bool>("userCanResizeDialog"));
        }

        set
        {
            this.DynamicSettings["userCanResizeDialog"] = value.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// In the edit dialog, should we show an input for headlines?
    /// </summary>
    public bool ShowHeadlineLabel
    {
        get
        {
            return this.DynamicSettings["showHeadlineLabel"].ToBoolean(WebArticleStyleJsonDefaults.GetDefaultForSettings<bool>("showHeadlineLabel"));
        }

        set
        {
            this.DynamicSettings["showHeadlineLabel"] = value.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// In the edit dialog, should the head line input be a required input?
    /// </summary>
    public bool HeadlineRequired
    {
        get
        {
            return this.DynamicSettings["headlineRequired"].ToBoolean(WebArticleStyleJsonDefaults.GetDefaultForSettings<bool>("headlineRequired"));
        }

        set
        {
            this.DynamicSettings["headlineRequired"] = value.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// In the edit dialog, should we show an input for headlines?
    /// </summary>
    public bool ShowHeadlineControl
    {
        get
        {
            return this.DynamicSettings["showHeadline"].ToBoolean(WebArticleStyleJsonDefaults.GetDefaultForSettings<bool>("showHeadline"));
        }

        set
        {
            this.DynamicSettings["showHeadline"] = value.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Standard order value for all widgets ordered in a widget overview.
    /// </summary>
    public int OrderPosition
    {
        get
        {
            return this.DynamicSettings["orderPosition"].ToInt32(WebArticleStyleJsonDefaults.GetDefaultForSettings<int>("orderPosition"));
        }

        set
        {
            this.DynamicSettings["orderPosition"] = value.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Gets the minimum count of instances per project folder.
    /// </summary>
    public int MinInstanceCountPerProjectFolder
    {
        get
        {
            return this.DynamicSettings["minInstanceCountPerProjectFolder"].ToInt32(WebArticleStyleJsonDefaults.GetDefaultForSettings<int>("minInstanceCountPerProjectFolder"));
        }
    }

    /// <summary>
    /// Gets the maximum count of instances per project folder.
    /// </summary>
    public int MaxInstanceCountPerProjectFolder
    {
        get
        {
            return this.DynamicSettings["maxInstanceCountPerProjectFolder"].ToInt32(WebArticleStyleJsonDefaults.GetDefaultForSettings<int>("maxInstanceCountPerProjectFolder"));
        }
    }

    /// <summary>
    /// Gets the maximum count of instances per area per page.
    /// </summary>
    public int MaxInstanceCountPerAreaPerPage
    {
        get
        {
            return this.DynamicSettings["maxInstanceCountPerAreaPerPage"].ToInt32(WebArticleStyleJsonDefaults.GetDefaultForSettings<int>("maxInstanceCountPerAreaPerPage"));
        }
    }

    /// <summary>
    /// Gets the style name.
    /// </summary>
    string IOnPageInsertable.StyleName => this.Name + string.Empty;

    /// <summary>
    /// Gets a style's zone.
    /// </summary>
    public StyleZone Zone
    {
        get
        {
            var strValue = this.DynamicSettings["zone"];
            // An empty zone value counts as unset and goes to the defaults. If the default is
            // empty too, the zone is Normal.
            if (string.IsNullOrEmpty(strValue))
            {
                strValue = WebArticleStyleJsonDefaults.GetDefaultForSettings<string>("zone");
            }

            if (!string.IsNullOrEmpty(strValue))
            {
                return strValue.ToEnum<StyleZone>();
            }

            return StyleZone.Normal;
        }
    }

    /// <summary>
    /// Implements generic compare to which compares order position first and style name second.
    /// </summary>
    /// <param name="obj">Das Objekt zum comparen.</param>
    /// <returns> Vergleichswert.</returns>
    public int CompareTo(object obj)
    {
        return this.CompareTo(obj as WebArticleStyle);
    }

    /// <summary>
    /// Implements generic compare to which compares order position first and style name second.
    /// </summary>
    /// <param name="other">Das Objekt zum comparen.</param>
    /// <returns> Vergleichswert.</returns>
    public int CompareTo(WebArticleStyle other)
    {
        // Null sorts after every style, since this instance reports itself as smaller.
        if (other == null)
        {
            return -1;
        }

        // Styles are ordered by OrderPosition, then by ordinal Name. Equals below uses this same
        // comparison, so two styles with equal position and name count as equal even if the rest
        // of their content differs.
        var r = this.OrderPosition.CompareTo(other.OrderPosition);
        if (r != 0)
        {
            return r;
        }

        return string.CompareOrdinal(this.Name, other.Name);
    }

    /// <summary>
    /// Implements generic compare to which compares order position first and style name second.
    /// </summary>
    /// <param name="other">Das Objekt zum comparen.</param>
    /// <returns> Vergleichswert.</returns>
    public bool Equals(WebArticleStyle other)
    {
        return this.CompareTo(other) == 0;
    }

    #region Feld-Definitionen Handlingkram

    /// <summary>
    /// Schreibt von außen neue Into bekannt.
    /// </summary>
    /// <param name="fieldDefinitions">Die Felder.</param>
    public void ChangeFieldDefinitions(IEnumerable<WebStyleFieldDefinitionBase> fieldDefinitions)
    {
        this._fieldDefinitions = new List<WebStyleFieldDefinitionBase>();
        if (fieldDefinitions is not null)
        {
            this._fieldDefinitions.AddRange(fieldDefinitions);
        }
    }

    /// <summary>
    /// Fügt eine neue oder bestehende (geänderte) Feld-Definition zur Collection hinzu.
    /// </summary>
    /// <param name="fieldDefinition">Einzufügende Feld-Definition.</param>
    public void AddFieldDefinition(WebStyleFieldDefinitionBase fieldDefinition)
    {
        if (fieldDefinition != null)
        {
            if (fieldDefinition.ID <= 0)
            {
                fieldDefinition.GenerateID();
            }

            // A new field gets position Count+1 among the top-level fields, which places it last
            // before the sort. A field without an ID receives one first.
            fieldDefinition.OrderPosition = this._fieldDefinitions.Count + 1;

            this._fieldDefinitions.Add(fieldDefinition);

            this.SortFieldDefinitions();
        }
    }

    /// <summary>
    /// Löscht eine Feld-Definition aus der internen Collection.
    /// </summary>
    /// <param name="fieldDefinition">Die Feld-Definition.</param>
    public void DeleteFieldDefinition(WebStyleFieldDefinitionBase fieldDefinition)
    {
        // Deletion matches on ID, not on reference, so a clone with the same ID removes the
        // original. Only the top-level list is searched.
        var defToDelete = this._fieldDefinitions.FirstOrDefault(fd => fd.ID == fieldDefinition.ID);
        if (defToDelete != null)
        {
            this._fieldDefinitions.Remove(defToDelete);
        }
    }

    /// <summary>
    /// Löscht alle Feld-Definitionen aus der Collection.
    /// </summary>
    public void DeleteAllFieldDefinitions()
    {
        this._fieldDefinitions.Clear();
    }

    /// <summary>
    /// Sortiert die Feld-Definitionen.
    /// </summary>
    public void SortFieldDefinitions()
    {
        this._fieldDefinitions.Sort((a, b) =>
        {
            var sort = a.OrderPosition.CompareTo(b.OrderPosition);
            return sort == 0 ? string.CompareOrdinal(a.Name, b.Name) : sort;
        });
    }

    /// <summary>
    /// In case order positions got confused this ensures property order position
    /// values.
    /// </summary>
    public void EnsureOrderPositions()
    {
        doEnsureOrderPositions(this._fieldDefinitions.ToArray());
    }

    /// <summary>
    /// Recursive inner ensuring order position coding.
    /// </summary>
    /// <param name="fields">Fields.</param>
    private static void doEnsureOrderPositions(IEnumerable<WebStyleFieldDefinitionBase> fields)
    {
        // Positions are renumbered from 0 at each nesting level. For example, three top-level
        // fields get 0, 1 and 2, and the children of a group start again at 0.
        var i = 0;
        foreach (var fieldDef in fields)
        {
            fieldDef.OrderPosition = i;
            i++;

            var children = (fieldDef as WebStyleFieldDefinitionStyleGroup)?.GetChildren();
            if (children is { Count: > 0 })
            {
                doEnsureOrderPositions(children);
            }
        }
    }

    /// <summary>
    /// Similar to GetFieldDefinitionsAllFlat but only gets the first one which is
    /// not for GUI only.
    /// </summary>
    /// <returns> Resultat.</returns>
    public WebStyleFieldDefinitionBase GetFirstRealContentFieldDefinition()
    {
        return this.GetFieldDefinitionsAllFlat().Where(f => f.IsForGuiOnly == false).FirstOrDefault();
    }

    /// <summary>
    /// Recursive add field definitions.
    /// </summary>
    /// <returns>Resultat.</returns>
    public IEnumerable<WebStyleFieldDefinitionBase> GetFieldDefinitionsAllFlat()
    {
        var result = new List<WebStyleFieldDefinitionBase>();
        doGetFieldDefinitionsAllFlat(result, this._fieldDefinitions.ToArray());
        return result.ToArray();
    }

    /// <summary>
    /// Gets the last fields definitions all flat - but only the innermost, which is not grouping.
    /// We take that for setting the attribute, thus attributes of li/div are named as such.
    /// </summary>
    /// <returns> Resultat.</returns>
    public WebStyleFieldDefinitionBase GetInnermostDefinitionAllFlatForAttributes()
    {
        return this.GetFieldDefinitionsAllFlat().LastOrDefault();
    }

    /// <summary>
    /// Recursive inner add function.
    /// </summary>
    /// <param name="result">Add target flags.</param>
    /// <param name="fieldDefinitions">The field definitions.</param>
    private static void doGetFieldDefinitionsAllFlat(ICollection<WebStyleFieldDefinitionBase> result, IEnumerable<WebStyleFieldDefinitionBase> fieldDefinitions)
    {
        foreach (var fieldDef in fieldDefinitions)
        {
            // The parent is added before its children, giving a depth-first pre-order. The last
            // entry is therefore the deepest trailing field, which
            // GetInnermostDefinitionAllFlatForAttributes relies on.
            result.Add(fieldDef);

            var children = fieldDef.GetChildren();
            if (children is { Count: > 0 })
            {
                doGetFieldDefinitionsAllFlat(result, children);
            }
        }
    }
    #endregion Feld-Definitionen Handlingkram

    /// <summary>
    /// Gets the bitmap image from the style's bitmap.
    /// </summary>
    /// <returns>The image or null.</returns>
    public MemoryStreamBitmapImageHolder GetBitmapImage()
    {
        return this.GetCoreBitmapImage();
    }

    /// <summary>
    /// Gets the bitmap image bytes from the style's bitmap.
    /// </summary>
    /// <returns>The image or null.</returns>
    public byte[] GetBitmapImageBytes()
    {
        return this._bitmapImageBytes;
    }

    /// <summary>
    /// Gets the svg image bytes from the style's bitmap.
    /// </summary>
    /// <returns>The image or null.</returns>
    public byte[] GetSvgImageBytes()
    {
        return this._svgImageBytes;
    }

    /// <summary>
    /// Gets the svg from the style's (in case of legacy adapters).
    /// </summary>
    /// <returns>The image or null.</returns>
    public MemoryStreamSvgImageHolder GetSvgImage()
    {
        return this.GetCoreSvgImage();
    }

    /// <summary>
    /// Gets the bitmap image from the style's bitmap.
    /// </summary>
    /// <returns>The image or null.</returns>
    public MemoryStreamBitmapImageHolder GetCoreBitmapImage()
    {
        // Empty or missing bytes yield null rather than an empty image holder.
        if (this._bitmapImageBytes is { Length: > 0 })
        {
            return new MemoryStreamBitmapImageHolder(this._bitmapImageBytes);
        }

        return null;
    }

    /// <summary>
    /// Gets the svg image from the style's.
    /// </summary>
    /// <returns>The image or null.</returns>
    public MemoryStreamSvgImageHolder GetCoreSvgImage()
    {
        if (this._svgImageBytes is { Length: > 0 })
        {
            return new MemoryStreamSvgImageHolder(this._svgImageBytes);
        }

        return null;
    }

    /// <summary>
    /// Sets the bitmap image. in this class's save to staging folder.
    /// </summary>
    /// <param name="image">The image.</param>
    public void SetCoreBitmapImage(System.Drawing.Image image)
    {
        // A null image clears the bitmap, and otherwise the image is stored as encoded bytes.
        this._bitmapImageBytes = image != null ? ProducerImageHelper.SaveToBytes(image) : null;
    }

    /// <summary>
    /// Sets the svg image. in this class's save to staging folder.
    /// </summary>
    /// <param name="image">The image.</param>
    public void SetCoreSvgImage(byte[] image)
    {
        this._svgImageBytes = image;
    }

    /// <summary>
    /// Gets the extended json information - extra values that are added to the definition of a widget,
    /// but are also virtual settings, not for the DynamicSettings as such.
    /// </summary>
    public JObject ExtendedJson { get; private set; }

    /// <summary>
    /// Re-reads the style if files exist.
    /// </summary>
    public void CheckReload(LegacyInMemoryAdapterBehavior wantRunLegacyInMemoryAdapter)
    {
        if (ZspSafeFileOperations.SafeFileExists(this.LoadedFromJsonFilePath))
        {
            this.LoadFromJsonFile(this.LoadedFromJsonFilePath, this.LoadedFromScope, wantRunLegacyInMemoryAdapter);
        }
    }

    /// <summary>
    /// Gets the folder the style was originally loaded from.
    /// Or written to file the last.
    /// </summary>
    public string LoadedFromJsonFolderPath
    {
        get
        {
            if (!string.IsNullOrEmpty(this.LoadedFromJsonFilePath))
            {
                return ZspPathHelper.GetDirectoryPathNameFromFilePath(this.LoadedFromJsonFilePath);
            }

            return null;
        }
    }

    /// <summary>
    /// Gets the file path this style was loaded or saved from.
    /// </summary>
    public string LoadedFromJsonFilePath { get; private set; }

    /// <summary>
    /// Gets or sets the folder scope the widget belongs to - is used in page content collections.
    /// </summary>
    public FolderScope LoadedFromScope { get; set; }

    /// <summary>
    /// Deletes this widget from file system.
    /// </summary>
    public void Delete()
    {
        if (ZspSafeFileOperations.SafeDirectoryExists(this.LoadedFromJsonFolderPath))
        {
            // The whole style folder is removed recursively, including the images and item
            // templates, and afterwards the instance no longer has a path.
            Directory.Delete(this.LoadedFromJsonFolderPath!, true);
        }

        this.LoadedFromJsonFilePath = null;
    }

    /// <summary>
    /// Loads a json file, if filePath is empty no exception is thrown.
    /// </summary>
    /// <param name="jsonFilePath">The json file path.</param>
    /// <param name="scope">The scope. </param>
    /// <param name="wantRunLegacyInMemoryAdapter">Whether legacy support will be executed.</param>
    public void LoadFromJsonFile(string jsonFilePath, FolderScope scope, LegacyInMemoryAdapterBehavior wantRunLegacyInMemoryAdapter)
    {
        // Null, empty or whitespace paths return without touching the instance, so any previous
        // state and LoadedFromJsonFilePath stay as they were.
        if (string.IsNullOrWhiteSpace(jsonFilePath))
        {
            return;
        }

        // The read scope is held for the whole load, so the image, JSON and item template files
        // are all read under the same coordinator scope.
        using var k = WidgetPackageStorageCoordinator.EnterRead();

        // The path and scope are stored before any parsing. LoadFromJsonString passes the file to
        // JsonReadProtector, and LoadFromJson uses LoadedFromJsonFolderPath to resolve item
        // templates and assets, so both must already point at the new file.
        this.LoadedFromJsonFilePath = jsonFilePath;
        this.LoadedFromScope = scope;

        // first try loading image:
        var imageFilePath = ZspPathHelper.ChangeExtension(jsonFilePath, ".png");
        this._bitmapImageBytes = WidgetResourceFileReader.ReadAllBytesIfExists(new FileInfo(imageFilePath));

        var svgFilePath = ZspPathHelper.ChangeExtension(jsonFilePath, ".svg");
        this._svgImageBytes = WidgetResourceFileReader.ReadAllBytesIfExists(new FileInfo(svgFilePath));

        // now load the json:
        var jsonString = string.Empty;
        var jsonFi = new FileInfo(jsonFilePath);
        jsonString = WidgetResourceFileReader.ReadAllText(jsonFi, Encoding.UTF8);

        this.LoadFromJsonString(jsonString, wantRunLegacyInMemoryAdapter);

        // Name is set from the folder name after the JSON has been parsed. The fallback in
        // LoadFromJson runs only while Name is still empty, so the folder name here has the final
        // word for file loads.
        this.Name = jsonFi.Directory?.Name;
    }

    /// <summary>
    /// Loads a serialized version of a style from a json string.
    /// </summary>
    /// <param name="json">The json.</param>
    /// <param name="wantRunLegacyInMemoryAdapter">Whether legacy support will be executed.</param>
    public void LoadFromJsonString(string json, LegacyInMemoryAdapterBehavior wantRunLegacyInMemoryAdapter)
    {
        // An empty string returns early and keeps all existing content. Only non-empty JSON
        // reaches the clearing in LoadFromJson.
        if (string.IsNullOrEmpty(json))
        {
            return;
        }

        JsonReadProtector.Protect(
            File.Exists(this.LoadedFromJsonFilePath) ? new FileInfo(this.LoadedFromJsonFilePath) : null,
            json,
            () =>
            {
                var jStyle = JObject.Parse(json);
                this.LoadFromJson(jStyle, wantRunLegacyInMemoryAdapter);
            });
    }

    /// <summary>
    /// Loads a provided JSON and applies it to his instance.
    /// </summary>
    /// <param name="j">The light weight json parser object.</param>
    /// <param name="wantRunLegacyInMemoryAdapter">Whether legacy support will be executed.</param>
    internal void LoadFromJson(JObject j, LegacyInMemoryAdapterBehavior wantRunLegacyInMemoryAdapter)
    {
        this.ExtendedJson = null;

        this.DynamicSettings.Clear();
        this._fieldDefinitions.Clear();
        this._itemTemplates.Clear();
        this._assets.Clear();
        this.PhpRequirements = null;

        this.ExtendedJson = j["extended"] as JObject;

        // JSettings bearbeiten (s. instance.json: settings):
        var jSettings = j["settings"];
        if (jSettings != null)
        {
            StyleSettingsLoader.Load(jSettings, this.DynamicSettings);
        }

        // fallback source for LoadedFromJsonFilePath if this method is called
        // from outside on a new (= empty) instance:
        if (string.IsNullOrEmpty(this.Name) && !string.IsNullOrEmpty(this.LoadedFromJsonFilePath))
        {
            this.Name = new FileInfo(this.LoadedFromJsonFilePath).Directory?.Name;
        }

        // JFields bearbeiten (s. instance.json: fields):
        var jFields = j["fields"];
        if (jFields != null)
        {
            this._fieldDefinitions.AddRange(FieldDefinitionLoader.LoadFields(jFields, this).ToArray());
        }

        var jItemTemplates = j["itemTemplates"];
        if (jItemTemplates != null)
        {
            foreach (var i in jItemTemplates.Children<JObject>().ToArray())
            {
                // fileName is mandatory, and First throws if an item template entry lacks it.
                // uiName and thumbImageFileName are optional.
                var itemFileName = i.Properties().First(p => p.Name.EqualsNoCase("fileName")).Value.ToObject<string>();
                var uiName = i.Properties().FirstOrDefault(p => p.Name.EqualsNoCase("uiName")).GetString(null);
                var thumbImgFileName = i.Properties().FirstOrDefault(p => p.Name.EqualsNoCase("thumbImageFileName"))?.GetString(null);

                // relative image file path:
                var si1 = string.IsNullOrWhiteSpace(thumbImgFileName) ? null : ZspPathHelper.CombineFile(this.LoadedFromJsonFolderPath, thumbImgFileName);

                // item file path:
                var si2 = ZspPathHelper.Combine(this.LoadedFromJsonFolderPath, itemFileName);

                // body text's text code:
                var si3File = new FileInfo(si2);
                // The item's HTML or code file must exist and be readable. Any failure here aborts
                // the remainder of LoadFromJson, which leaves the collections partly filled.
                var itemSourceCode = WidgetResourceFileReader.ReadAllText(si3File, Encoding.UTF8);

                // create item template instance:
                var itemTemplate = new ItemTemplate()
                {
                    ArticleStyleName = this.Name,
                    UIName = !string.IsNullOrEmpty(uiName) ? uiName : ZspPathHelper.GetFileNameWithoutExtension(itemFileName),
                    ThumbImageBytes = si1 == null ? null : WidgetResourceFileReader.ReadAllBytesIfExists(si1),
                    TextCode = itemSourceCode,
                    FileNameNoExt = ZspPathHelper.GetFileNameWithoutExtension(itemFileName),
                    ReadFromFilePath = si2,
                    RequiredPageFileType = itemFileName.EndsWithNoCase(".html") ? null : ZspPathHelper.GetExtension(itemFileName),
                    ThumbImageIsSvg = SvgHelper.IsSvgImage(si1?.FullName),
                };
                this._itemTemplates.Add(itemTemplate);
            }
        }

        var jPhp = j["php"];
        // UINameIntelligent is read after settings have loaded, so the app name comes from the
        // uiName setting or falls back to Name.
        this.PhpRequirements = DoReadPhpRequirements(jPhp, this.UINameIntelligent);

        // JAssets bearbeiten (s. instance.json: assets):
        this._assets.Clear();
        this._attributes.Clear();

        // Asset paths are resolved against the style's folder. A missing or non-array "assets"
        // value reaches the loader as null.
        this._assets.AddRange(AssetsLoader.LoadAssets(j["assets"] as JArray, this.LoadedFromJsonFolderPath).ToArray());
        this._attributes.AddRange(AttributesLoader.LoadAttributes(j["attributes"] as JArray).ToArray());

        if (wantRunLegacyInMemoryAdapter == LegacyInMemoryAdapterBehavior.Run)
        {
            // The compatibility runner goes last because it receives the fully populated instance,
            // with settings, fields, templates, assets and attributes already read.
            new WidgetStyleCompatibilityRunner().Run(this);
        }
    }

    /// <summary>
    /// Reads PHP requirements.
    /// </summary>
    /// <param name="php">Json.</param>
    /// <param name="appName">App name.</param>
    /// <returns>PHP requirements model.</returns>
    public static PhpRequirementsModel DoReadPhpRequirements(JToken php, string appName)
    {
        if (php == null)
        {
            return null;
        }

        var retVal = new PhpRequirementsModel()
        {
            AppName = appName,
        };
        // A non-object "php" value makes this cast throw. The key minimumVersion is required:
        // First throws when it is absent, and an empty or non-version string makes the Version
        // constructor throw.
        var phpObject = (JObject)php;
        var minimum = phpObject.Properties().First(p => p.Name.EqualsNoCase("minimumVersion"))?.GetString(null) ?? string.Empty;
        retVal.MinimumVersion = new Version(minimum);
        var maximum = (phpObject.Properties().FirstOrDefault(p => p.Name.EqualsNoCase("maximumVersion")))?.GetString(null);
        // A missing or empty maximumVersion becomes 0.0 rather than null.
        retVal.MaximumVersion = string.IsNullOrEmpty(maximum) ? new Version() : new Version(maximum);

        var extensions = phpObject.Properties().FirstOrDefault(p => p.Name.EqualsNoCase("extensions"));
        if (extensions != null)
        {
            var extensionsArray = (JArray)extensions.Value;
            // Null entries are dropped, so the array holds only the values that could be read as
            // strings.
            retVal.Extensions = extensionsArray.Select(ext => ext.GetString(null)).Where(s => s is not null).Select(s => s!).ToArray();
        }

        var writePermissions = phpObject.Properties().FirstOrDefault(p => p.Name.EqualsNoCase("writePermissions"));
        if (writePermissions != null)
        {
            var writePermissionsArray = (JArray)writePermissions.Value;
            retVal.FolderWritePermissions = writePermissionsArray.Select(wp => wp.GetString(null)).Where(s => s is not null).Select(s => s!).ToArray();
        }

        return retVal;
    }

    /// <summary>
    /// As much as possible overwrites everything, if the file path changes also try to move the folder.
    /// </summary>
    /// <param name="jsonFilePath">Ziel path. The filename in the path will be ignored!</param>
    /// <param name="isExisting">Optional argument: if false this method will just write the file.</param>
    public void StoreToJsonFile(string jsonFilePath = null, bool isExisting = true)
    {
        // If no target path is given, the style saves back to where it was loaded from. With
        // neither a target nor a load path, it throws.
        if (string.IsNullOrEmpty(jsonFilePath))
        {
            jsonFilePath = this.LoadedFromJsonFilePath;
        }

        if (string.IsNullOrEmpty(jsonFilePath))
        {
            throw new ArgumentException("Kein Dateiname zum Speichern angegeben und zuvor nicht geladen.");
        }

        if (string.IsNullOrEmpty(this.Name))
        {
            this.Name = new FileInfo(jsonFilePath).Directory.Name;
        }

        // For an existing style, the old folder is moved to the new one when the two differ, so
        // images and item files travel with it. This relies on LoadedFromJsonFilePath being set.
        // Directory.Move fails if the target folder already exists.
        if (isExisting)
        {
            // if existing, move away to new path if needed:
            var di = new FileInfo(this.LoadedFromJsonFilePath).Directory;
            var newDi = new FileInfo(jsonFilePath).Directory;
            if (!di.EqualsNoCase(newDi) && di.Exists)
            {
                Directory.Move(di.FullName, newDi.FullName);
            }
        }

        // create folder if doesn't exit:
        var pdi = new DirectoryInfo(ZspPathHelper.GetDirectoryPathNameFromFilePath(jsonFilePath));
        // Create has no effect on a folder that already exists. It covers new styles and target
        // paths whose folder was not produced by the move.
        pdi.Create();

        // store pic first:
        if (this._bitmapImageBytes != null)
        {
            var imagePath = ZspPathHelper.ChangeExtension(jsonFilePath, ".png");
            File.WriteAllBytes(imagePath, this._bitmapImageBytes);
        }

        if (this._svgImageBytes != null)
        {
            var imagePath = ZspPathHelper.ChangeExtension(jsonFilePath, ".svg");
            File.WriteAllBytes(imagePath, this._svgImageBytes);
        }

        // store text file(s):
        var json = this.StoreToJsonString();
        // The JSON is always overwritten. Item template files, by contrast, are only written when
        // missing, so an existing file on disk is kept even if TextCode has changed.
        File.WriteAllText(jsonFilePath, json, Encoding.UTF8);
        foreach (var itemTemplate in this._itemTemplates)
        {
            // The file name is rebuilt from the base name plus the required type, defaulting to
            // ".html", and lowercased. For example, "Card" with ".php" gives "card.php".
            var itemFileName = (itemTemplate.FileNameNoExt + ProducerStringHelper.DefaultIfEmpty(itemTemplate.RequiredPageFileType, ".html")).ToLowerInvariant();
            var itemFilePath = ZspPathHelper.Combine(
                ZspPathHelper.GetDirectoryPathNameFromFilePath(jsonFilePath),
                itemFileName);
            if (!File.Exists(itemFilePath))
            {
                File.WriteAllText(itemFilePath, itemTemplate.TextCode);
            }
        }
    }

    /// <summary>
    /// As much as possible overwrites everything.
    /// </summary>
    /// <returns>Das Dictionary.</returns>
    public string StoreToJsonString()
    {
        var jStyle = new JObject();
        // Keys are sorted case-insensitively, so the written settings come out in a stable order.
        var keys = this.DynamicSettings.Keys.ToList();
        keys.Sort((k, l) => k.CompareNoCase(l));

        foreach (var key in keys)
        {
            // Area lists are stored as JSON arrays built from the split values, and an empty list
            // is left out. They do not go through the default-value check.
            if (key.EqualsNoCase("allowedAreas"))
            {
                if (this.AllowedAreaNames is { Length: > 0 })
                {
                    jStyle.Add(key.MakeCamelCase(), new JArray(this.AllowedAreaNames.Cast<object>()));
                }
            }
            else if (key.EqualsNoCase("depdendentWidgets"))
            {
                if (this.DepdendentWidgets is { Length: > 0 })
                {
                    jStyle.Add(key.MakeCamelCase(), new JArray(this.DepdendentWidgets.Cast<object>()));
                }
            }
            else if (key.EqualsNoCase("defaults"))
            {
                // Defaults are rebuilt from the parsed StyleDefault items rather than from the raw
                // string, and are omitted when the writer returns null.
                var defaults = StyleDefaultsWriter.StoreDefaults(this.Defaults);
                if (defaults is not null)
                {
                    jStyle.Add(key.MakeCamelCase(), defaults);
                }
            }
            else if (!WebArticleStyleJsonDefaultsHelper.IsDefaultSettingValue(key, this.DynamicSettings[key]))
            {
                // Wir schreiben nur geŠnderte Werte in den Style. Defaults werden nicht explizit verewigt.
                // Betrifft also nur noch Keys, deren Value von den Defaults abweicht.
                jStyle.Add(new JProperty(key.MakeCamelCase(), NorvoFenJsonHelper.GetRealTypedForJson(this.DynamicSettings[key])));
            }
        }

        var jFields = new JArray();
        foreach (var fieldDef in this._fieldDefinitions)
        {
            jFields.Add(fieldDef.StoreToJson());
        }

        var jItemTemplates = new JArray();
        foreach (var itemTemplate in this._itemTemplates)
        {
            var jItemTemplate = new JObject();
            // Only the file name part of the original path is written, together with uiName when
            // it differs from the base name. Thumbnail names and text code are not saved here.
            var itemFileName = ZspPathHelper.GetFileNameFromFilePath(itemTemplate.ReadFromFilePath);
            jItemTemplate.Add("fileName", itemFileName);
            if (!itemTemplate.UIName.EqualsNoCase(itemTemplate.FileNameNoExt))
            {
                jItemTemplate.Add("uiName", itemTemplate.UIName);
            }

            jItemTemplates.Add(jItemTemplate);
        }

        JObject jPhp = null;
        if (this.PhpRequirements != null)
        {
            jPhp = new JObject
            {
                { "minimumVersion", this.PhpRequirements.GetMinimumVersionIntelligent() },
                { "maximumVersion", this.PhpRequirements.GetMaximumVersionIntelligent() },
            };
            if (this.PhpRequirements.Extensions is { Length: > 0 })
            {
                var extensions = new JArray();
                foreach (var extension in this.PhpRequirements.Extensions)
                {
                    extensions.Add(extension);
                }

                jPhp.Add("extensions", extensions);
            }

            if (this.PhpRequirements.FolderWritePermissions is { Length: > 0 })
            {
                var writePermissions = new JArray();
                foreach (var writePermission in this.PhpRequirements.FolderWritePermissions)
                {
                    writePermissions.Add(writePermission);
                }

                jPhp.Add("writePermissions", writePermissions);
            }
        }

        var jAssets = AssetsWriter.WriteAssetsToObject(this._assets);
        var jAttributes = AttributesWriter.WriteAttributesToObject(this._attributes);

        // "settings" is always present, even when empty. The other sections are added only when
        // they have content.
        var jStyleDef = new JObject(new JProperty("settings", jStyle));

        if (jFields.Count > 0)
        {
            jStyleDef.Add("fields", jFields);
        }

        if (jAssets.Count > 0)
        {
            jStyleDef.Add("assets", new JArray(jAssets));
        }

        if (jAttributes.Count > 0)
        {
            jStyleDef.Add("attributes", new JArray(jAttributes));
        }

        if (jItemTemplates.Count > 0)
        {
            jStyleDef.Add("itemTemplates", new JArray(jItemTemplates));
        }

        if (jPhp is not null)
        {
            jStyleDef.Add("php", jPhp);
        }

        if (this.ExtendedJson is not null)
        {
            jStyleDef.Add("extended", this.ExtendedJson);
        }

        return jStyleDef.AsString();
    }

    /// <summary>
    /// Gets or sets the style defined settings. internal dictionary of all raw fields.
    /// </summary>
    public StringStringDictionary DynamicSettings { get; private set; } = new StringStringDictionary();
}
