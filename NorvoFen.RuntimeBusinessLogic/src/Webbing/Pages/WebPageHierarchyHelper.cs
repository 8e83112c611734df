using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

/// <summary>
/// Small helpers around the parent-page hierarchy of <see cref="WebPage"/> and related models.
/// </summary>
public static class WebPageHierarchyHelper
{
    // Zyklus-Erkennung: Pro Projekt pro Seiten einmalig melden, damit kein Log-Spam entsteht.
    // Im Render-Pfad traversieren zahlreiche Stellen (PageManager, RenderStuff,
    // RenderedArticlesFile, Template-Erweiterungen) die Eltern einer Seite; ein Zyklus
    // käme dort leicht vor und würde ohne Schutz in eine endlose Schleife laufen. Mit einer
    // festen Obergrenze ließe sich der Abbruch zwar herbeiführen – die eigentliche Ursache
    // bliebe versteckt, das Log würde riesig.
    // "ConcurrentDictionary" nutzen wir nur, um ein atomares TryAdd zu bekommen und den Log-Eintrag pro Zyklus genau
    // einmal zu schreiben, auch wenn mehrere Aufrufer parallel denselben Zyklus finden.
    private static readonly ConcurrentDictionary<string, byte> LoggedCycles = new();

    /// <summary>
    /// Enumerates the given page together with all of its ancestors (parents, grandparents, ...).
    /// </summary>
    /// <param name="firstPage">The page where the traversal should start.</param>
    /// <returns>The page itself first, then each parent in turn.</returns>
    public static IEnumerable<WebPage> EnumerateSelfAndAncestors(WebPage firstPage)
    {
        // A parent is only followed when ParentPageID is positive; zero or negative ends the walk
        // at this page.
        return enumerateSelfAndParents(
            firstPage,
            static page => page.ID,
            static page => page.ParentPageID > 0 ? page.ParentPageOrProjectFolder : null,
            static (page, pageIDs) =>
            {
                // Logging is keyed per project and page, so repeated traversals hitting the same
                // cycle write at most one warning.
                logCycleOnce(page, pageIDs);
            });
    }

    // Zyklus-Test: Test-Helfer mit injizierbaren ID-/Parent-Delegaten, damit der Test die Logik ohne Datenbank oder
    // laufende Verarbeitung ausführen kann.
    internal static IEnumerable<T> EnumerateSelfAndParentsForTesting<T>(T firstItem,
        Func<T, int> getID,
        Func<T, T?> getParent)
        where T
            : class?
    {
        // No cycle callback here, so a detected cycle just ends the sequence without logging.
        return enumerateSelfAndParents(firstItem, getID, getParent, null);
    }

    // Gemeinsame Traversierung mit Zykluserkennung: Bricht mit yield break ab, sobald eine bereits
    // besuchte ID (bzw. ohne ID ein bereits besuchtes Objekt) erneut erreicht wird.
    private static IEnumerable<T> enumerateSelfAndParents<T>(T firstItem,
        Func<T, int> getID,
        Func<T, T?> getParent,
        Action<T, IReadOnlyCollection<int>>? cycleDetected)
        where T
            : class?
    {
        // Pages with a positive ID are tracked by ID, so two different objects for the same page
        // still count as a revisit.
        HashSet<int> visited = new();
        // Items without a positive ID can only be compared by reference; value equality could
        // merge distinct unsaved pages.
        HashSet<T> visitedWithoutID = new(ReferenceEqualityComparer.Instance);
        List<int> pageIDs = [];

        var currentItem = firstItem;
        while (currentItem != null)
        {
            var id = getID(currentItem);
            if (id > 0
                    ? !visited.Add(id)
                    : !visitedWithoutID.Add(currentItem))
            {
                // The repeated item is not yielded; the callback gets the IDs already returned, in
                // order, for the log path.
                cycleDetected?.Invoke(currentItem, pageIDs);
                yield break;
            }

            // Added only after the cycle check, so the list never contains the repeated ID twice.
            pageIDs.Add(id);
            yield return currentItem;
            currentItem = getParent(currentItem);
        }
    }

    private static void logCycleOnce(WebPage page, IReadOnlyCollection<int> pageIDs)
    {
        // Without a project path all such pages share the "<unbekannt>" prefix, so cycles from
        // different projects with equal IDs are logged only once.
        var projectFolder = page.WebProject?.BaseFolderPath?.FullName ?? "<unbekannt>";
        var key = $"{projectFolder}|{page.ID}";

        // TryAdd fails when another caller already logged this key, which keeps it to one entry
        // even under parallel traversal.
        if (!LoggedCycles.TryAdd(key, 0))
        {
            return;
        }

        LogAndTraceHelper.LogWarn("Zyklische Seitenhierarchie erkannt. Die Traversierung wird beendet. " +
                                  $"Projekt: '{projectFolder}', wiederholte Seite: ID {page.ID} ('{page.Name}'), " +
                                  $"bisheriger Pfad: {string.Join(" -> ", pageIDs)}.");
    }

    /// <summary>
    /// Checks whether <paramref name="pageToCheck"/> is a child page (at any depth) of <paramref name="potentialParentPage"/>.
    /// </summary>
    /// <param name="pageToCheck">The page to check.</param>
    /// <param name="potentialParentPage">The potential parent page.</param>
    /// <returns><c>true</c> if the page to check is a child page of the potential parent page; otherwise, <c>false</c>.</returns>
    public static bool IsPageIndirectChildOfOtherPage(WebPage pageToCheck, WebPage potentialParentPage)
    {
        if (pageToCheck == null || potentialParentPage == null)
        {
            return false;
        }

        var project = pageToCheck.WebProject;
        if (project == null)
        {
            return false;
        }

        // All active, dirty and store modes are included so the check sees the full hierarchy, not
        // just published pages.
        var childIDs = project.PageManager
            .GetAllChildPageIDsDeep(potentialParentPage.ID, PageActiveMode.All, PageDirtyMode.All,
                StoreInformation.All);

        // A page is not its own child unless GetAllChildPageIDsDeep returns its own ID.
        return childIDs.Any(idOfAnyChildPage => idOfAnyChildPage == pageToCheck.ID);
    }

    // System.Collections.Generic.ReferenceEqualityComparer is not public on net48.
    private sealed class ReferenceEqualityComparer : IEqualityComparer<object?>
    {
        public static readonly ReferenceEqualityComparer Instance = new();
        public new bool Equals(object? x, object? y) => ReferenceEquals(x, y);
        public int GetHashCode(object? obj) => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
    }
}
