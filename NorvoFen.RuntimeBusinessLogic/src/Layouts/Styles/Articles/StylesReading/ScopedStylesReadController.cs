/*
 * Reads article styles from widget.json files in scoped widget folders. ReadAllArticleStyles walks
 * the widget folder scopes with global first. For each scope it reads every subfolder, then every
 * subfolder inside _deprecated, and fills two lists: every style read, and a unique list where a
 * later style of the same name replaces the earlier one in place. When allowCache is true, both
 * the result for each folder and the whole read are kept in the context's memory cache. If
 * widget.json is missing, the optional downloader can fetch the widget before the folder is
 * rejected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBase.Files;
using NorvoFen.RuntimeBase.Sys.Json;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.Downloading;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.StyleCompatibilityAdapters;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.StylesReading;

public sealed class ScopedStylesReadController
{
    /// <summary>
    /// Starts every cache key that doProcessWidgetFolderForArticleStyle builds for a single folder.
    /// </summary>
    public const string WidgetFileCacheKeyPrefix = "WidgetFile-3972498-";

    private readonly FolderScopeSearchContext _searchContext;
    /// <summary>
    /// When null, a folder without widget.json goes straight to the error checks, with no download
    /// attempt.
    /// </summary>
    private readonly ISingleWidgetDownloadProcessImplementer? _widgetDownloader;

    public ScopedStylesReadController(FolderScopeSearchContext searchContext,
        ISingleWidgetDownloadProcessImplementer? widgetDownloader)
    {
        _searchContext = searchContext;
        _widgetDownloader = widgetDownloader;
    }

    public ReadArticleStyleInformation ReadAllArticleStyles(bool allowDuplicates, bool allowShared,
        bool onlyGlobal = false,
        LegacyInMemoryAdapterBehavior wantRunLegacyInMemoryAdapter = LegacyInMemoryAdapterBehavior.Run,
        bool allowCache = true, ISet<string>? onlyWidgetFolderNames = null)
    {
        // Every flag except allowCache goes into the key. The name set is sorted
        // case-insensitively and joined with a bar, so its order does not change the key: a set of
        // b and A gives A|b. allowCache false skips both the lookup and the store.
        var cacheKey = MemCacheHelper.MakeKey(_searchContext.MakeKeyPreferLayout(), "ReadAllArticleStyles",
            allowDuplicates, allowShared, onlyGlobal, wantRunLegacyInMemoryAdapter,
            onlyWidgetFolderNames == null ? string.Empty : string.Join("|", onlyWidgetFolderNames.OrderBy(name => name, StringComparer.OrdinalIgnoreCase)));
        ReadArticleStyleInformation? cacheResult;
        if (allowCache)
        {
            cacheResult =
                _searchContext.CachingEnvironment?.MemCacheManager?.GetData(cacheKey) as
                    ReadArticleStyleInformation;
            if (cacheResult != null)
            {
                return cacheResult;
            }
        }

        var resultUnique = new List<ReadArticleStyle>();
        var resultAll = new List<ReadArticleStyle>();
        var searcher = new FolderScopeSearchHelper(_searchContext);
        var allWidgetFolders = searcher.GetFolders(FolderKind.Widgets, FolderSortOrder.GlobalFirst);
        foreach (var folder in allWidgetFolders.Folders)
        {
            // With onlyGlobal set, a null folder entry is skipped too, because its scope is null
            // rather than Global.
            if (!onlyGlobal || (folder?.Scope == FolderScope.Global))
            {
                var allWidgetFoldersOfLayout
                    = folder?.Folders?.SelectMany(f => f.Exists ? f.SafeGetDirectories() : [])
                      ?? [];
                coreProcessWidgetFolders(allowDuplicates, allowShared,
                    allWidgetFoldersOfLayout, folder,
                    resultUnique, resultAll, wantRunLegacyInMemoryAdapter, allowCache, onlyWidgetFolderNames);

                // The _deprecated subfolder of each search path is read as a second pass after the
                // normal folders, so in the unique list a deprecated style replaces a normal style
                // of the same name from the same scope.
                var deprecatedFolders = folder?.Folders?.Select(f => f.CombineDirectory(@"_deprecated"))
                    .Where(f => f is { Exists: true })
                    .ToList();
                if (deprecatedFolders != null && deprecatedFolders.Any())
                {
                    var files
                        = deprecatedFolders
                            .SelectMany(f => f is { Exists: true } ? f.SafeGetDirectories() : [])
                            .ToList();
                    coreProcessWidgetFolders(allowDuplicates, allowShared,
                        files, folder, resultUnique, resultAll, wantRunLegacyInMemoryAdapter, allowCache, onlyWidgetFolderNames);
                }
            }
        }

        var result = new ReadArticleStyleInformation
        {
            UniqueStyles = resultUnique.ToArray(),
            AllStyles = resultAll.ToArray()
        };

        if (allowCache)
        {
            // Folders skipped after a read error are simply absent from the stored result.
            _searchContext.CachingEnvironment?.MemCacheManager?.SetData(cacheKey, result);
        }

        return result;
    }

    /// <summary>
    /// Filters one batch of widget folders, reads each one, and merges the results into lists owned
    /// by the caller; the order of these calls decides which style wins a name clash.
    /// </summary>
    private void coreProcessWidgetFolders(bool allowDuplicates, bool allowShared,
        IEnumerable<DirectoryInfo>? widgetFolders,
        OneSearchFolderInfo? folder, IList<ReadArticleStyle> resultUnique,
        ICollection<ReadArticleStyle> resultAll,
        LegacyInMemoryAdapterBehavior wantRunLegacyInMemoryAdapter, bool allowCache,
        ISet<string>? onlyWidgetFolderNames)
    {
        // _deprecated is always excluded because it gets its own pass. _shared is excluded unless
        // allowShared is set. The name filter uses the comparer of the set that is passed in.
        var widgetFoldersFiltered =
            widgetFolders?.Where(f => (allowShared || !f.Name.EqualsNoCase(@"_shared")) &&
                                      !f.Name.EqualsNoCase(@"_deprecated") &&
                                      (onlyWidgetFolderNames == null || onlyWidgetFolderNames.Contains(f.Name)));
        if (widgetFoldersFiltered != null)
        {
            foreach (var widgetFolder in widgetFoldersFiltered)
            {
                ReadArticleStyle? result;
                try
                {
                    // A null folder entry is read as Global scope.
                    result = doProcessWidgetFolderForArticleStyle(widgetFolder,
                        folder?.Scope ?? FolderScope.Global, wantRunLegacyInMemoryAdapter, allowCache);
                }
                catch (Exception ex) when (ex is ProducerFileReadException or ProducerJsonReadException)
                {
                    LogAndTraceHelper.LogError(ex,
                        $@"Widget „{widgetFolder.FullName}“ konnte nicht geladen werden und wird für diesen Cache-Aufbau übersprungen.");
                    continue;
                }

                if (result != null)
                {
                    if (allowDuplicates)
                    {
                        resultUnique.Add(result);
                    }
                    else
                    {
                        // Names are matched without regard to case. Folders arrive global first,
                        // so a global style Teaser followed by a layout style teaser leaves only
                        // the layout one, kept at the global one's position.
                        var same
                            = resultUnique.FirstOrDefault(s => s.Style!.Name.EqualsNoCase(result.Style!.Name));
                        if (same == null)
                        {
                            resultUnique.Add(result);
                        }
                        else
                        {
                            resultUnique[resultUnique.IndexOf(same)] = result;
                        }
                    }

                    // The complete list keeps every style that was read, duplicates included, in
                    // reading order.
                    resultAll.Add(result);
                }
            }
        }
    }

    /// <summary>
    /// Loads one widget folder into a style tagged with the given scope. Returns null when the
    /// folder holds only db.widget.json, and throws when it holds no widget.json or more than one.
    /// </summary>
    private ReadArticleStyle? doProcessWidgetFolderForArticleStyle(DirectoryInfo widgetFolder,
        FolderScope scope,
        LegacyInMemoryAdapterBehavior wantRunLegacyInMemoryAdapter, bool allowCache)
    {
        var cacheKey = WidgetFileCacheKeyPrefix + MemCacheHelper.MakeKey(_searchContext.MakeKeyPreferLayout(),
            "doProcessWidgetFolderForArticleStyle",
            widgetFolder);
        ReadArticleStyle? cacheResult;
        if (allowCache)
        {
            cacheResult =
                _searchContext.CachingEnvironment?.MemCacheManager?.GetData(cacheKey) as
                    ReadArticleStyle;
            if (cacheResult != null)
            {
                return cacheResult;
            }
        }

        // Refresh updates the folder's cached state before the files are listed.
        widgetFolder.Refresh();

        var widgetFile = widgetFolder.SafeGetFiles(@"widget.json");

        // An empty listing is retried once after another refresh before any download is tried.
        if (widgetFile.Length == 0)
        {
            widgetFolder.Refresh();
            widgetFile = widgetFolder.SafeGetFiles(@"widget.json");
        }

        // After a download attempt the folder is refreshed and listed again.
        if (widgetFile.Length == 0 && _widgetDownloader != null)
        {
            _widgetDownloader.CheckDownloadWidget(_searchContext.WebProject, widgetFolder, null);
            widgetFolder.Refresh();
            widgetFile = widgetFolder.SafeGetFiles(@"widget.json");
        }

        switch (widgetFile.Length)
        {
            case 0:
                {
                    // A folder with db.widget.json but no widget.json yields null, which the
                    // caller leaves out of both lists.
                    var files = widgetFolder.SafeGetFiles(@"db.widget.json");
                    if (files.Length != 0)
                    {
                        return null;
                    }

                    throw WidgetResourceFileReader.CreateInvalidPackageException(widgetFolder,
                        @"Keine Widget-JSON-Datei „widget.json“ gefunden.");
                }
            case > 1:
                throw WidgetResourceFileReader.CreateInvalidPackageException(widgetFolder,
                    @$"Es wurden {widgetFile.Length} statt genau einer Widget-JSON-Datei „widget.json“ gefunden.");
        }

        var style = new WebArticleStyle();
        // The scope goes into loading and is also stored on the result.
        style.LoadFromJsonFile(widgetFile[0].FullName, scope, wantRunLegacyInMemoryAdapter);

        var result = new ReadArticleStyle
        {
            Style = style,
            Scope = scope
        };

        // Null results and exceptions return before this point, so they are never cached and such
        // folders are read again on every pass.
        if (allowCache)
        {
            _searchContext.CachingEnvironment?.MemCacheManager?.SetData(cacheKey, result);
        }

        return result;
    }
}
