/*
 * Looks up article groups in the scoped folders described by a search context. Initialize must be
 * called before any lookup. Each lookup builds a new ScopedArticleGroupsReadController over that
 * context, reads all groups, and then works on the unique-groups list, matching names without
 * regard to case. Only GetAllArticleGroups, and GetAllArticleGroupNames through it, pass
 * allowDuplicates on as the first read flag; the two name lookups always pass false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Grouping;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Grouping.Reading;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.StylesReading;

internal sealed class ArticleGroupsReadFromScopedFilesProvider
{
    /// <summary>
    /// Stays null until Initialize runs, and every lookup throws while it is still null.
    /// </summary>
    private FolderScopeSearchContext? _searchContext;

    /// <summary>
    /// Returns the same instance so the call can be chained onto construction; a later call
    /// replaces the context.
    /// </summary>
    public ArticleGroupsReadFromScopedFilesProvider Initialize(FolderScopeSearchContext searchContext)
    {
        _searchContext = searchContext;
        return this;
    }

    public ArticleGroup? GetArticleGroupByName(string name)
    {
        var context = _searchContext ?? throw new Exception(@"Suchkontext ist NULL.");
        var searcher = new ScopedArticleGroupsReadController(context);

        var result = searcher.ReadAllArticleGroups(false, false, false, true);
        // Gives the first match in list order, or null when the list is null, no name matches, or
        // the matching entry holds no group.
        return result.UniqueArticleGroups?.FirstOrDefault(s => s.ArticleGroup?.Name.EqualsNoCase(name) == true)?
            .ArticleGroup;
    }

    public bool IsArticleGroupUserSelectable(string styleName)
    {
        var context = _searchContext ?? throw new Exception(@"Suchkontext ist NULL.");
        var searcher = new ScopedArticleGroupsReadController(context);

        var allWidgetFolders = searcher.ReadAllArticleGroups(false, false, false, true).UniqueArticleGroups;
        // Comparing the nullable result with true turns a null list or a null group into false.
        return allWidgetFolders?.Any(s => s.ArticleGroup?.Name.EqualsNoCase(styleName) == true) == true;
    }

    public string[] GetAllArticleGroupNames(bool allowDuplicates)
    {
        // Null names are dropped before the array is built, so the null-forgiving operator only
        // satisfies the compiler.
        return GetAllArticleGroups(allowDuplicates)
            .Where(s => s.Name != null)
            .Select(s => s.Name)
            .ToArray()!;
    }

    public IEnumerable<ArticleGroup> GetAllArticleGroups(bool allowDuplicates = false)
    {
        var context = _searchContext ?? throw new Exception(@"Suchkontext ist NULL.");
        var searcher = new ScopedArticleGroupsReadController(context);

        var allWidgetFolders = searcher.ReadAllArticleGroups(allowDuplicates, false, false, true)
            .UniqueArticleGroups;
        // Entries without a group are skipped, and a null list yields an empty sequence rather
        // than null.
        return allWidgetFolders?.Where(s => s.ArticleGroup != null).Select(s => s.ArticleGroup!) ?? [];
    }
}
