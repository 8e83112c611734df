/*
 * Loads an article group from a JSON file in its own folder, together with an optional PNG and SVG
 * preview image stored next to that file. Most public properties read their values from the JSON
 * "settings" section, and WebArticleStyleJsonDefaults supplies a default when a key is missing.
 * The page content is read separately from content.xml in the same folder through ReloadContent or
 * ReplacePlaceholders, so LoadFromJsonFile has to run first to set the folder path. CopyFrom
 * assigns the image bytes and content arrays by reference, so a clone shares them with its source.
 * ArticleGroupHelper checks whether the license allows a group's required feature.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Newtonsoft.Json.Linq;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.ConverterToolbox.BL;
using NorvoFen.CommonInterfaces;
using NorvoFen.LicensingV12;
using NorvoFen.LicensingV125;
using Version = System.Version;
using NorvoFen.RuntimeBase.Images;
using NorvoFen.RuntimeBase.Sys.Json;
using NorvoFen.RuntimeBusinessLogic.Layouts.Attributes;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModels;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.Reading;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Grouping.ExportImport;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Grouping;

/// <summary>
/// The IOnPageInsertable members are implemented explicitly, so they are only reachable through the
/// interface.
/// </summary>
public class ArticleGroup : IOnPageInsertable
{
    /// <summary>
    /// Raw bytes of the PNG that sits next to the JSON file, or null when there is no such file.
    /// </summary>
    private byte[] _bitmapImageBytes;
    private byte[] _svgImageBytes;

    public ArticleGroup Clone()
    {
        // A clone shares the image byte arrays and content model arrays with its source, because
        // CopyFrom assigns these by reference.
        return new ArticleGroup().CopyFrom(this);
    }

    /// <summary>
    /// Copies the content from the specified source into the current instance 
    /// </summary>
    public ArticleGroup CopyFrom(ArticleGroup source)
    {
        // Copying onto itself would clear _attributes and then add from the same, now empty list,
        // which would lose every attribute.
        if (source == this)
        {
            return this;
        }

        _dynamicSettings = new StringStringDictionary(source._dynamicSettings);
        _bitmapImageBytes = source._bitmapImageBytes;
        _svgImageBytes = source._svgImageBytes;

        LoadedFromJsonFilePath = source.LoadedFromJsonFilePath;
        LoadedFromScope = source.LoadedFromScope;

        Name = source.Name;

        // These are reference assignments. A later reload assigns fresh arrays to only one
        // instance, but any change to a shared element is seen by both.
        ContentContainers = source.ContentContainers;
        FileAssets = source.FileAssets;
        ImageAssets = source.ImageAssets;
        AssetCategories = source.AssetCategories;
        PageAttributes = source.PageAttributes;
        LayoutLogo = source.LayoutLogo;

        // The list is cleared first, so the source attributes replace the current ones instead of
        // being appended.
        _attributes.Clear();
        _attributes.AddRange(source._attributes);

        return this;
    }

    public string Name { get; set; }

    public Version Version
    {
        get
        {
            // An empty setting yields Version 0.0. A value such as "1.2" parses to 1.2, and a
            // malformed value makes Version.Parse throw.
            var version = ConvertHelper.ToString(_dynamicSettings["version"]);
            return string.IsNullOrEmpty(version) ? new Version() : Version.Parse(version);
        }
    }

    public FeatureTypes RequiredFeature => _dynamicSettings["requiredFeature"].ToEnum(WebArticleStyleJsonDefaults.GetDefaultForSettings("requiredFeature", FeatureTypes.None));

    /// <summary>
    /// Because &amp;&amp; binds tighter than ||, the group counts as deprecated when the parent of
    /// its JSON folder is named "_deprecated" (case-insensitive), as in
    /// .../_deprecated/Teaser/style.json, or when userSelectable is false.
    /// </summary>
    public bool IsDeprecated => !string.IsNullOrEmpty(LoadedFromJsonFolderPath) && new DirectoryInfo(LoadedFromJsonFolderPath).Parent?.Name.EqualsNoCase("_deprecated") == true || userSelectable == false;

    /// <summary>
    /// Defaults to true, so a missing key leaves the group selectable.
    /// </summary>
    private bool userSelectable => _dynamicSettings["userSelectable"].ToBoolean(true);

    public bool WasDownloaded => _dynamicSettings["wasDownloaded"].ToBoolean(false);

    public string FolderNameIntelligent
    {
        get
        {
            // Name of the folder that holds the JSON file, or an empty string when nothing was
            // loaded from a file.
            var articleGroupFolderName = string.IsNullOrEmpty(LoadedFromJsonFilePath) ? string.Empty : new DirectoryInfo(LoadedFromJsonFolderPath).Name;
            return articleGroupFolderName;
        }
    }

    /// <summary>
    /// Uses UIName when it is non-empty, otherwise Name, and an empty string if both are null.
    /// </summary>
    public string UINameIntelligent => (string.IsNullOrEmpty(UIName) ? Name : UIName) ?? string.Empty;

    public bool FastInserts => _dynamicSettings["fastInserts"].ToBoolean(WebArticleStyleJsonDefaults.GetDefaultForSettings("fastInserts", false));

    public int OrderPosition
    {
        get
        {
            var folderName = FolderNameIntelligent;

            if (!string.IsNullOrEmpty(folderName))
            {
                // A numeric folder prefix takes priority over the setting. For "05-Teaser" the
                // text before the first hyphen parses to 5. A name starting with a hyphen (index
                // 0), a name with no hyphen, or a non-numeric prefix falls through to the
                // "orderPosition" setting.
                var index = folderName.IndexOf('-');

                if (index > 0 && int.TryParse(folderName[..index], out var order))
                {
                    return order;
                }
            }

            const int defaultOrderPosition = 0;
            var defaultValue = WebArticleStyleJsonDefaults.GetDefaultForSettings("orderPosition", defaultOrderPosition);

            // Used only when the folder name yields no number; a stored value that won't convert
            // falls back to the default.
            if (_dynamicSettings.TryGetValue("orderPosition", out var value))
            {
                return value.ToInt32(defaultValue);
            }

            return defaultValue;
        }
    }

    public string RootCategoryInternalName => ConvertHelper.ToString(_dynamicSettings["mainCategory"], WebArticleStyleJsonDefaults.GetDefaultForSettings<string>("mainCategory"));
    public string ChildCategoryInternalName => ConvertHelper.ToString(_dynamicSettings["category"], WebArticleStyleJsonDefaults.GetDefaultForSettings<string>("category"));
    public string FilterAndSearchKeywords => ConvertHelper.ToString(_dynamicSettings["searchKeywords"]);
    public string? UIName => ConvertHelper.ToString(_dynamicSettings["uiName"]);

    public IEnumerable<WebAttribute> Attributes => _attributes;
    MemoryStreamBitmapImageHolder IOnPageInsertable.GetBitmapImage()
    {
        return GetCoreBitmapImage();
    }

    MemoryStreamSvgImageHolder IOnPageInsertable.GetSvgImage()
    {
        return GetCoreSvgImage();
    }

    byte[] IOnPageInsertable.GetBitmapImageBytes()
    {
        return _bitmapImageBytes;
    }

    byte[] IOnPageInsertable.GetSvgImageBytes()
    {
        return _svgImageBytes;
    }

    /// <summary>
    /// Returns null when the bytes are missing or empty. Otherwise each call wraps the same byte
    /// array in a new holder.
    /// </summary>
    private MemoryStreamBitmapImageHolder? GetCoreBitmapImage()
    {
        if (_bitmapImageBytes?.Length > 0)
        {
            return new MemoryStreamBitmapImageHolder(_bitmapImageBytes);
        }

        return null;
    }

    private MemoryStreamSvgImageHolder? GetCoreSvgImage()
    {
        if (_svgImageBytes?.Length > 0)
        {
            return new MemoryStreamSvgImageHolder(_svgImageBytes);
        }

        return null;
    }
    int IOnPageInsertable.MaxInstanceCountPerAreaPerPage => 0;

    string IOnPageInsertable.StyleName => Name;
    bool IOnPageInsertable.IsExplicitInlineEditingStyle => _dynamicSettings["onlyForInlineEditing"].ToBoolean(WebArticleStyleJsonDefaults.GetDefaultForSettings("onlyForInlineEditing", false));

    /// <summary>
    /// The "allowedAreas" string, or its default, is split into individual area names by
    /// ArticleStyleHelper.
    /// </summary>
    public string[] AllowedAreaNames => ArticleStyleHelper.SplitAreaNames(ConvertHelper.ToString(_dynamicSettings["allowedAreas"], WebArticleStyleJsonDefaults.GetDefaultForSettings<string>("allowedAreas")));

    internal ContainerModel[] ContentContainers
    {
        get;
        private set;
    }

    internal FileAssetModel[] FileAssets { get; private set; }
    internal ImageAssetModel[] ImageAssets { get; private set; }
    internal AssetCategoryModel[] AssetCategories { get; private set; }

    internal AttributeModel[] PageAttributes
    {
        get;
        private set;
    }

    internal LayoutLogoModel LayoutLogo { get; private set; }

    /// <summary>
    /// Re-reads content.xml with the page's placeholders substituted into the raw XML text, then
    /// returns this instance for chaining.
    /// </summary>
    public ArticleGroup ReplacePlaceholders(WebPage page)
    {
        DoReloadContent(t => coreReplacePlaceholders(t, page));
        return this;
    }

    /// <summary>
    /// Placeholders are matched case-insensitively in the raw XML before it is parsed, so each
    /// value is escaped first. For example, a title A &amp; "B" becomes A &amp;amp;
    /// &amp;quot;B&amp;quot;. Blank text is returned unchanged.
    /// </summary>
    private static string coreReplacePlaceholders(string text, WebPage? page)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return text;
        }

        return text
            .ReplaceNoCase("{page.name}", escapeXmlAttributeValue(page?.Name) ?? string.Empty)
            .ReplaceNoCase("{page.title}", escapeXmlAttributeValue(page?.Title) ?? string.Empty)
            .ReplaceNoCase("{page.titleorname}", escapeXmlAttributeValue(page?.TitleOrName) ?? string.Empty)
            .ReplaceNoCase("{page.id}", escapeXmlAttributeValue(page != null ? page.ID.ToString() : null));
    }

    /// <summary>
    /// The ampersand is replaced first; otherwise the entities produced by the later replacements
    /// would be escaped a second time.
    /// </summary>
    private static string? escapeXmlAttributeValue(string? value)
    {
        return value?
            .Replace("&", "&amp;")
            .Replace("\"", "&quot;")
            .Replace("<", "&lt;")
            .Replace(">", "&gt;")
            .Replace("'", "&apos;");
    }

    /// <summary>
    /// Directory part of <see cref="LoadedFromJsonFilePath"/>.
    /// </summary>
    public string LoadedFromJsonFolderPath => string.IsNullOrEmpty(LoadedFromJsonFilePath)
        ? null
        : Path.GetDirectoryName(LoadedFromJsonFilePath);

    /// <summary>
    /// Besides LoadFromJsonFile, only CopyFrom sets this path. Every content loading step derives
    /// its folder from it.
    /// </summary>
    public string LoadedFromJsonFilePath { get; private set; }
    public FolderScope LoadedFromScope { get; set; }

    public void LoadFromJsonFile(string jsonFilePath, FolderScope scope)
    {
        // Path and scope must be set before LoadFromJsonString, which builds a FileInfo from the
        // path and may derive Name from it.
        this.LoadedFromJsonFilePath = jsonFilePath;
        this.LoadedFromScope = scope;

        // The preview images share the JSON file's base name. For example, style.json pairs with
        // style.png and style.svg, and each image is optional.
        var pngImageFilePath = Path.ChangeExtension(jsonFilePath, ".png");
        _bitmapImageBytes = File.Exists(pngImageFilePath) ? File.ReadAllBytes(pngImageFilePath) : null;

        var svgImageFilePath = Path.ChangeExtension(jsonFilePath, ".svg");
        _svgImageBytes = File.Exists(svgImageFilePath) ? File.ReadAllBytes(svgImageFilePath) : null;

        // The file is read as UTF-8. content.xml is not loaded here; ReloadContent or
        // ReplacePlaceholders does that.
        var json = new FileInfo(jsonFilePath).CheckExists().ReadAllText(Encoding.UTF8);

        LoadFromJsonString(json);

        // The folder name replaces any Name set while the JSON was being loaded.
        Name = new FileInfo(jsonFilePath).Directory?.Name;
    }

    public void ReloadContent(WebPage? page)
    {
        // Without a page, no replacer is passed, so the XML is read straight from disk and
        // placeholders stay literal.
        DoReloadContent(page == null ? null : t => coreReplacePlaceholders(t, page));
    }

    private void DoReloadContent(Func<string, string>? placeholderReplacer = null)
    {
        // Path.Combine throws ArgumentNullException when no JSON file has been loaded, because the
        // folder path is then null.
        var contentXmlFilePath = Path.Combine(LoadedFromJsonFolderPath, "content.xml");
        LoadContentFromXml(contentXmlFilePath, placeholderReplacer);
    }

    private void LoadContentFromXml(string contentXmlFilePath, Func<string, string>? placeholderReplacer)
    {
        if (string.IsNullOrEmpty(contentXmlFilePath))
        {
            return;
        }

        var dom = new XmlDocument();
        // Without a replacer the file is parsed directly. Otherwise its text is transformed first
        // and then parsed from the string.
        if (placeholderReplacer == null)
        {
            dom.Load(contentXmlFilePath);
        }
        else
        {
            var xmlText = File.ReadAllText(contentXmlFilePath);
            var expandedXmlText = placeholderReplacer(xmlText);
            dom.LoadXml(expandedXmlText ?? string.Empty);
        }

        // Both adjustments change the DOM before any model is read, so the loaders below see the
        // rewritten document.
        ArticleGroupImportOidRewriter.AdjustObjectIDs(dom);

        ArticleGroupContainerEnsurer.EnsureContainer(dom);

        LoadContentFromXml(dom);
    }

    private void LoadContentFromXml(XmlNode doc)
    {
        // If the articleGroup root element is missing, every property below becomes null rather
        // than an empty array.
        var articleGroupNode = doc.SelectSingleNode("articleGroup");

        PageAttributes = articleGroupNode?.SelectNodes("attributes/attribute")?
            .Cast<XmlNode>()
            .Select(n => AttributeLoader.LoadAttribute(n, new AttributeLoaderInformation()))
            .ToArray();

        // Containers are sorted by their OrderPosition; OrderBy keeps document order for equal
        // values.
        ContentContainers = articleGroupNode?.SelectNodes("containers/container")?
            .Cast<XmlNode>()
            .Select(n => ContainerLoader.LoadContainer(n, new ContainerLoaderInformation()))
            .OrderBy(m => m.OrderPosition)
            .ToArray();

        // Image and file assets resolve against the "media" subfolder of the group folder.
        ImageAssets = articleGroupNode?.SelectNodes("imageAssets/image")?
            .Cast<XmlNode>()
            .Select(n => ImageAssetLoader.LoadImageAsset(n, new ImageAssetLoaderInformation
            {
                MediaFolderPath = new DirectoryInfo(LoadedFromJsonFolderPath).CombineDirectory("media")
            }))
            .ToArray();

        FileAssets = articleGroupNode?.SelectNodes("fileAssets/file")?
            .Cast<XmlNode>()
            .Select(n => FileAssetLoader.LoadFileAsset(n, new FileAssetLoaderInformation
            {
                MediaFolderPath = new DirectoryInfo(LoadedFromJsonFolderPath).CombineDirectory("media")
            }))
            .ToArray();

        AssetCategories = articleGroupNode?.SelectNodes("imageAssetCategories/imageCategory")?
            .Cast<XmlNode>()
            .Select(n => ImageAssetCategoryLoader.LoadImageAssetCategory(n, new ImageAssetCategoryLoaderInformation()))
            .ToArray();

        // Only the first logo element is used, and LayoutLogo is null when there is none.
        LayoutLogo = articleGroupNode?.SelectNodes("logo")?
            .Cast<XmlNode>()
            .Select(n => LayoutLogoLoader.LoadLayoutLogo(n, new LayoutLogoLoaderInformation
            {
                AssetFolderPath = new DirectoryInfo(LoadedFromJsonFolderPath).CombineDirectory("assets")
            }))
            .FirstOrDefault();
    }

    public void LoadFromJsonString(string json)
    {
        // new FileInfo throws ArgumentNullException when LoadedFromJsonFilePath is null, so a
        // direct call needs the path set beforehand.
        JsonReadProtector.Protect(new FileInfo(LoadedFromJsonFilePath), json, () =>
        {
            var j = JObject.Parse(json);

            LoadFromJson(j);
        });
    }

    private void LoadFromJson(JObject j)
    {
        // Clearing first keeps settings from an earlier load from lingering when the new JSON
        // omits them.
        _dynamicSettings.Clear();

        if (j["settings"] is { } jSettings)
        {
            StyleSettingsLoader.Load(jSettings, _dynamicSettings);
        }

        // The folder name fills Name only when it is empty. LoadFromJsonFile overwrites it
        // afterwards in any case.
        if (string.IsNullOrEmpty(Name) && !string.IsNullOrEmpty(LoadedFromJsonFilePath))
        {
            Name = new FileInfo(LoadedFromJsonFilePath).Directory?.Name;
        }

        _attributes.Clear();
        // The cast yields null when "attributes" is missing or is not a JSON array.
        _attributes.AddRange(AttributesLoader.LoadAttributes(j["attributes"] as JArray).ToArray());
    }

    /// <summary>
    /// Key/value pairs from the JSON "settings" section. Every setting-based property reads them
    /// through the indexer.
    /// </summary>
    private StringStringDictionary _dynamicSettings = new();
    private readonly List<WebAttribute> _attributes = new();
}

public static class ArticleGroupHelper
{
    /// <summary>
    /// A group that requires no feature can always be inserted; otherwise the license manager
    /// singleton decides.
    /// </summary>
    public static bool HasSufficientLicenseToInsertArticleGroup(ArticleGroup style)
    {
        return style.RequiredFeature == FeatureTypes.None ||
               LicenseManager.Instance.HasFeature(style.RequiredFeature);
    }
}
