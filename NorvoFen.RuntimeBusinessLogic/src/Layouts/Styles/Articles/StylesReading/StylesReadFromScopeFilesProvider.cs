/*
 * Looks up a project's article styles through a ScopedStylesReadController built over the search
 * context and widget downloader that Initialize stores. Initialize must run first, because every
 * lookup throws while the search context is null. The lookups by name, editor type and
 * selectability read the styles again on each call. GetAllArticleStyles and
 * GetArticleStylesByNames share a lock and keep their results in the context's memory cache, keyed
 * by project folder, layout key, method name and options. GetAllArticleStyleNames goes through the
 * cached full list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.Downloading;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.StyleCompatibilityAdapters;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.StylesReading;

internal sealed class StylesReadFromScopeFilesProvider
{
    private FolderScopeSearchContext _searchContext = null;
    private ISingleWidgetDownloadProcessImplementer _widgetDownloader = null;

    /// <summary>
    /// Stores both values without checking them and returns this for chaining. A null search
    /// context only shows up later, as the exception thrown by the lookups.
    /// </summary>
    public StylesReadFromScopeFilesProvider Initialize(FolderScopeSearchContext searchContext, ISingleWidgetDownloadProcessImplementer widgetDownloader)
    {
        _searchContext = searchContext;
        _widgetDownloader = widgetDownloader;
        return this;
    }

    public WebArticleStyle GetArticleStyleByName(string name)
    {
        // A blank name returns null without reading any styles.
        if (string.IsNullOrWhiteSpace(name))
            return null;

        var scopedController = new ScopedStylesReadController(_searchContext
            ?? throw new Exception("Suchkontext ist NULL."),
            _widgetDownloader);
        // The set limits the read to widget folders with this name, compared ignoring case.
        var dict = scopedController.ReadAllArticleStyles(false, false, false, LegacyInMemoryAdapterBehavior.Run, true, onlyWidgetFolderNames: new HashSet<string>([name], StringComparer.OrdinalIgnoreCase))
            .UniqueStyles;
        if (dict is null)
            return null;

        // The result is matched again by style name ignoring case; it returns the first match, or
        // null if none.
        var editorType = dict.FirstOrDefault(s => s.Style.Name.EqualsNoCase(name))?.Style;
        return editorType;
    }

    public WebArticleStyle GetArticleStyleByMetaInfo(ArticleEditorType editorType)
    {
        var scopedController = new ScopedStylesReadController(_searchContext
            ?? throw new Exception("Suchkontext ist NULL."),
            _widgetDownloader);
        // Reads all styles uncached on each call; the first style whose EditorType equals the
        // argument wins.
        var uniqueStyles = scopedController.ReadAllArticleStyles(false, false, false, LegacyInMemoryAdapterBehavior.Run).UniqueStyles;
        var style = uniqueStyles?.FirstOrDefault(s => s.Style.EditorType == editorType);
        if (style is null)
            return null;

        return style.Style;
    }

    public bool IsArticleStyleUserSelectable(string styleName)
    {
        var scopedController = new ScopedStylesReadController(_searchContext
            ?? throw new Exception("Suchkontext ist NULL."),
            _widgetDownloader);
        var uniqueStyles = scopedController.ReadAllArticleStyles(false, false, false, LegacyInMemoryAdapterBehavior.Run).UniqueStyles;
        if (uniqueStyles is null)
            return false;

        // The name comparison ignores case. The method returns false when no unique styles were
        // read.
        return uniqueStyles.Any(s =>
            s.Style.Name.EqualsNoCase(styleName)
        );
    }

    public string[] GetAllArticleStyleNames(bool allowDuplicates)
    {
        // Entries come from the cached list, and a null style gives a null name.
        return GetAllArticleStyles(allowDuplicates)
            .Select(s => s?.Name)
            .ToArray();
    }


    /// <summary>
    /// Held by both cached lookups so that the cache check and the cache fill are not interleaved
    /// between threads using this instance.
    /// </summary>
    private readonly System.Threading.Lock _thisLock = new();

    /// <summary>
    /// Liefert alle Styles im Projekt. Hierarchie-Berücksichtigung.
    /// </summary>
    public IEnumerable<WebArticleStyle> GetAllArticleStyles(bool allowDuplicates = false, LegacyInMemoryAdapterBehavior wantRunLegacyInMemoryAdapter = LegacyInMemoryAdapterBehavior.Run)
    {
        lock (_thisLock) // make thread-safe
        {
            // The key holds project folder, layout, adapter behavior and allowDuplicates, so lists
            // cached with different settings are kept apart.
            var cacheKey = MemCacheHelper.MakeKey(
                (_searchContext ?? throw new Exception("Suchkontext ist NULL.")).WebProject?.BaseFolderPath,
                _searchContext.MakeKeyPreferLayout(),
                "GetAllArticleStyles",
                wantRunLegacyInMemoryAdapter,
                allowDuplicates
                );
            // On a miss the styles are read and the result is stored, including an empty result.
            var res1 = _searchContext.CachingEnvironment?.MemCacheManager?.GetData(cacheKey) as IEnumerable<WebArticleStyle>;
            if (res1 is not null)
                return res1;
            
            var scopedController = new ScopedStylesReadController(_searchContext, _widgetDownloader);
            var uniqueStyles = scopedController.ReadAllArticleStyles(allowDuplicates, false, false, wantRunLegacyInMemoryAdapter).UniqueStyles;
            // The cached value is the Select query itself, so each enumeration projects
            // uniqueStyles again. It is an empty array when nothing was read.
            IEnumerable<WebArticleStyle> res = uniqueStyles?.Select(s => s.Style) ?? Array.Empty<WebArticleStyle>();

            _searchContext.CachingEnvironment?.MemCacheManager?.SetData(cacheKey, res);
                
            return res;
        }
    }


    public IEnumerable<WebArticleStyle> GetArticleStylesByNames(IEnumerable<string> names, LegacyInMemoryAdapterBehavior wantRunLegacyInMemoryAdapter = LegacyInMemoryAdapterBehavior.Run)
    {
        // Blank names are dropped, and names that differ only in case collapse into one entry. An
        // empty set returns an empty result before the lock is taken.
        var onlyStylesWithTheseNames = names.Where(name => !string.IsNullOrWhiteSpace(name))
            .ToHashSet(StringComparer.OrdinalIgnoreCase);
        if (onlyStylesWithTheseNames.Count <= 0)
            return [];

        lock (_thisLock) // make thread-safe
        {
            // Sorting the names makes the key independent of input order; for example, ["b","a"]
            // and ["a","b"] both give "a|b".
            var cacheKey = MemCacheHelper.MakeKey(
                (_searchContext ?? throw new Exception("Suchkontext ist NULL.")).WebProject?.BaseFolderPath,
                _searchContext.MakeKeyPreferLayout(),
                "GetArticleStylesByNames",
                wantRunLegacyInMemoryAdapter,
                string.Join("|",
                    onlyStylesWithTheseNames.OrderBy(name => name, StringComparer.OrdinalIgnoreCase)
                )
            );
            // The cast to an array matches the array stored below.
            var res1 = _searchContext.CachingEnvironment?.MemCacheManager?.GetData(cacheKey) as WebArticleStyle[];
            if (res1 is not null)
                return res1;
            
            var scopedController = new ScopedStylesReadController(_searchContext, _widgetDownloader);
            // The read is limited to folders named in the set.
            var uniqueStyles = scopedController.ReadAllArticleStyles(false, false, false, wantRunLegacyInMemoryAdapter, true, onlyStylesWithTheseNames).UniqueStyles;
            WebArticleStyle[] res = uniqueStyles?.Select(s => s.Style).ToArray() ?? [];

            _searchContext.CachingEnvironment?.MemCacheManager?.SetData(cacheKey, res);
            return res;
        }
    }
}
