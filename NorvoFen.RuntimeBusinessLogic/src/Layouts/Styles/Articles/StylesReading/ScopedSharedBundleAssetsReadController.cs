/*
 * Collects bundle sources declared in shared widget folders. GetSharedBundles walks the widget
 * folders of the search context with global scopes first, takes the _shared subfolder of each
 * existing folder, and loads the assets array from its assets.json file. The combined list is
 * stored in the context's memory cache under a key derived from the context, so a later hit
 * returns that same list without reading the disk. Without a cache manager the folders are scanned
 * again on every call.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBase.Sys.Json;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Assets;
using NorvoFen.RuntimeBusinessLogic.Layouts.Bundling.Rendering;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.StylesReading;

internal sealed class ScopedSharedBundleAssetsReadController
{
    private readonly FolderScopeSearchContext _searchContext;

    public ScopedSharedBundleAssetsReadController(FolderScopeSearchContext searchContext)
    {
        _searchContext = searchContext;
    }

    public IEnumerable<BundleSourceInfo> GetSharedBundles()
    {
        var cacheKey = MemCacheHelper.MakeKey(_searchContext.MakeKeyPreferLayout(), "GetSharedBundles");
        // The pattern only matches a List<BundleSourceInfo>, so a missing manager, a miss or a
        // value of another type falls through to a fresh scan.
        if (_searchContext.CachingEnvironment?.MemCacheManager?.GetData(cacheKey) is List<BundleSourceInfo> cacheResult)
        {
            return cacheResult;
        }

        var result = new List<BundleSourceInfo>();
        var searcher = new FolderScopeSearchHelper(_searchContext);
        var allWidgetFolders = searcher.GetFolders(FolderKind.Widgets, FolderSortOrder.GlobalFirst);
        foreach (var folderElement in allWidgetFolders.Folders)
        {
            if (folderElement == null)
            {
                continue;
            }

            // Folders that don't exist contribute nothing, and a null folder list counts as empty.
            foreach (var sharedFolder in folderElement.Folders?.SelectMany(f => f.Exists
                         ? f.SafeGetDirectories(@"_shared")
                         : []) ?? [])
            {
                result.AddRange(doProcessSharedFolder(sharedFolder));
            }
        }

        // An empty list is stored as well, and it still matches the type test above on the next
        // call.
        _searchContext.CachingEnvironment?.MemCacheManager?.SetData(cacheKey, result);
        return result;
    }

    private static IEnumerable<BundleSourceInfo> doProcessSharedFolder(DirectoryInfo sharedFolder)
    {
        var jsonFiles = sharedFolder.SafeGetFiles(@"assets.json");
        // A _shared folder without assets.json throws rather than giving an empty result, which
        // ends the whole scan before anything is cached.
        if (jsonFiles.Length == 0)
        {
            throw new ZpRuntimeBusinessLogicException($"Keine Assets-JSON-Datei im Ordner „{sharedFolder.FullName}“ gefunden.");
        }

        var result = new List<BundleSourceInfo>();
        // Only the first file found is read.
        var jsonFile = jsonFiles[0].CheckExists();
        var jsonText = jsonFile.ReadAllText();
        JsonReadProtector.Protect(jsonFiles[0], jsonText, () =>
        {
            var json = JObject.Parse(jsonText);
            // A missing assets property, or one that is not an array, is passed on as null,
            // together with the directory path of the JSON file.
            result.AddRange(AssetsLoader.LoadAssets(json[@"assets"] as JArray, jsonFiles[0].Directory?.FullName));
        });

        return result;
    }
}
