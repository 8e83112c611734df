/*
 * Resolves a relative asset path to an existing file for a layout and stops at the first match. It
 * searches the controller's base folder first, then the layout's own assets folder, then the
 * assets folders of the layout's injected folders in local-first order. Each hit is stored in the
 * search context's memory cache, when one is available, under a key built from the layout folder,
 * the base folder and the relative path.
 */
using System;
using System.IO;
using System.Linq;
using ZetaShortPaths;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Assets
{
    /// <summary>
    ///   Controls the reading of assets
    /// </summary>
    internal sealed class ScopedAssetsReadController
    {
        #region Fields

        /// <summary>
        /// This folder is searched first and is part of the cache key, so two controllers with
        /// different base folders never share a cached result.
        /// </summary>
        private DirectoryInfo _baseFolderPath;
        /// <summary>
        /// Supplies the layout, the optional caching environment and the scope used to find
        /// injected layouts.
        /// </summary>
        private FolderScopeSearchContext _searchContext;

        #endregion

        #region Construtors

        public ScopedAssetsReadController(DirectoryInfo baseFolderPath, FolderScopeSearchContext searchContext)
        {
            _baseFolderPath = baseFolderPath;
            _searchContext = searchContext;
        }

        #endregion

        #region Methods

        /// <summary>
        ///   Locates the specified asset
        /// </summary>
        /// <param name="includeRelativeFilePath">Relative file path of the file to be included</param>
        /// <param name="throwIfNotFound">Throws exception if file is not found</param>
        /// <returns>The file if found, <c>null</c> if not found</returns>
        /// <exception cref="Exception">Throws exception if file is not found and <paramref name="throwIfNotFound"/> is <c>TRUE</c></exception>
        public FileInfo LocateAsset(string includeRelativeFilePath, bool throwIfNotFound = true)
        {
            if (string.IsNullOrEmpty(includeRelativeFilePath))
            {
                throw new ArgumentNullException("includeRelativeFilePath");
            }

            // Slashes are normalised before the key is built, so "img/a.png" and "img\a.png" share
            // one cache entry and one lookup.
            includeRelativeFilePath = ZetaShortPaths.ZspPathHelper.ConvertForwardSlashsToBackSlashs(includeRelativeFilePath);

            var layout = _searchContext.Layout;

            if (layout == null)
            {
                throw new NullReferenceException("layout");
            }

            // Both the layout's base folder and this controller's base folder are in the key,
            // because the same relative path can resolve differently in each.
            var ck = NorvoFen.RuntimeBase.Caching.MemCacheHelper.MakeKey("LocateAsset"
                                                                              , layout.BaseFolderPath
                                                                              , _baseFolderPath.FullName
                                                                              , includeRelativeFilePath);

            // The as-cast gives null both for a miss and for a stored null, so a path cached as
            // not found at the end is searched again on the next call.
            var cachedFile = _searchContext.CachingEnvironment?.MemCacheManager.GetData(ck) as FileInfo;
            if (cachedFile != null)
            {
                return cachedFile;
            }

            // look into base folder path of layout
            var filePath = _baseFolderPath.CombineFile(includeRelativeFilePath);

            if (filePath.Exists)
            {
                cachedFile = filePath;
                _searchContext.CachingEnvironment?.MemCacheManager.SetData(ck, cachedFile);
                return cachedFile;
            }

            // look in common Assets folder path ...
            filePath = layout.AssetsFolderPath.CombineFile(includeRelativeFilePath);

            if (filePath.Exists)
            {
                cachedFile = filePath;
                _searchContext.CachingEnvironment?.MemCacheManager.SetData(ck, cachedFile);
                return cachedFile;
            }

            // look into injected folder paths of layout ...
            foreach (var folder in new FolderScopeSearchHelper(_searchContext.Clone().Set(layout))
                                       .GetFolders(FolderKind.InjectedLayout, FolderSortOrder.LocalFirst).Folders
                                       .SelectMany(f => f.Folders))
            {
                // Each injected folder is wrapped as a layout only to reach its AssetsFolderPath.
                // The folders come from a cloned context set to this layout, so the controller's
                // own context is left unchanged.
                var injectedLayout = new Core.Layout(folder);
                filePath = injectedLayout.AssetsFolderPath.CombineFile(includeRelativeFilePath);
                if (filePath.Exists)
                {
                    cachedFile = filePath;
                    _searchContext.CachingEnvironment?.MemCacheManager.SetData(ck, cachedFile);
                    return cachedFile;
                }
            }

            // The relative path is also placed in the exception's Data for diagnostics.
            if (throwIfNotFound)
            {
                throw new ZpRuntimeBusinessLogicException("Include-Datei „" + includeRelativeFilePath + "“ ist nicht vorhanden.")
                {
                    Data =
                    {
                        { "Relative file path", includeRelativeFilePath }
                    }
                };
            }

            // This is reached only when throwIfNotFound is false. It records the miss and returns
            // null.
            _searchContext.CachingEnvironment?.MemCacheManager.SetData(ck, null);

            return null;
        }

        #endregion
    }
}
