/*
 * Finds every article group on disk for a search context and returns them both deduplicated by
 * name and in full. ReadAllArticleGroups walks the ArticleGroups folders with global scope first.
 * Every subfolder of those folders is treated as one group and read from its articlegroup.json.
 * Both the whole result and each single group are kept in the memory cache of the search context
 * when one is present. The whole result's key depends on the context and the three filter flags;
 * single-group keys start with ArticleGroupFileCacheKeyPrefix.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JetBrains.Annotations;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Grouping.ExportImport;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Grouping.Reading
{
    public sealed class ScopedArticleGroupsReadController
    {
        private FolderScopeSearchContext _searchContext;

        public const string ArticleGroupFileCacheKeyPrefix = "ArticleGroupFile-0383727-";

        public ScopedArticleGroupsReadController([NotNull] FolderScopeSearchContext searchContext)
        {
            _searchContext = searchContext;
        }

        [NotNull]
        public ReadArticleGroupInformation ReadAllArticleGroups(bool allowDuplicates, bool allowShared, bool onlyGlobal = false, bool allowCache = true)
        {
            // allowCache is not part of the key. With allowCache false, this level is neither read
            // nor stored, but single groups still come from and go to the cache in
            // doProcessArticleGroupFolderForArticleGroup.
            var cacheKey = MemCacheHelper.MakeKey(_searchContext.MakeKeyPreferLayout(), "ReadAllArticleGroups", allowDuplicates, allowShared, onlyGlobal);
            if (allowCache)
            {
                if (_searchContext.CachingEnvironment?.MemCacheManager?.GetData(cacheKey) is ReadArticleGroupInformation memCacheResult)
                    return memCacheResult;
            }

            var uniqueArticleGroups = new List<ReadArticleGroup>();
            var allArticleGroups = new List<ReadArticleGroup>();
            var searchHelper = new FolderScopeSearchHelper(_searchContext);

            foreach (var folder in searchHelper.GetFolders(FolderKind.ArticleGroups, FolderSortOrder.GlobalFirst).Folders)
            {
                // With onlyGlobal, folders of any other scope are skipped.
                if (!onlyGlobal || folder is {Scope: FolderScope.Global})
                {
                    // Search folders that do not exist contribute no subfolders instead of
                    // failing.
                    var articleGroupFolders = folder?.Folders?.SelectMany(f => f.Exists ? f.SafeGetDirectories() : []);
                    coreProcessArticleGroupFolders(allowDuplicates, allowShared, articleGroupFolders, folder, uniqueArticleGroups, allArticleGroups);
                }
            }

            var result = new ReadArticleGroupInformation()
            {
                UniqueArticleGroups = uniqueArticleGroups.ToArray(),
                AllArticleGroups = allArticleGroups.ToArray(),
            };

            if (allowCache)
                _searchContext.CachingEnvironment?.MemCacheManager?.SetData(cacheKey, result);

            return result;
        }

        private void coreProcessArticleGroupFolders(bool allowDuplicates,
            bool allowShared,
            IEnumerable<DirectoryInfo> articleGroupFolders,
            OneSearchFolderInfo folder,
            IList<ReadArticleGroup> resultUnique,
            ICollection<ReadArticleGroup> resultAll)
        {
            // "_deprecated" folders are always skipped, and "_shared" folders are skipped unless
            // allowShared is set; both names are matched without regard to case.
            var afs = articleGroupFolders?.Where(f => allowShared || !f.Name.EqualsNoCase("_shared"))
                .Where(f => !f.Name.EqualsNoCase("_deprecated"));
            if (afs == null)
                return;

            foreach (var articleGroupFolder in afs)
            {
                var articleGroup = doProcessArticleGroupFolderForArticleGroup(articleGroupFolder, folder?.Scope ?? FolderScope.Global);
                if (articleGroup != null)
                {
                    if (allowDuplicates)
                    {
                        resultUnique.Add(articleGroup);
                    }
                    else
                    {
                        // Names are compared without regard to case. Say the global folder has
                        // "Teaser" and a later folder has "teaser": the later one takes the
                        // earlier one's slot, so position stays, but content comes from the later
                        // scope.
                        var same = resultUnique.FirstOrDefault(s => s.ArticleGroup.Name.EqualsNoCase(articleGroup.ArticleGroup.Name));
                        if (same == null)
                        {
                            resultUnique.Add(articleGroup);
                        }
                        else
                        {
                            resultUnique[resultUnique.IndexOf(same)] = articleGroup;
                        }
                    }

                    // resultAll keeps every group read, whether it replaced another or not. With
                    // allowDuplicates, the unique list matches it.
                    resultAll.Add(articleGroup);
                }
            }
        }

        /// <summary>
        /// Returns null for a folder that has a db.widget.json but no articlegroup.json, and the
        /// caller then skips it. Throws if both files are missing or more than one
        /// articlegroup.json matches. Such an exception ends the whole ReadAllArticleGroups call
        /// before anything is cached.
        /// </summary>
        private ReadArticleGroup doProcessArticleGroupFolderForArticleGroup(DirectoryInfo articleGroupFolder, FolderScope scope)
        {
            var cacheKey = ArticleGroupFileCacheKeyPrefix + MemCacheHelper.MakeKey(_searchContext.MakeKeyPreferLayout(), "doProcessArticleGroupFolderForArticleGroup", articleGroupFolder);
            // A cached group is returned without touching the disk.
            if (_searchContext.CachingEnvironment?.MemCacheManager?.GetData(cacheKey) is ReadArticleGroup memCacheResult)
                return memCacheResult;

            var jsonFiles = articleGroupFolder.SafeGetFiles("articlegroup.json");
            switch (jsonFiles.Length)
            {
                case 0:
                {
                    var articleGroupFileIsMissing = articleGroupFolder.SafeGetFiles("db.widget.json").Length == 0;
                    if (articleGroupFileIsMissing)
                        throw new ZpRuntimeBusinessLogicException("Keine Artikelgruppen-JSON-Datei im Ordner „" + articleGroupFolder.FullName + "“ gefunden.");

                    break;
                }

                default:
                    throw new ZpRuntimeBusinessLogicException($"Zu viele Artikelgruppen-JSON-Dateien im Ordner „{articleGroupFolder.FullName}“ gefunden ({jsonFiles.Length} statt 1).");

                case 1:
                {
                    var articleGroup = new ArticleGroup();
                    articleGroup.LoadFromJsonFile(jsonFiles[0].FullName, scope);
                    var result = new ReadArticleGroup() { ArticleGroup = articleGroup, Scope = scope };
                    _searchContext.CachingEnvironment?.MemCacheManager?.SetData(cacheKey, result);
                    return result;
                }
            }

            return null;
        }
    }
}
