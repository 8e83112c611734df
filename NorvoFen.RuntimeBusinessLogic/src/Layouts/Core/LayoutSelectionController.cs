/*
 * Scans the scope search folders one directory level deep for layout folders (holding layout.json)
 * and variant folders (holding values.json). Each match is tagged with the scope it was found in.
 * Folders are de-duplicated by name, so the first scope searched wins.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Layouts.Variants;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Core;

public static class LayoutSelectionController
{
    /// <summary>
    /// Null search folders, or entries that are null or missing on disk, yield an empty list rather
    /// than an error. By default the "_shared" folder is excluded.
    /// </summary>
    public static IEnumerable<Layout> GetAllLayouts(FolderScopeSearchFolders searchFolders, bool allowShared = false)
    {
        var result = new List<Layout>();
        if (searchFolders != null)
        {
            foreach (var searchFolder in searchFolders.Folders)
            {
                if (searchFolder != null)
                {
                    // Only the immediate subdirectories of each existing folder are candidates;
                    // nested folders are not searched.
                    foreach (var folder in searchFolder.Folders
                        .SelectMany(f => f.Exists ? f.SafeGetDirectories() : Array.Empty<DirectoryInfo>()))
                    {
                        if (IsValidLayoutFolder(folder, allowShared) == true)
                        {
                            Layout layout = new(folder)
                            {
                                Scope = searchFolder.Scope
                            };
                            // The de-duplication ignores case, so "Corporate" found in a later
                            // scope is dropped if "corporate" was already added from an earlier
                            // one.
                            if (hasAlready(result, layout) == false)
                            {
                                result.Add(layout);
                            }
                        }
                    }
                }
            }
        }

        // The collected layouts go through the helper's selectability marking before being
        // returned.
        return LayoutHelper.MarkIfSelectable(result);
    }

    /// <summary>
    /// Uses the same scan and first-wins de-duplication as layouts, but always excludes "_shared"
    /// and checks for values.json instead of layout.json.
    /// </summary>
    public static List<LayoutVariant> GetAllVariants(FolderScopeSearchFolders searchFolders)
    {
        var result = new List<LayoutVariant>();

        if (searchFolders != null)
        {
            foreach (var searchFolder in searchFolders.Folders)
            {
                if (searchFolder != null)
                {
                    foreach (var folder in searchFolder.Folders
                        .SelectMany(f => f.Exists ? f.SafeGetDirectories() : Array.Empty<DirectoryInfo>()))
                    {
                        if (IsValidVariantFolder(folder) == true)
                        {
                            LayoutVariant layoutVariant = new(folder)
                            {
                                Scope = searchFolder.Scope
                            };
                            if (hasAlready(result, layoutVariant) == false)
                            {
                                result.Add(layoutVariant);
                            }
                        }
                    }
                }
            }
        }

        // Sorting uses the variant type's own comparison, so the order no longer follows the scope
        // search order.
        result.Sort();
        return result;
    }

    /// <summary>
    /// Any stops at the first valid variant folder, so this avoids building and sorting the full
    /// list that GetAllVariants produces.
    /// </summary>
    public static bool HasAnyVariants(FolderScopeSearchFolders searchFolders)
    {
        if (searchFolders != null)
        {
            return searchFolders.Folders.SelectMany(info =>
            {
                if (info != null)
                {
                    return info.Folders.SelectMany(f => f.Exists ? f.SafeGetDirectories() : Array.Empty<DirectoryInfo>());
                }
                else
                {
                    return Array.Empty<DirectoryInfo>();
                }
            }).Any(IsValidVariantFolder);
        }

        return false;
    }

    /// <summary>
    /// This is a linear scan, so building a list of n folders costs O(n²) comparisons.
    /// </summary>
    private static bool hasAlready(IEnumerable<Layout> result, Layout layout)
    {
        return result.Any(r =>
            r.FolderNameIntelligent.EqualsNoCase(layout.FolderNameIntelligent));
    }

    private static bool hasAlready(IEnumerable<LayoutVariant> result, LayoutVariant variant)
    {
        return result.Any(r =>
            r.FolderNameIntelligent.EqualsNoCase(variant.FolderNameIntelligent));
    }

    /// <summary>
    /// A folder is rejected if it is null, missing, hidden, named "_shared" in any casing, or lacks
    /// values.json.
    /// </summary>
    internal static bool IsValidVariantFolder(DirectoryInfo folderPath)
    {
        return folderPath != null && (folderPath.Exists && folderPath.Attributes.HasFlag(FileAttributes.Hidden) == false) &&
               folderPath.Name.EqualsNoCase("_shared") == false &&
               folderPath.CombineFile("values.json").Exists;
    }

    /// <summary>
    /// Same rules as for variants, except that layout.json is required and allowShared lets
    /// "_shared" through.
    /// </summary>
    private static bool IsValidLayoutFolder(DirectoryInfo folderPath, bool allowShared)
    {
        return folderPath != null && (folderPath.Exists && folderPath.Attributes.HasFlag(FileAttributes.Hidden) == false) &&
               (allowShared || (folderPath.Name.EqualsNoCase("_shared") == false)) &&
               folderPath.CombineFile("layout.json").Exists;
    }
}
