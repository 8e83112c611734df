/*
 * Groups root categories by folder scope, so each scope can be written to its own categories file
 * along with its categories and a version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Categories;

static class WebStyleRootCategoryCollectionExtensions
{
    /// <summary>
    /// One scope's categories, the categories file they belong to, and the version to write with
    /// them.
    /// </summary>
    public sealed class ScopeInfo
    {
        public FolderScope Scope { get; set; }
        public System.IO.FileInfo JsonFilePath { get; set; }
        public WebStyleRootCategory[] Categories { get; set; }
        public Version Version { get; set; }
    }

        /// <summary>
        /// Yields one entry per distinct scope present in the collection. Version is taken from the
        /// first category anywhere in the collection that has one, so every scope gets the same
        /// value. JsonFilePath comes from the first category of that scope that remembers where it
        /// was loaded from.
        /// </summary>
        public static IEnumerable<ScopeInfo> GetScopeInfos(this WebStyleRootCategoryCollection collection,
        FolderScopeSearchContext searchContext)
    {
        var effectiveScopesFoundInCollection = collection.Select(c => c.Scope).ToHashSet().ToArray();
        var scopeInfos = new List<ScopeInfo>();
        foreach (var scope in effectiveScopesFoundInCollection)
        {
            var si = new ScopeInfo
            {
                Scope = scope,
                Categories = collection.Where(c => c.Scope == scope).ToArray(),
                JsonFilePath = collection.Where(c => c.Scope == scope && c.LoadedFromJsonFilePath != null).Select(c => c.LoadedFromJsonFilePath).FirstOrDefault(),
                Version = collection.FirstOrDefault(c => c.Version != null) == null
                    ? null
                    : collection.First(c => c.Version != null).Version,
            };

            // Without a loaded file, uses "categories.json" in the first widgets folder of this
            // scope, searching local folders first. Stays null if no folder has this scope.
            if (si.JsonFilePath == null)
            {
                var searchHelper = new FolderScopeSearchHelper(searchContext);
                si.JsonFilePath = searchHelper.GetFolders(FolderKind.Widgets, FolderSortOrder.LocalFirst)
                    .Folders.FirstOrDefault(f => f != null && f.Scope == si.Scope)
                    ?.Folders?.Select(f => f.CombineFile("categories.json")).FirstOrDefault();
            }

            scopeInfos.Add(si);
        }

        // An empty collection gives an empty array.
        return scopeInfos.ToArray();
    }
}
