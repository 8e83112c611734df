using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.CommonInterfaces;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Files;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Rendering.Caching;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.InputOutputContexts;
using NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;
using NorvoFen.RuntimeBusinessLogic.Rendering.Texturizing;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.CssBackgroundImage;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom;



/// <summary>
/// Represents the scripting-visible view of a web page and exposes subordinate page and article data to script code.
/// </summary>
/// <remarks>WebPageScriptObject derives from the BaseScriptObject class and acts as a bridge between the underlying WebPage runtime model and the scripting
/// environment. Its members enable scripts to access page metadata, layout areas, articles, and nested page collections using the properties and methods
/// provided. Instances are typically created by the runtime and are not constructed directly by user code. This class is not thread-safe; consumers should be
/// aware of threading implications when using instances in multi-threaded scenarios.</remarks>
public class WebPageScriptObject : BaseScriptObject
{

    private readonly WebPage? _associatedObject;
    private StringObjectDictionary? _coreValues;

    private readonly Dictionary<string, WebArticleCollectionScriptObject> _articlesInAreaByAreaName =
        new(StringComparer.Ordinal);

    private string[]? _areas;
    private WebArticleCollectionScriptObject? _articles;
    private WebPageCollectionScriptObject? _pages;
    private WebPageScriptObject? _parentPage;
    private bool _parentPageCached;
    private WebProjectFolderScriptObject? _projectFolder;
    private bool _projectFolderCached;
    private string? _searchTerms;
    private bool _searchTermsCached;
    private readonly Dictionary<string, WebParagraphCollectionScriptObject> _paragraphsByAreaName =
        new(StringComparer.Ordinal);

    private readonly
        Dictionary<(string? AreaName, bool HideEmpty), WebContainerCollectionScriptObject>
        _containersByAreaNameAndVisibility = [];

    private readonly
        Dictionary<(string? AreaName, bool HideEmpty), IntCollectionScriptObject>
        _containerIdsByAreaNameAndVisibility = [];

    internal WebPageScriptObject(RenderingContext? renderingContext, WebPage? associatedObject) : base(renderingContext)
    {
        _associatedObject = associatedObject;
    }

    /// <summary>
    /// Gets an object that provides access to the extra menu controller for the current page.
    /// </summary>
    public WebExtraMenuControllerScriptObject extraMenu =>
        new(RenderingContext, _associatedObject);

    /// <summary>
    /// Gets a collection of web articles associated with the current web page.
    /// </summary>
    public WebArticleCollectionScriptObject articles
    {
        get
        {
            // Once built, the article list is returned as is for the life of this object; articles
            // added or removed during the render are not seen.
            if (_articles != null)
            {
                RecordScriptDomAccess("page.articles", true);
                return _articles;
            }

            RecordScriptDomAccess("page.articles", false);
            var list = new List<WebArticle>();

            // The ORDER BY sorts by area, then by the order of the paragraph column and of the
            // paragraph, then by position, with ID as a final tie-breaker so the order is stable
            // when the other fields are equal.
            var dataTable = _associatedObject?.WebProject?.DataQuerier?.ExecuteTable(
                $"""
                            SELECT [PageItem].*, [ParagraphColumn].[OrderPosition], [Paragraph].[OrderPosition]
                            FROM (([PageItem]
                            LEFT JOIN [ParagraphColumn]
                                ON [PageItem].[ParagraphColumnID] = [ParagraphColumn].[ID])
                            LEFT JOIN [Paragraph]
                                ON [ParagraphColumn].[ParagraphID] = [Paragraph].[ID])
                            WHERE [PageItem].[PageID]={_associatedObject.ID}
                            ORDER BY [PageItem].[Area], [ParagraphColumn].[OrderPosition], [Paragraph].[OrderPosition], [PageItem].[Position], [PageItem].[ID]
                            """,
                new DataCacheInformation("PageItem"));

            if (dataTable != null)
            {
                // Rows whose loaded article comes out null or empty are dropped, so the count can
                // be lower than the number of rows.
                list.AddRange(
                    dataTable.Rows
                        .Cast<DataRow>()
                        .Select(row => _associatedObject.WebProject.ArticleManager.CreateAndLoad(row))
                        .Where(o => !EmptyHelper.IsNullOrEmpty(o)));
            }

            _articles = new WebArticleCollectionScriptObject(RenderingContext, list.ToList());

            return _articles;
        }
    }

    /// <summary>
    /// Gets the collection of area names defined in the template for this page.
    /// </summary>
    public StringCollectionScriptObject areas
    {
        get
        {
            checkCreateAreas();
            // A new wrapper is made on every access, while the area array under it is shared.
            return new StringCollectionScriptObject(_areas);
        }
    }


    /// <summary>
    /// Gets a value indicating whether the specified area exists within the current layout.
    /// </summary>
    /// <param name="areaName">The name of the area to check for existence. The comparison is case-insensitive.</param>
    /// <returns>true if an area with the specified name exists; otherwise, false.</returns>
    public bool hasArea(string areaName)
    {
        checkCreateAreas();
        // Area names are compared here ignoring case, but paragraphs, containers and
        // articlesInArea cache their results by the exact name given.
        return _areas?.Any(a => a.EqualsNoCase(areaName)) == true;
    }

    /// <summary>
    /// Determines whether the current page matches the specified special page type.
    /// </summary>
    /// <remarks>Use this method to check if the current page is, for example, a legal entity page by
    /// specifying the corresponding type string. This method performs URL-based matching for special page types such
    /// as "legal".</remarks>
    /// <param name="specialType">The type of special page to check for. Supported values include "legal" for legal entity pages.</param>
    /// <returns>true if the current page URL matches the criteria for the specified special type; otherwise, false.</returns>
    /// <exception cref="ZpRuntimeBusinessLogicException">Thrown if the specified special type is not supported.</exception>
    public bool isSpecialPage(string specialType)
    {
        // Only "legal" is supported; any other value throws. It checks whether the page URL,
        // ignoring case, contains any of the known fragments.
        if (specialType == "legal")
            return PageDetector.LegalEntityUrlFragments.Any(fragment => url.ContainsNoCase(fragment));
        throw new ZpRuntimeBusinessLogicException("Unerwarteter Spezialseiten-Typ „" + specialType + "“.");
    }

    /// <summary>
    /// Gets the raw value associated with the specified key from the current scripting context's core values.
    /// </summary>
    /// <param name="key">The key used to look up the associated value in the scripting context's core values dictionary.</param>
    /// <param name="fallBack">The value to return if the specified key is not present in the scripting context's core values dictionary.
    /// Can be any type, including null.</param>
    /// <returns>The value associated with the specified key if present; otherwise, the value specified in <paramref name="fallBack"/>.</returns>
    /// <remarks>No type conversion is performed on values retrieved from the dictionary.</remarks>
    public object? valueRaw(string key, object? fallBack = null)
    {
        var coreValues = getCoreValues();
        // A key present with a null value returns null, not the fallback.
        if (!coreValues.ContainsKey(key))
            return fallBack;
        return coreValues[key];
    }

    /// <summary>
    /// Retrieves the value associated with the specified key from the current scripting context's core values,
    /// returning a fallback value if the key is not found.
    /// </summary>
    /// <param name="key">The key whose associated value is to be retrieved from the core values dictionary.</param>
    /// <param name="fallBack">An optional value to return if the specified key is not present in the core values dictionary. Can be any object
    /// or null.</param>
    /// <returns>The value associated with the specified key if it exists; otherwise, the <paramref name="fallBack"/> value.
    /// The returned value is converted to its appropriate real type.</returns>
    public object? value(string key, object? fallBack = null)
    {
        var coreValues = getCoreValues();
        var comp = coreValues.ContainsKey(key) ? coreValues[key] : fallBack;
        return WebArticleScriptObjectTypeHelper.GetAsRealType(comp);
    }

    /// <summary>
    /// Gets the value associated with the specified key from the current scripting context's core values.
    /// </summary>
    /// <param name="key">The key used to look up the associated value in the scripting context's core values.</param>
    /// <param name="fallBack">The value to return if the specified key is not present in the scripting context's core values. 
    /// If not provided, null is used.</param>
    /// <returns>The value associated with the specified key, or the value specified in <paramref name="fallBack"/> if the key
    /// is not found. The returned value is converted to its real type.</returns>
    public object? valueExpanded(string key, object? fallBack = null)
    {
        var coreValues = getCoreValues();
        var comp = coreValues.ContainsKey(key) ? coreValues[key] : fallBack;
        // Only string values are dispatched; a value that is not a string becomes null through the
        // "as" cast before conversion.
        return WebArticleScriptObjectTypeHelper.GetAsRealType(doDispatch(comp as string));
    }

    /// <summary>
    /// Retrieves a scripting object that provides JS-accessible access to the CSS background image associated with the
    /// specified key.
    /// </summary>
    /// <param name="key">The key used to identify the CSS background image resource within the current context.</param>
    /// <returns>A <see cref="WebArticleCssBackgroundImageScriptObject"/> instance representing the specified CSS background
    /// image for use in scripting scenarios.</returns>
    public WebArticleCssBackgroundImageScriptObject cssBackgroundImage(string key)
    {
        return new WebArticleCssBackgroundImageScriptObject(RenderingContext, _associatedObject, key);
    }

    /// <summary>
    /// Retrieves a simplified CSS background image script object for the specified key.
    /// </summary>
    /// <param name="key">The key used to identify the CSS background image.</param>
    /// <returns>A <see cref="WebArticleCssBackgroundImageSimpleScriptObject"/> representing the simplified CSS background image
    /// associated with the specified key.</returns>
    public WebArticleCssBackgroundImageSimpleScriptObject cssBackgroundImageSimple(string key)
    {
        return new WebArticleCssBackgroundImageSimpleScriptObject(RenderingContext, _associatedObject, key);
    }

    /// <summary>
    /// Gets the primary language code associated with the current page, if available.
    /// </summary>
    /// <remarks>The returned value is normalized to lowercase and trimmed of whitespace. If the page does
    /// not specify a language, an empty string is returned instead of null.</remarks>
    public string language => (_associatedObject?.Language2 ?? string.Empty).Trim().ToLowerInvariant();

    /// <summary>
    /// Returns the CSS class used for the specified area on the associated web page.
    /// </summary>
    /// <param name="areaName">The name of the area for which to retrieve the CSS class.</param>
    /// <returns>A string containing the CSS class applied to the specified area, or null if no page object is associated.</returns>
    public string? areaCssClass(string areaName)
    {
        return _associatedObject?.GetAreaCssClass(areaName);
    }

    /// <summary>
    /// Retrieves the inline CSS code for the specified area from the associated web page.
    /// </summary>
    /// <param name="areaName">The name of the area for which to retrieve the inline CSS.</param>
    /// <returns>A string containing the inline CSS for the specified area, or null if no associated web page is available.</returns>
    public string? areaInlineCss(string areaName)
    {
        return _associatedObject?.GetAreaInlineCss(areaName);
    }

    /// <summary>
    /// Gets the relative path to the template assets directory from the current web page.
    /// </summary>
    /// <remarks>This property is typically used for resolving asset paths within web page templates or
    /// scripts.</remarks>
    public string pathToRoot
    {
        get
        {
            // Only the first output of this call is used; the second is ignored.
            RenderPageNew.GetRelativeTemplateAssetsPath(_associatedObject, out var result, out _);
            return result;
        }
    }


    /// <summary>
    /// Gets the file extension of the page, either from the page's FileType property or, if not set, from the page
    /// template file associated with the current page.
    /// </summary>
    /// <remarks>If the page's FileType property is empty, the extension is determined by resolving the
    /// page template file path. This property is useful for determining the appropriate file type when working with
    /// generated pages.</remarks>
    public string extension
    {
        get
        {
            var fileType = _associatedObject?.FileType ?? string.Empty;
            // An empty FileType falls back to the template file's extension; both results are
            // lowercased, so comparisons can use the lowercase form.
            if (string.IsNullOrEmpty(fileType))
                fileType = PageTemplateFileManager.GetPageTemplateFilePath(_associatedObject,
                        _associatedObject?.WebProject.GetLayout(false)).Extension
                    .ToLowerInvariant();
            else
                fileType = fileType.ToLowerInvariant();

            return fileType;
        }
    }

    /// <summary>
    /// Gets the date and time of the most recent change to the page, or null if no change information is available.
    /// </summary>
    /// <remarks>If the associated page object is null or does not have a modification date, this property
    /// returns null.</remarks>
    public DateTimeScriptObject? lastChange =>
        _associatedObject?.ModifyDate is { } modifyDate ? (DateTimeScriptObject)modifyDate : null;

    /// <summary>
    /// Gets the type of the current page as a string.
    /// </summary>
    public string type => (_associatedObject?.IsPage ?? false ? "page" : "projectFolder");

    /// <summary>
    /// Gets the unique identifier of the parent page associated with the current page.
    /// </summary>
    public int parentPageId => _associatedObject?.ParentPageID ?? 0;

    /// <summary>
    /// Gets the collection of paragraphs associated with the specified container area and configuration.
    /// </summary>
    /// <param name="areaName">The name of the container area for which to retrieve paragraphs.</param>
    /// <returns>A collection of paragraphs contained within the specified area. The collection is empty if no paragraphs are
    /// found.</returns>
    public WebParagraphCollectionScriptObject paragraphs(string? areaName)
    {
        // Null and real area names both map to one ordinal string key; two names that differ only
        // in case are cached separately even if the page treats them as the same area.
        var key = makeNullableStringCacheKey(areaName);
        if (_paragraphsByAreaName.TryGetValue(key, out var cachedScriptbject))
        {
            RecordScriptDomAccess("page.paragraphs", true);
            return cachedScriptbject;
        }

        RecordScriptDomAccess("page.paragraphs", false);
        // Containers whose paragraph list is null count as having no paragraphs, not as an error.
        var paragraphs = _associatedObject?.GetContainers(areaName)
            .SelectMany(c => c.Paragraphs ?? new WebParagraphCollection());

        var scriptObject = new WebParagraphCollectionScriptObject(RenderingContext,
            new WebParagraphCollection(paragraphs));
        _paragraphsByAreaName[key] = scriptObject;
        return scriptObject;
    }

    /// <summary>
    /// Gets the collection of container objects associated with the specified area name, optionally filtering out empty
    /// containers.
    /// </summary>
    /// <param name="areaName">The name of the area for which to retrieve containers.</param>
    /// <param name="hideEmpty">An optional value indicating whether empty containers should be excluded from the result. Set to true to exclude
    /// containers that have no articles; otherwise, false. Defaults to false if not specified.</param>
    /// <returns>A WebContainerCollectionScriptObject containing the containers for the specified area. The collection may be
    /// empty if no containers are found or all containers are filtered out based on the hideEmpty parameter.</returns>
    public WebContainerCollectionScriptObject containers(string? areaName, object? hideEmpty = null)
    {
        // Any non-null value is converted with ToBoolean; null and false both mean that all
        // containers are kept.
        var hide = hideEmpty != null && hideEmpty.ToBoolean();
        // Both the area name and the filter flag are part of the key, so the filtered and
        // unfiltered lists for one area are cached side by side.
        var cacheKey = (areaName, hide);
        if (_containersByAreaNameAndVisibility.TryGetValue(cacheKey, out var cachedContainers))
        {
            RecordScriptDomAccess("page.containers", true);
            return cachedContainers;
        }

        RecordScriptDomAccess("page.containers", false);
        var containers = _associatedObject?.GetContainers(areaName);
        // A container is kept only if a temporary script wrapper reports articles for it.
        if (hide)
            containers = new WebContainerCollection((
                containers
                    ?.Where(c => new WebContainerScriptObject(RenderingContext, c).hasArticles)
                    .Where(x => x != null)
                    .Select(x => x)
                    .ToList())!);
        var result = new WebContainerCollectionScriptObject(RenderingContext, containers);
        _containersByAreaNameAndVisibility[cacheKey] = result;
        return result;
    }

    /// <summary>
    /// Retrieves the IDs of all containers within the specified area on the current page, optionally filtering out empty
    /// containers.
    /// </summary>
    /// <param name="areaName">The name of the area on the page from which to retrieve container IDs.</param>
    /// <param name="hideEmpty">Specifies whether empty containers should be excluded from the result. Set to <see langword="true"/> to exclude
    /// empty containers; otherwise, <see langword="false"/>.</param>
    /// <returns>An <see cref="IntCollectionScriptObject"/> containing the IDs of the containers in the specified area. The
    /// collection may be empty if no containers are found or all containers are filtered out.</returns>
    public IntCollectionScriptObject containerIds(string? areaName, object? hideEmpty = null)
    {
        var hide = hideEmpty != null && hideEmpty.ToBoolean();
        var cacheKey = (areaName, hide);
        if (_containerIdsByAreaNameAndVisibility.TryGetValue(cacheKey, out var cachedContainerIds))
        {
            RecordScriptDomAccess("page.containerIds", true);
            return cachedContainerIds;
        }

        RecordScriptDomAccess("page.containerIds", false);
        var containers = _associatedObject?.GetContainers(areaName);
        // This uses the same filter as containers() but keeps a separate cache, so the two methods
        // never share results.
        if (hide)
            containers = new WebContainerCollection((
                containers
                    ?.Where(c => new WebContainerScriptObject(RenderingContext, c).hasArticles)
                    .Where(x => x != null)
                    .Select(x => x)
                    .ToList())!);
        // With no associated page the ID sequence is null, and the collection is built from null.
        var result = new IntCollectionScriptObject(containers?.Select(c => c.ID));
        _containerIdsByAreaNameAndVisibility[cacheKey] = result;
        return result;
    }

    /// <summary>
    /// Gets the project folder object that represents the folder containing the current web page.
    /// </summary>
    public WebProjectFolderScriptObject? projectFolder
    {
        get
        {
            // A separate flag marks the cached state because a null folder is a valid result;
            // checking the field alone would look it up again on every access.
            if (_projectFolderCached)
            {
                RecordScriptDomAccess("page.projectFolder", true);
                return _projectFolder;
            }

            RecordScriptDomAccess("page.projectFolder", false);
            _projectFolderCached = true;
            var projectFolder = _associatedObject?.ProjectFolder;
            _projectFolder = projectFolder == null ? null : new WebProjectFolderScriptObject(RenderingContext, projectFolder);
            return _projectFolder;
        }
    }

    /// <summary>
    /// Gets the unique object identifier associated with the current item.
    /// </summary>
    public string? objectId => _associatedObject?.ObjectID;

    /// <summary>
    /// Gets a URI that uniquely identifies the object associated with the current context.
    /// </summary>
    /// <remarks>The returned URI can be used to reference the object in a persistent manner. If there is no
    /// associated page, this property returns null.</remarks>
    public string? objectIdUri => _associatedObject?.ObjectIDUri;

    /// <summary>
    /// Gets a value indicating whether the web page is visible.
    /// </summary>
    public bool visible => _associatedObject?.IsVisible ?? false;

    /// <summary>
    /// Gets a value indicating whether the web page is considered active based on its current state and configuration.
    /// </summary>
    public bool active => WebPageManager.IsPageActive(_associatedObject);

    /// <summary>
    /// Gets a collection of web pages associated with the current page and its subordinates.
    /// </summary>
    public WebPageCollectionScriptObject pages
    {
        get
        {
            if (_pages != null)
            {
                RecordScriptDomAccess("page.pages", true);
                return _pages;
            }

            RecordScriptDomAccess("page.pages", false);
            // The child pages are captured once; changes to them later in the render are not seen.
            _pages = new WebPageCollectionScriptObject(RenderingContext, _associatedObject?.ChildPages);
            return _pages;
        }
    }

    /// <summary>
    /// Gets the title of the web page, encoded for safe HTML output and processed for dispatchable code.
    /// </summary>
    public string title => HtmlEncode(doDispatch(_associatedObject?.TitleOrName)) ?? string.Empty;

    /// <summary>
    /// Gets the keywords associated with the current page, encoded for safe HTML output if available.
    /// </summary>
    public string keywords => HtmlEncode(doDispatch(_associatedObject?.SeoKeywords)) ?? string.Empty;

    /// <summary>
    /// Gets the search terms associated with the current page for use in search engine optimization or indexing.
    /// </summary>
    public string searchTerms
    {
        get
        {
            // The flag is set before the read, so an empty or null result is cached and the
            // storage is not read again.
            if (_searchTermsCached)
            {
                RecordScriptDomAccess("page.searchTerms", true);
                return _searchTerms ?? string.Empty;
            }

            RecordScriptDomAccess("page.searchTerms", false);
            _searchTermsCached = true;
            // With no project the flag stays set while the field stays null, so every later access
            // returns an empty string.
            if (_associatedObject?.WebProject == null)
                return string.Empty;
            var keywordsStorage = new RenderedPageKeywordsStorageNew(_associatedObject.WebProject);
            _searchTerms = keywordsStorage.Read(_associatedObject);

            return _searchTerms;
        }
    }


    /// <summary>
    /// Gets the description of the web page, encoded for safe HTML output and processed for dispatchable code.
    /// </summary>
    public string description => HtmlEncode(doDispatch(_associatedObject?.Description)) ?? string.Empty;

    /// <summary>
    /// Gets the hierarchical level of the web page within the site structure.
    /// </summary>
    public int level => _associatedObject?.Level ?? 0;

    /// <summary>
    /// Determines whether any active articles in the specified area match the given area name.
    /// </summary>
    /// <param name="areaName">The name of the area to check for matching articles. Comparison is case-insensitive.</param>
    /// <returns>true if at least one active article has its area name equal to the specified value; otherwise, false.</returns>
    public bool anyAreaArticles(string areaName)
    {
        // Built on the full article list, this checks the area by name ignoring case and counts
        // only active articles; it does not use the per-area ordered list from articlesInArea.
        return articles.Cast<WebArticleScriptObject>().Any(item => item.active && item.area.EqualsNoCase(areaName));
    }

    /// <summary>
    /// Gets the unique identifier for the current page.
    /// </summary>
    public int id => _associatedObject?.ID ?? 0;

    /// <summary>
    /// Retrieves the collection of web articles associated with the specified area name, ordered according to the
    /// current rendering mode.
    /// </summary>
    /// <param name="areaName">The name of the area for which to retrieve articles.</param>
    /// <returns>A collection of web articles that belong to the specified area, ordered according to the current rendering
    /// context. Returns an empty collection if no articles are found for the specified area.</returns>
    public WebArticleCollectionScriptObject articlesInArea(string areaName)
    {
        // The cache key here is the area name as given, compared ordinally; "Main" and "main" are
        // loaded and cached separately.
        if (_articlesInAreaByAreaName.TryGetValue(areaName, out var cachedArticles))
        {
            RecordScriptDomAccess("page.articlesInArea", true);
            return cachedArticles;
        }

        RecordScriptDomAccess("page.articlesInArea", false);
        // The active mode comes from the output flavor being rendered, so the cached result is
        // only valid for the flavor in use when it was first built.
        var articles = _associatedObject?.WebProject?.PageManager.GetOrderedArticles(_associatedObject, areaName,
            ActiveModeCalculator.CalculateActiveMode(RenderingContext?.CurrentlyRenderedOutputFlavor ?? OutputFlavor.None,
                _associatedObject.WebProject));

        var result = new WebArticleCollectionScriptObject(RenderingContext, (articles ?? []).ToList());
        _articlesInAreaByAreaName[areaName] = result;
        return result;
    }


    /// <summary>
    /// Retrieves the value of the specified custom attribute for the associated web page.
    /// </summary>
    /// <param name="attributeName">The name of the custom attribute to retrieve.</param>
    /// <param name="fallBack">The value to return if the specified attribute does not exist. This parameter is optional.</param>
    /// <returns>The value of the custom attribute if it exists; otherwise, the value specified in <paramref name="fallBack"/>.
    /// The returned value is converted to its corresponding CLR type.</returns>
    public object? attribute(string attributeName, object? fallBack = null)
    {
        return getAttribute(attributeName, fallBack);
    }

    /// <summary>
    /// Gets the value of the specified custom attribute for the associated web page.
    /// </summary>
    /// <param name="attributeName">The name of the custom attribute to retrieve.</param>
    /// <param name="fallBack">The value to return if the specified attribute does not exist. This parameter is optional.</param>
    /// <returns>The value of the custom attribute if it exists; otherwise, the value specified in <paramref name="fallBack"/>.
    /// The returned value is converted to its corresponding CLR type.</returns>
    public object? getAttribute(string attributeName, object? fallBack = null)
    {
        RecordScriptDomAccess("page.attribute", null);
        // Attributes are read from the shared cache keyed by page ID, not from the page object;
        // with no page the ID 0 is used.
        var attribute = RenderingContext?.Shared?.GetAttributesCache()
            .GetAttribute(_associatedObject?.ID ?? 0, attributeName);
        // The fallback is used only when the cache has no attribute entry; an entry whose value is
        // null or empty is returned as such.
        return WebArticleScriptObjectTypeHelper.GetAsRealType(attribute == null ? fallBack : attribute.Value);
    }

    /// <summary>
    /// Sets the specified custom attribute on the associated web page with the provided value.
    /// </summary>
    /// <remarks>This method updates the attribute on the page and in the attributes cache, and clears the
    /// cached page values.</remarks>
    /// <param name="attributeName">The name of the custom attribute to set.</param>
    /// <param name="value">The value to assign to the custom attribute. Can be any object; the string representation of the object is
    /// stored. If <paramref name="value"/> is null, null is stored.</param>
    public void setAttribute(string attributeName, object? value)
    {
        // The page object and the attributes cache are both updated so that a later getAttribute
        // call, which reads only the cache, returns the value just set.
        _associatedObject.SetAttribute(attributeName, value?.ToString());
        RenderingContext?.Shared?.GetAttributesCache()
            .SetAttribute(_associatedObject?.ID ?? 0, attributeName, value?.ToString());
        // Dropping the local values and the shared page values means the next value lookup reloads
        // from the page and sees the new attribute instead of a stale copy.
        _coreValues = null;
        // The shared store is cleared as a whole because inherited values of other pages can
        // depend on this page's attributes.
        RenderingContext?.Shared?.ClearPageValuesWithInherited();
    }


    /// <summary>
    /// Gets the relative or absolute URL for the associated page, calculated with respect to the current rendering
    /// context.
    /// </summary>
    /// <remarks>The returned URL is cached for performance. The property will return an empty string if no URL
    /// can be calculated.</remarks>
    public string url
    {
        get
        {
            // The key includes the ID of the page being rendered because the URL is relative to
            // it; the same target page gets different cached URLs from different source pages.
            var key = MemCacheHelper.MakeKey("page.url",
                RenderingContext?.Page?.ID ?? 0,
                _associatedObject?.ID ?? 0);
            // This cache belongs to the project's caching environment, not to this object, so a
            // hit can come from an earlier script object or render.
            if (_associatedObject?.WebProject?.Context?.CachingEnvironment?.MemCacheManager
                    ?.GetData(key) is string cachedUrl)
                return cachedUrl;
            // When absolute URLs are wanted, this reuses absoluteUrl and its own cache; the result
            // is still stored under this method's key.
            var result = RenderingContext?.MakeAllRenderedUrlsAbsolute == true
                ? absoluteUrl
                : _associatedObject?.PageManager.GetRelativeVirtualPageUrlFromTo(RenderingContext?.Page,
                    _associatedObject, _associatedObject.WebProject.GetLayout(false),
                    RenderingContext?.Shared?.RenderingCentral?.StoreInformation);
            // Dispatching happens only on a non-empty URL; the result is cached after dispatch, so
            // later hits skip the dispatcher entirely.
            result = string.IsNullOrEmpty(result) ? string.Empty : doDispatch(result);
            // Dispatch can return null, and null would never match the "is string" check on a
            // later read, so it is turned into an empty string before caching.
            result ??= string.Empty;
            _associatedObject?.WebProject?.Context?.CachingEnvironment?.MemCacheManager
                ?.SetData(key, result);
            return result;
        }
    }

    /// <summary>
    /// Gets the target attribute value associated with the current web page.
    /// </summary>
    /// <remarks>If the web page does not specify a target attribute, this property returns an empty string. This value
    /// corresponds to the value of the HTML 'target' attribute and determines how links are opened when rendered in a
    /// browser.</remarks>
    public string target => !(_associatedObject?.HasUrl ?? false) ? string.Empty :
        _associatedObject.TargetTarget ?? string.Empty;

    /// <summary>
    /// Gets a value indicating whether links to the web page should carry the 'nofollow' directive.
    /// </summary>
    public bool nofollow => _associatedObject is { HasUrl: true, TargetNoFollow: true };

    /// <summary>
    /// Gets the absolute URL of the current page, using the website's base address.
    /// </summary>
    /// <remarks>The result may differ from the page's relative URL, as it includes the website's address
    /// unless the page URL is already absolute.</remarks>
    public string absoluteUrl
    {
        get
        {
            // Unlike the relative URL, the absolute URL depends only on the target page, so the
            // key holds just its ID.
            var key = MemCacheHelper.MakeKey("page.absoluteUrl", _associatedObject?.ID);
            if (_associatedObject?.WebProject?.Context?.CachingEnvironment?.MemCacheManager
                    ?.GetData(key) is string cachedUrl)
                return cachedUrl;
            // A throwaway in-memory page at folder "/" in the same project folder stands in as the
            // source page, so the computed path is relative to the site root rather than to the
            // page being rendered.
            var pureVirtualUrl = _associatedObject?.WebProject?.PageManager.GetRelativeVirtualPageUrlFromTo(
                new WebPage(_associatedObject.ProjectFolder)
                {
                    IsTemporaryInMemoryOnly = true,
                    FolderName = "/",
                    ProjectFolder = _associatedObject.ProjectFolder
                }, _associatedObject, _associatedObject.WebProject.GetLayout(false),
                RenderingContext?.Shared?.RenderingCentral?.StoreInformation, true) ?? string.Empty;
            string result;
            if (!pureVirtualUrl.StartsWith("oid://") && UrlAbsoluter.IsAbsoluteUrl(pureVirtualUrl))
            {
                result = pureVirtualUrl;
                _associatedObject?.WebProject?.Context?.CachingEnvironment?.MemCacheManager
                    ?.SetData(key, result);
            }
            else
            {
                result = ZspPathHelper.CombineVirtual(_associatedObject?.WebProject?.SettingsGeneral.WwwAddressWithProtocol,
                    pureVirtualUrl);
                _associatedObject?.WebProject?.Context?.CachingEnvironment?.MemCacheManager
                    ?.SetData(key, result);
            }

            return result;
        }
    }

    /// <summary>
    /// Gets the name of the web page.
    /// </summary>
    public string name => _associatedObject?.Name ?? string.Empty;

    /// <summary>
    /// Gets the parent web page associated with the current page, if one exists.
    /// </summary>
    public WebPageScriptObject? parentPage
    {
        get
        {
            // A flag is used because "no parent" (null) is also a result worth caching. Each new
            // wrapper has its own caches, so chained parentPage calls build separate objects.
            if (_parentPageCached)
            {
                RecordScriptDomAccess("page.parentPage", true);
                return _parentPage;
            }

            RecordScriptDomAccess("page.parentPage", false);
            _parentPageCached = true;
            var parentPage = _associatedObject?.ParentPage;
            _parentPage = parentPage == null ? null : new WebPageScriptObject(RenderingContext, parentPage);
            return _parentPage;
        }
    }


    /// <summary>
    /// Applies web typography rules to the specified text if the current project and page settings allow it.
    /// </summary>
    /// <remarks>If typography is not to be applied on the page, the input text is returned unchanged. The method does not throw if
    /// the input text is null.</remarks>
    /// <param name="text">The text to be processed for typography enhancements. This parameter can be null.</param>
    /// <returns>A string containing the typographically enhanced text if applicable; otherwise, the original input text.</returns>
    public string checkTexturize(string text)
    {
        // Null, empty or whitespace-only text is returned unchanged, so the result can still be
        // null despite the return type.
        if (string.IsNullOrWhiteSpace(text))
            return text;
        if (!new TexturizerHelper(_associatedObject?.WebProject).WantApplyOnPage(_associatedObject))
            return text;
        // The language used here comes from the project folder, not from the page's own language
        // property.
        var language = _associatedObject?.ProjectFolder?.Language2;
        return Texturizer.Texturize(text, language);
    }

    #region privates

    private string? doDispatch(string? textToProcess)
    {
        // The dispatcher runs only when the text holds dispatchable code; otherwise the text is
        // returned as is, including null.
        if (!RenderingDispatcherHelper.DoesContainDispatchableCode(textToProcess, RenderingContext?.Shared))
            return textToProcess;
        // A child clone of the context is used so that dispatching does not change the state of
        // the render in progress.
        var dispatcher = new RenderingDispatcher(RenderingContext.CloneAsChild());
        return dispatcher.Process(textToProcess);
    }

    private StringObjectDictionary getCoreValues()
    {
        // The values are built once per object and reset only by setAttribute.
        if (_coreValues != null)
        {
            RecordScriptDomAccess("page.values", true);
            return _coreValues;
        }

        RecordScriptDomAccess("page.values", false);
        _coreValues = addArtificials(loadValuesWithInherited());
        return _coreValues;
    }

    private StringObjectDictionary? loadValuesWithInherited()
    {
        if (_associatedObject == null)
            return null;

        var pageId = _associatedObject.ID;
        if (pageId > 0 &&
            RenderingContext?.Shared?.TryGetPageValuesWithInherited(pageId,
                    out StringObjectDictionary? sharedValues) == true &&
            sharedValues != null)
        {
            RecordScriptDomAccess("page.values.shared", true);
            // A copy of the shared dictionary is returned because addArtificials writes computed
            // entries into it; using the shared one directly would leak those entries to other
            // pages.
            return new StringObjectDictionary(sharedValues);
        }

        RecordScriptDomAccess("page.values.shared", false);
        // On a miss, the shared store gets the page's own dictionary before any computed entries
        // are added, since addArtificials only adds them afterwards to a copy built from this one.
        var values = _associatedObject.ValuesWithInherited;
        // Pages with an ID of 0 or less are never stored in the shared cache, so unsaved pages
        // always reload their values.
        if (pageId > 0)
            RenderingContext?.Shared?.SetPageValuesWithInherited(pageId, values);
        return values == null ? null : new StringObjectDictionary(values);
    }

    private StringObjectDictionary addArtificials(StringObjectDictionary? values)
    {
        // Computed background-image entries are added only when values exist; otherwise a new
        // empty dictionary is returned, so callers never get null.
        if (values != null)
            CssBackgroundImageSelectController.CheckAddCalculated(values, _associatedObject?.WebProject,
                asset => new WebImageAssetScriptObject(RenderingContext, asset).workingCopyPath ?? string.Empty);
        return values ?? new StringObjectDictionary();
    }

    private void checkCreateAreas()
    {
        // Area names are read once from the page template; entries without a name are skipped, and
        // a missing template gives an empty array so later checks do not reload it.
        _areas ??= PageTemplateFileManager.GetPageTemplateInfo(_associatedObject)?.AreaInfos?
            .Where(ai => ai.Name != null).Select(ai => ai.Name!).ToArray() ?? [];
    }

    private static string makeNullableStringCacheKey(string? value)
    {
        // A null area name is cached under a single NUL-character key, so the ordinal dictionary
        // can hold it apart from every real area name, including the empty string.
        return value ?? "\0";
    }
    #endregion
}
