/*
 * Exposes one web project to layout scripts. It offers project settings, read and write access to
 * global attributes, and lookups of pages, assets, articles, containers, paragraphs and columns,
 * each wrapped in its own script object. It also builds the HTML for bundles and web fonts. Most
 * lookups store their result, including a null result, in a per-instance dictionary, and call
 * RecordScriptDomAccess with true on a hit and false on a miss, so repeated script calls during
 * rendering reach the managers only once. Image description and alt-text lookups share the same id
 * dispatch and pass their text through getFormatted, which removes editing placeholders,
 * optionally strips tags, and HTML-encodes the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Bundling.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Bundling.Rendering;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Rendering;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Usage;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental.FreewareVersionNotices;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Properties;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom
{
    /// <summary>
    /// Most members reach the project through ?. and fall back to null, an empty string or false
    /// when it is null. The bundle and asset helpers instead read RenderingContext without null
    /// checks.
    /// </summary>
    public sealed class WebProjectScriptObject : BaseScriptObject
    {
        /// <summary>
        /// Cache for getPage when the id converts to Int32. Ids with no page are stored as null, so
        /// a repeated miss returns null from the cache without asking the page manager again.
        /// </summary>
        private readonly Dictionary<int, WebPageScriptObject> _pagesByID = new();
        /// <summary>
        /// Cache for getPage with non-numeric ids. Keys are compared ordinally, so ids that differ
        /// only in case are looked up and cached separately.
        /// </summary>
        private readonly Dictionary<string, WebPageScriptObject> _pagesByObjectID = new(StringComparer.Ordinal);
        /// <summary>
        /// Image script objects keyed by the text form of the requested object ID; null results are
        /// cached as well.
        /// </summary>
        private readonly Dictionary<string, WebImageAssetScriptObject> _imagesByObjectID = new(StringComparer.Ordinal);
        /// <summary>
        /// File script objects keyed by the text form of the requested object ID; null results are
        /// cached as well.
        /// </summary>
        private readonly Dictionary<string, WebFileAssetScriptObject> _filesByObjectID = new(StringComparer.Ordinal);
        /// <summary>
        /// Article script objects keyed by the text form of the requested ID; null results are
        /// cached as well.
        /// </summary>
        private readonly Dictionary<string, WebArticleScriptObject> _articlesByObjectID = new(StringComparer.Ordinal);
        /// <summary>
        /// Keyed by the Int32 form of the argument given to getContainer.
        /// </summary>
        private readonly Dictionary<int, WebContainerScriptObject> _containersByID = new();
        /// <summary>
        /// Keyed by the Int32 form of the argument given to getParagraph.
        /// </summary>
        private readonly Dictionary<int, WebParagraphScriptObject> _paragraphsByID = new();
        /// <summary>
        /// Keyed by the Int32 form of the argument given to getColumn.
        /// </summary>
        private readonly Dictionary<int, WebParagraphColumnScriptObject> _columnsByID = new();
        /// <summary>
        /// Web font HTML keyed by the current page ID, with 0 used when no page is being rendered,
        /// so output generated without a page is shared under that one key.
        /// </summary>
        private readonly Dictionary<int, string> _webFontsHtmlByPageID = new();
        /// <summary>
        /// Web font CSS URL, cached per page ID in the same way as the HTML above.
        /// </summary>
        private readonly Dictionary<int, string> _webFontsCssUrlByPageID = new();
        /// <summary>
        /// Image descriptions keyed by input id, format and language. The same image rendered for
        /// folders with different languages therefore gets separate entries.
        /// </summary>
        private readonly Dictionary<AssetTextLookupKey, string> _imageDescriptionsByKey = new();
        /// <summary>
        /// Alt texts cached with the same key scheme as the descriptions, kept in a separate
        /// dictionary so the two kinds of text never mix.
        /// </summary>
        private readonly Dictionary<AssetTextLookupKey, string> _imageAltTextsByKey = new();
        /// <summary>
        /// May be null. Every member that reads it through ?. then yields its empty or default
        /// value.
        /// </summary>
        private readonly WebProject _associatedObject;
        /// <summary>
        /// Built on first read of webFontFamilies and then returned for every later read of this
        /// instance. It is not keyed by page.
        /// </summary>
        private StringCollectionScriptObject _webFontFamilies;
        /// <summary>
        /// Built on first read of webFontFamiliesCore and kept for the lifetime of this instance,
        /// like the field above.
        /// </summary>
        private StringCollectionScriptObject _webFontFamiliesCore;

        /// <summary>
        /// Stores its arguments without checks. A null project is tolerated by most members and
        /// surfaces only through empty results.
        /// </summary>
        internal WebProjectScriptObject(
            RenderingContext renderingContext,
            WebProject associatedObject)
            : base(renderingContext)
        {
            _associatedObject = associatedObject;
        }

        /// <summary>
        /// Gets the character set of the written text files, or "utf-8" if none is configured.
        /// </summary>
        public string charset =>
            string.IsNullOrWhiteSpace(_associatedObject?.SettingsGeneral.RawWrittenTextFileEncoding) ? "utf-8" : _associatedObject.SettingsGeneral.RawWrittenTextFileEncoding;

        /// <summary>
        /// Checks whether the active layout can contain container tags.
        /// </summary>
        public bool canContainer => _associatedObject?.GetLayout()?.Configuration?.CanContainer ?? false;

        /// <summary>
        /// Creates a Javascript accessible extra menu controller helper object.
        /// </summary>
        public WebExtraMenuControllerScriptObject extraMenu =>
            new(RenderingContext, _associatedObject);

        /// <summary>
        /// A new wrapper is created on each read; nothing is cached here.
        /// </summary>
        public WebMenuCacheScriptObject menuCache =>
            new(RenderingContext, _associatedObject);

        /// <summary>
        /// Also creates a new wrapper on every read.
        /// </summary>
        public WebProjectCacheScriptObject cache =>
            new(RenderingContext, _associatedObject);

        /// <summary>
        /// Gets the part of the path to the server project folder that is only the relative server path.
        /// </summary>
        public string serverFolder => _associatedObject?.SettingsPublishing.PublishingServer.ServerFolder;

        /// <summary>
        /// Gets the value of a configured custom global attribute, or the <paramref name="fallBack"/> argument.<br/>
        /// Global attributes are attributes that appear globally, i.e. in the whole project.<br/>
        /// In order to "fetch" or "find" the attribute, each column -> paragraph -> container -> page -> folder -> project is checked.
        /// </summary>
        /// <param name="attributeName">Name to search for.</param>
        /// <param name="fallBack">Optional value to return if no value for the attribute name is available.</param>
        /// <returns>Attribute value or optionally the fallback value.</returns>
        public object getAttribute(string attributeName, object fallBack = null)
        {
            // Reads the global attribute without throwing. The fallback is only used when no
            // attribute exists at all, not when an existing attribute has an empty value.
            var attribute = _associatedObject?.AttributeManager.GetAttributeByName(attributeName);
            // A missing attribute yields the fallback, and both paths go through GetAsRealType. A
            // fallback therefore receives the same type conversion as a stored attribute value.
            var value = WebArticleScriptObjectTypeHelper.GetAsRealType(attribute == null ? fallBack : attribute.Value);
            return value;
        }

        /// <summary>
        /// Writes the value's text form, or null, to the project's global attributes, then into the
        /// shared attributes cache with 0 as the first argument. Only after both writes does it
        /// call ClearPageValuesWithInherited. Each step is skipped when its project or shared
        /// context is null. No exception is raised in that case.
        /// </summary>
        public void setAttribute(string attributeName, object value)
        {
            _associatedObject?.AttributeManager.SetGlobalAttribute(attributeName, value?.ToString());
            RenderingContext?.Shared?.GetAttributesCache().SetAttribute(0, attributeName, value?.ToString());
            RenderingContext?.Shared?.ClearPageValuesWithInherited();
        }

        /// <summary>
        /// Resolves an asset category from a numeric ID or an object ID and wraps its image assets.
        /// The result is not cached, so each call queries the asset manager again.
        /// </summary>
        public WebImageAssetCollectionScriptObject getAlbumImages(string idOrObjectID)
        {
            var assetCategory = _associatedObject?.AssetManager.GetAssetCategoryByIDOrObjectID(idOrObjectID);

            // A null project also lands here, because the category lookup then yields null. The
            // method throws rather than returning an empty collection.
            if (assetCategory == null)
            {
                throw new ZpRuntimeBusinessLogicException(string.Format(Resources.AlbumNotFound, idOrObjectID));
            }

            // Images are fetched by the resolved category's numeric ID, whichever form the caller
            // used.
            return new WebImageAssetCollectionScriptObject(RenderingContext, _associatedObject?.AssetManager.GetImageAssetsByCategoryID(assetCategory.ID));
        }

        /// <summary>
        /// Gets the URL to the website, i.e. the home URL which will be shown
        /// when the browser is showing the start page, the start URL.
        /// </summary>
        public string url => _associatedObject?.SettingsGeneral.WwwAddress ?? string.Empty;

        /// <summary>
        /// Gets whether an RSS file shall be generated.
        /// </summary>
        public bool rss => _associatedObject?.SettingsGeneral.IsRssGenerationEnabled ?? false;

        /// <summary>
        /// Gets whether the creator text shall be shown.
        /// </summary>
        public bool showCreatorText => _associatedObject?.SettingsGeneral.NorvoFenFooterLinkVisible ?? false;

        /// <summary>
        /// Gets the creator text.
        /// </summary>
        public string creatorText =>
            FreewareVersionNoticeController.Instance.GetCreatorText(_associatedObject, RenderingContext?.Shared?.RenderingCentral?.RenderEngineContext?.FreewareVersionNotifyFetcher);

        /// <summary>
        /// Gets the relative path from one file to another file.
        /// </summary>
        /// <param name="from">Absolute source path on disk.</param>
        /// <param name="to">Absolute destination path on disk.</param>
        /// <returns>The path to get from one path to the other. Unit: Relative path.</returns>
        public string relativePathFromTo(string from, string to) =>
            _associatedObject?.PageManager.GetRelativePathFromTo(from, to);

        /// <summary>
        /// The cache is checked first, using a key built from the raw input, the format text and
        /// the current language. On a miss the input is dispatched by form: text that parses as
        /// Int32, such as "42", goes to the numeric-ID lookup; text that parses as a GUID goes to
        /// the unique-ID lookup; anything else, including null, goes to the object-ID lookup.
        /// </summary>
        public string imageDescription(string imageAssetIDOrObjectID, object format = null)
        {
            var formatAsText = format?.ToString();
            var key = makeAssetTextLookupKey(imageAssetIDOrObjectID, formatAsText);
            // Hits also cover earlier misses, whose stored value is an empty string.
            if (_imageDescriptionsByKey.TryGetValue(key, out var cachedValue))
            {
                RecordScriptDomAccess("project.imageDescription", true);
                return cachedValue;
            }

            string value;
            // A numeric string is always treated as a database ID, never as an object ID.
            if (int.TryParse(imageAssetIDOrObjectID, out int imageAssetID))
            {
                RecordScriptDomAccess("project.imageDescription", false);
                value = getImageAssetDescriptionByID(imageAssetID, formatAsText);
            }
            else
            {
                RecordScriptDomAccess("project.imageDescription", false);
                value = Guid.TryParse(imageAssetIDOrObjectID, out _) ?
                    getImageAssetDescriptionByUniqueID(imageAssetIDOrObjectID, formatAsText) :
                    getImageAssetDescriptionByObjectID(imageAssetIDOrObjectID, formatAsText);
            }

            // The value is stored even when empty, so an unknown image is not looked up again
            // under the same id, format and language.
            _imageDescriptionsByKey[key] = value;
            return value;
        }

        /// <summary>
        /// Same id dispatch and caching as imageDescription, but it reads the asset's dynamic alt
        /// text and uses its own cache.
        /// </summary>
        public string imageAltText(string imageAssetIDOrObjectID, object format = null)
        {
            var formatAsText = format?.ToString();
            var key = makeAssetTextLookupKey(imageAssetIDOrObjectID, formatAsText);
            if (_imageAltTextsByKey.TryGetValue(key, out var cachedValue))
            {
                RecordScriptDomAccess("project.imageAltText", true);
                return cachedValue;
            }

            string value;
            if (int.TryParse(imageAssetIDOrObjectID, out int imageAssetID))
            {
                RecordScriptDomAccess("project.imageAltText", false);
                value = getImageAssetAltTextByID(imageAssetID, formatAsText);
            }
            else
            {
                RecordScriptDomAccess("project.imageAltText", false);
                value = Guid.TryParse(imageAssetIDOrObjectID, out _) ?
                    getImageAssetAltTextByUniqueID(imageAssetIDOrObjectID, formatAsText) :
                    getImageAssetAltTextByObjectID(imageAssetIDOrObjectID, formatAsText);
            }

            _imageAltTextsByKey[key] = value;
            return value;
        }

        /// <summary>
        /// Ensures the output base folder path ends with a backslash. It is computed afresh on
        /// every read.
        /// </summary>
        public string outputFolder => ZspPathHelper.SetBackSlashEnd(_associatedObject?.SettingsOutput.GetOutputBaseFolder().FullName, true);

        /// <summary>
        /// Produces bundle HTML for CSS content; see bundle for the mode and context used.
        /// </summary>
        public string bundleCss() => bundle("css");

        /// <summary>
        /// Cached per current page ID. A second call while the same page renders returns the stored
        /// HTML without creating a new controller.
        /// </summary>
        public string webFonts()
        {
            var cacheKey = getCurrentPageCacheKey();
            if (_webFontsHtmlByPageID.TryGetValue(cacheKey, out var cachedValue))
            {
                RecordScriptDomAccess("project.webFonts", true);
                return cachedValue;
            }

            RecordScriptDomAccess("project.webFonts", false);
            // Both the page and the full rendering context go to the controller, so the HTML is
            // computed for the page being rendered.
            var value = new WebFontsRenderUrlController(_associatedObject).CreateWebFontsHtmlCode(RenderingContext?.Page, RenderingContext);
            _webFontsHtmlByPageID[cacheKey] = value;
            return value;
        }

        /// <summary>
        /// Same per-page caching as webFonts, but it stores the CSS URL from CreateWebFontsCssUrl.
        /// </summary>
        public string webFontsCssUrl()
        {
            var cacheKey = getCurrentPageCacheKey();
            if (_webFontsCssUrlByPageID.TryGetValue(cacheKey, out var cachedValue))
            {
                RecordScriptDomAccess("project.webFontsCssUrl", true);
                return cachedValue;
            }

            RecordScriptDomAccess("project.webFontsCssUrl", false);
            var value = new WebFontsRenderUrlController(_associatedObject).CreateWebFontsCssUrl(RenderingContext?.Page, RenderingContext);
            _webFontsCssUrlByPageID[cacheKey] = value;
            return value;
        }

        /// <summary>
        /// Gets the web font names that will potentially be used in this page.
        /// </summary>
        public StringCollectionScriptObject webFontFamilies
        {
            // Combines the fonts from the actually-used and temporary-used controllers with Union.
            // Union drops fonts that the font type's equality treats as equal, then projects each
            // font to its Family. The result is cached for the instance.
            get
            {
                if (_webFontFamilies != null)
                {
                    RecordScriptDomAccess("project.webFontFamilies", true);
                    return _webFontFamilies;
                }

                RecordScriptDomAccess("project.webFontFamilies", false);
                var webFonts = new ActuallyUsedFontsController(_associatedObject)
                    .GetAllWebFontsThatNeedToBeIncluded()
                    .Union(new TemporaryUsedFontsController(_associatedObject)
                        .GetAllWebFontsThatNeedToBeIncluded());
                // The projected sequence is passed to the collection without ToArray, unlike
                // webFontFamiliesCore. When it is enumerated depends on
                // StringCollectionScriptObject.
                _webFontFamilies = new StringCollectionScriptObject(webFonts.Select(font => font.Family));
                return _webFontFamilies;
            }
        }

        /// <summary>
        /// Gets the web font names that will potentially be used in this page, but with the variant (weight and italic) part stripped.
        /// </summary>
        public object webFontFamiliesCore
        {
            // Same font union as webFontFamilies, but each family goes through
            // FontsDetector.CheckExtractWebFontFamily, and the sequence is materialised with
            // ToArray before wrapping. The property is typed object, yet always returns the cached
            // collection.
            get
            {
                if (_webFontFamiliesCore != null)
                {
                    RecordScriptDomAccess("project.webFontFamiliesCore", true);
                    return _webFontFamiliesCore;
                }

                RecordScriptDomAccess("project.webFontFamiliesCore", false);
                var webFontFamiliesCore = new ActuallyUsedFontsController(_associatedObject)
                    .GetAllWebFontsThatNeedToBeIncluded()
                    .Union(new TemporaryUsedFontsController(_associatedObject)
                        .GetAllWebFontsThatNeedToBeIncluded())
                    .Select(font => FontsDetector.CheckExtractWebFontFamily(font.Family))
                    .ToArray();
                _webFontFamiliesCore = new StringCollectionScriptObject(webFontFamiliesCore);
                return _webFontFamiliesCore;
            }
        }

        /// <summary>
        /// Produces bundle HTML for JavaScript content.
        /// </summary>
        public string bundleJs() => bundle("js");

        /// <summary>
        /// Converts the "css" or "js" text with ContentModeHelper and asks for Bundle mode for the
        /// current page and output flavor. The result is not cached, and RenderingContext with its
        /// Shared and RenderingCentral parts must be non-null.
        /// </summary>
        private string bundle(string contentMode)
        {
            return new BundleRenderUrlController(RenderingContext.Shared.RenderingCentral.FolderScopeSearchContext)
                .CreateBundleHtmlCode(BundleMode.Bundle, ContentModeHelper.Convert(contentMode), RenderingContext.Page, RenderingContext.CurrentlyRenderedOutputFlavor);
        }

        /// <summary>
        /// Asset-copy HTML for CSS; see assets.
        /// </summary>
        public string assetsCss() => assets("css");

        public string assetsJs() => assets("js");

        /// <summary>
        /// Creates/returns the URL to the copied asset files dealed with in bundles.
        /// </summary>
        private string assets(string contentMode)
        {
            // Same call as bundle, but with BundleMode.Copy, so it yields the HTML for copied
            // asset files rather than the bundle itself.
            return new BundleRenderUrlController(RenderingContext.Shared.RenderingCentral.FolderScopeSearchContext)
                .CreateBundleHtmlCode(BundleMode.Copy, ContentModeHelper.Convert(contentMode), RenderingContext.Page, RenderingContext.CurrentlyRenderedOutputFlavor);
        }

        /// <summary>
        /// ConvertHelper.IsInt32 chooses the path. An Int32 id such as 7 goes to GetPageByID and
        /// _pagesByID. Any other value is turned into text and goes to GetPageByObjectIDLazy and
        /// _pagesByObjectID.
        /// </summary>
        public WebPageScriptObject getPage(object id)
        {
            if (ConvertHelper.IsInt32(id))
            {
                var pageID = ConvertHelper.ToInt32(id);
                if (_pagesByID.TryGetValue(pageID, out var cached))
                {
                    RecordScriptDomAccess("project.getPage.id", true);
                    return cached;
                }

                RecordScriptDomAccess("project.getPage.id", false);
                var page = _associatedObject?.PageManager.GetPageByID(pageID);
                // A missing page is cached as null, so later calls with the same id return null
                // straight from the cache.
                var result = page == null ? null : new WebPageScriptObject(RenderingContext, page);
                _pagesByID[pageID] = result;
                return result;
            }
            else
            {
                // makeLookupKey turns a null or unconvertible value into an empty string. That
                // value then shares a single cache entry.
                var objectID = makeLookupKey(id);
                if (_pagesByObjectID.TryGetValue(objectID, out var cached))
                {
                    RecordScriptDomAccess("project.getPage.objectID", true);
                    return cached;
                }

                RecordScriptDomAccess("project.getPage.objectID", false);
                // The object-ID path uses the lazy lookup, while the numeric path uses the plain
                // GetPageByID.
                var page = _associatedObject?.PageManager.GetPageByObjectIDLazy(objectID);
                var result = page == null ? null : new WebPageScriptObject(RenderingContext, page);
                _pagesByObjectID[objectID] = result;
                return result;
            }
        }

        /// <summary>
        /// Gets an image asset that has the object ID that is given in the method argument.
        /// </summary>
        public WebImageAssetScriptObject getImage(object objectID)
        {
            // The object ID is normalised to text first, so script values of different types that
            // convert to the same text hit the same entry.
            var objectIdText = makeLookupKey(objectID);
            if (_imagesByObjectID.TryGetValue(objectIdText, out var cached))
            {
                RecordScriptDomAccess("project.getImage", true);
                return cached;
            }

            RecordScriptDomAccess("project.getImage", false);
            var image = _associatedObject?.AssetManager.GetImageAssetByObjectIDLazy(objectIdText);
            var result = image == null ? null : new WebImageAssetScriptObject(RenderingContext, image);
            _imagesByObjectID[objectIdText] = result;
            return result;
        }

        /// <summary>
        /// Gets a file asset that has the object ID that is given in the method argument.
        /// </summary>
        public WebFileAssetScriptObject getFile(object objectID)
        {
            // File lookup follows the same normalise, check-cache, lazy-load and store pattern as
            // getImage.
            var objectIdText = makeLookupKey(objectID);
            if (_filesByObjectID.TryGetValue(objectIdText, out var cached))
            {
                RecordScriptDomAccess("project.getFile", true);
                return cached;
            }

            RecordScriptDomAccess("project.getFile", false);
            var file = _associatedObject?.AssetManager.GetFileAssetByObjectIDLazy(objectIdText);
            var result = file == null ? null : new WebFileAssetScriptObject(RenderingContext, file);
            _filesByObjectID[objectIdText] = result;
            return result;
        }

        /// <summary>
        /// Gets an article that has the object ID that is given in the method argument.
        /// </summary>
        public WebArticleScriptObject getArticle(object objectID)
        {
            // Article lookup follows the same pattern; the text key is passed to
            // GetArticleByIDLazy.
            var objectIdText = makeLookupKey(objectID);
            if (_articlesByObjectID.TryGetValue(objectIdText, out var cached))
            {
                RecordScriptDomAccess("project.getArticle", true);
                return cached;
            }

            RecordScriptDomAccess("project.getArticle", false);
            var article = _associatedObject?.ArticleManager.GetArticleByIDLazy(objectIdText);
            var result = article == null ? null : new WebArticleScriptObject(RenderingContext, article);
            _articlesByObjectID[objectIdText] = result;
            return result;
        }

        /// <summary>
        /// Gets a container by its ID.
        /// </summary>
        public WebContainerScriptObject getContainer(object id)
        {
            // There is no IsInt32 test here, unlike getPage. Every argument goes through
            // ConvertHelper.ToInt32, and what happens with an unconvertible value depends on that
            // helper.
            var containerID = ConvertHelper.ToInt32(id);
            if (_containersByID.TryGetValue(containerID, out var cached))
            {
                RecordScriptDomAccess("project.getContainer", true);
                return cached;
            }

            RecordScriptDomAccess("project.getContainer", false);
            var container = _associatedObject?.ContainerManager.GetContainerByID(containerID);
            var result = container == null ? null : new WebContainerScriptObject(RenderingContext, container);
            _containersByID[containerID] = result;
            return result;
        }

        /// <summary>
        /// Gets a paragraph by its ID.
        /// </summary>
        public WebParagraphScriptObject getParagraph(object id)
        {
            // Paragraph lookup follows the same convert, cache and wrap pattern as getContainer.
            var paragraphID = ConvertHelper.ToInt32(id);
            if (_paragraphsByID.TryGetValue(paragraphID, out var cached))
            {
                RecordScriptDomAccess("project.getParagraph", true);
                return cached;
            }

            RecordScriptDomAccess("project.getParagraph", false);
            var paragraph = _associatedObject?.ParagraphManager.GetParagraphByID(paragraphID);
            var result = paragraph == null ? null : new WebParagraphScriptObject(RenderingContext, paragraph);
            _paragraphsByID[paragraphID] = result;
            return result;
        }

        /// <summary>
        /// Gets a container column by its ID.
        /// </summary>
        public WebParagraphColumnScriptObject getColumn(object id)
        {
            // Column lookup follows the same pattern, using ParagraphColumnManager.
            var columnID = ConvertHelper.ToInt32(id);
            if (_columnsByID.TryGetValue(columnID, out var cached))
            {
                RecordScriptDomAccess("project.getColumn", true);
                return cached;
            }

            RecordScriptDomAccess("project.getColumn", false);
            var column = _associatedObject?.ParagraphColumnManager.GetParagraphColumnByID(columnID);
            var result = column == null ? null : new WebParagraphColumnScriptObject(RenderingContext, column);
            _columnsByID[columnID] = result;
            return result;
        }

        /// <summary>
        /// Not cached; each call queries articles by style name and wraps them in a new collection.
        /// </summary>
        public WebArticleCollectionScriptObject getArticlesWithStyle(string styleName) =>
            new(RenderingContext, _associatedObject?.ArticleManager.GetArticlesByArticleStyleName(styleName));

        /// <summary>
        /// Gets all project folders.
        /// </summary>
        public WebProjectFolderCollectionScriptObject projectFolders =>
            new(RenderingContext, _associatedObject?.PageManager.GetAllProjectFolders(PageActiveMode.All, PageVisibleMode.All));

        /// <summary>
        /// Only the numeric-ID lookup passes DataCacheUsage.DontUse; the unique-ID and object-ID
        /// variants below call the manager without that argument. A missing asset yields an empty
        /// string, which the caller then caches.
        /// </summary>
        private string getImageAssetDescriptionByID(int imageAssetID, string format)
        {
            var imageAsset = _associatedObject?.AssetManager.GetImageAssetByID(imageAssetID, DataCacheUsage.DontUse);
            if (imageAsset != null)
            {
                return getFormatted(getDescriptionIntelligent(imageAsset), format);
            }

            return string.Empty;
        }

        /// <summary>
        /// Unique-ID path, used when the input parses as a GUID; it returns an empty string when
        /// nothing is found.
        /// </summary>
        private string getImageAssetDescriptionByUniqueID(string imageAssetUniqueID, string format)
        {
            var imageAsset = _associatedObject?.AssetManager.GetImageAssetByUniqueID(imageAssetUniqueID);
            if (imageAsset != null)
            {
                return getFormatted(getDescriptionIntelligent(imageAsset), format);
            }

            return string.Empty;
        }

        /// <summary>
        /// Fallback path for any input that is neither Int32 nor GUID.
        /// </summary>
        private string getImageAssetDescriptionByObjectID(string imageAssetObjectID, string format)
        {
            var imageAsset = _associatedObject?.AssetManager.GetImageAssetByObjectID(imageAssetObjectID);
            if (imageAsset != null)
            {
                return getFormatted(getDescriptionIntelligent(imageAsset), format);
            }

            return string.Empty;
        }

        /// <summary>
        /// Mirrors the description lookup by numeric ID, including DontUse, but reads the alt text.
        /// </summary>
        private string getImageAssetAltTextByID(int imageAssetID, string format)
        {
            var imageAsset = _associatedObject?.AssetManager.GetImageAssetByID(imageAssetID, DataCacheUsage.DontUse);
            if (imageAsset != null)
            {
                return getFormatted(getAltTextIntelligent(imageAsset), format);
            }

            return string.Empty;
        }

        /// <summary>
        /// Alt-text counterpart of the unique-ID description lookup.
        /// </summary>
        private string getImageAssetAltTextByUniqueID(string imageAssetUniqueID, string format)
        {
            var imageAsset = _associatedObject?.AssetManager.GetImageAssetByUniqueID(imageAssetUniqueID);
            if (imageAsset != null)
            {
                return getFormatted(getAltTextIntelligent(imageAsset), format);
            }

            return string.Empty;
        }

        /// <summary>
        /// Alt-text counterpart of the object-ID description lookup.
        /// </summary>
        private string getImageAssetAltTextByObjectID(string imageAssetObjectID, string format)
        {
            var imageAsset = _associatedObject?.AssetManager.GetImageAssetByObjectID(imageAssetObjectID);
            if (imageAsset != null)
            {
                return getFormatted(getAltTextIntelligent(imageAsset), format);
            }

            return string.Empty;
        }

        /// <summary>
        /// Passes the current folder's two-letter language to the asset. That language may be null
        /// when no page can be found.
        /// </summary>
        private string getDescriptionIntelligent(WebImageAsset asset)
        {
            var language2 = getLanguage2Intelligent();
            return asset.GetDynamicDescription(language2);
        }

        /// <summary>
        /// Same language resolution as getDescriptionIntelligent, but it reads the dynamic alt
        /// text.
        /// </summary>
        private string getAltTextIntelligent(WebImageAsset asset)
        {
            var language2 = getLanguage2Intelligent();
            return asset.GetDynamicAltText(language2);
        }

        private string getLanguage2Intelligent()
        {
            // Uses the page being rendered and, when there is none, the page of the article being
            // rendered. The language then comes from that page's project folder.
            var page = RenderingContext?.Page ?? RenderingContext.Article?.Page;
            return page?.ProjectFolder?.Language2;
        }

        /// <summary>
        /// Null and unconvertible values become an empty string, so they never reach the
        /// dictionaries as null keys.
        /// </summary>
        private static string makeLookupKey(object value) => ConvertHelper.ToString(value) ?? string.Empty;

        /// <summary>
        /// Falls back to 0 when no page is being rendered, so all such calls share one cache slot.
        /// </summary>
        private int getCurrentPageCacheKey() => RenderingContext?.Page?.ID ?? 0;

        /// <summary>
        /// Nulls become empty strings so the key always compares by value. Including the language
        /// is what keeps descriptions for different folder languages apart.
        /// </summary>
        private AssetTextLookupKey makeAssetTextLookupKey(string imageAssetIDOrObjectID, string format) =>
            new(
                imageAssetIDOrObjectID ?? string.Empty,
                format ?? string.Empty,
                getLanguage2Intelligent() ?? string.Empty);

        /// <summary>
        /// strips eventually: <NorvoFenUserEditSpaceInplaceCreate ...>, <NorvoFenEditSpaceOutsideTable...>, <NorvoFenEditSpaceInsideTable...>
        /// </summary>
        public static string getFormatted(string text, string format)
        {
            // Null or empty text is returned as is, without encoding, so null stays null.
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            // Strip/remove placeholders that we have inserted in PlaceholderManager.FixupSavedEditSpaceContent(...).
            text = PreviewManager.RemoveInlineEditingPlaceholders(LayoutPreviewManager.RemoveLayoutEditingPlaceholders(true, text, false), false);

            // After placeholder removal, the format decides between the text as is and the
            // tag-stripped text.
            string result;
            // An absent or empty format keeps the markup, which is then encoded below.
            if (string.IsNullOrEmpty(format))
            {
                result = text;
            }
            else
            {
                // Compared without regard to case, so "Plain" and "PLAIN" also strip tags.
                if (format.EqualsNoCase("plain"))
                {
                    // For example, "<b>Hi</b>" with format "plain" becomes "Hi" before encoding,
                    // whereas with no format the tags survive and are encoded.
                    result = text.StripHtmlTags();
                }
                else
                {
                    // Something unknown.
                    result = text;
                }
            }

            // Every non-empty result is HTML-encoded, including the unknown-format case.
            return PathHelper.HtmlEncode(result);
        }

        /// <summary>
        /// As a record struct it compares by all three fields, which lets it act as a dictionary
        /// key for the asset text caches.
        /// </summary>
        private readonly record struct AssetTextLookupKey(string ImageAssetIDOrObjectID, string Format, string Language);
    }
}
