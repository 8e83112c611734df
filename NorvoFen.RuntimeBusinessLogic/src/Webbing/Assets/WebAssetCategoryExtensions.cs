/*
 * Adds helpers for asset categories: deleting a category together with its folder, gathering the
 * categories that a set of assets belongs to, and counting or listing a category's images. A null
 * category gives 0 or an empty collection from the counting and listing helpers.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets;

using System;
using System.Collections.Generic;
using System.Linq;
using MoreLinq;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using ZetaShortPaths;

public static class WebAssetCategoryExtensions
{
    /// <summary>
    /// For File categories the folder is first deleted with all its contents. The non-recursive
    /// folder delete inside Delete then no longer finds content to fail on.
    /// </summary>
    public static void DeleteRecursive(this WebAssetCategory category, StoreInformation storeInformation)
    {
        if (category != null)
        {
            if (category.Type == AssetType.File)
            {
                System.IO.DirectoryInfo dirInfo = category.SourceFolderAbsolute;
                if (dirInfo != null && dirInfo.Exists)
                {
                    category.SourceFolderAbsolute.Delete(true);
                }
            }
        }
        category.Delete(storeInformation);
    }
    /// <summary>
    /// Returns each category once, in the order its first asset appears. Assets with a CategoryID
    /// of 0 or less are skipped, and duplicates are detected by ID.
    /// </summary>
    public static IEnumerable<WebAssetCategory> GetCategories(this IEnumerable<WebAsset> assets, AssetType type)
    {
        List<WebAssetCategory> categories = new List<WebAssetCategory>();
        System.Linq.Enumerable.ToList(assets).Where(a => a.Type == type).Cast<WebImageAsset>().ForEach(a =>
        {
            if (a.CategoryID > 0 && categories.All(c => c.ID != a.CategoryID))
            {
                categories.Add(a.Category);
            }
        });
        return categories;
    }
    public static int CountImages(this WebAssetCategory category)
    {
        // A null category yields 0 instead of throwing.
        return category?.WebProject.AssetManager.CountAssetsInCategory(category) ?? 0;
    }
    public static bool HasImages(this WebAssetCategory category)
    {
        // Because CountImages handles null, a null category gives false here.
        return category.CountImages() > 0;
    }
    public static IEnumerable<WebImageAsset> GetImages(this WebAssetCategory category)
    {
        // A null category gives an empty collection, so callers can enumerate without a null
        // check.
        return category != null
            ? category.WebProject.AssetManager.GetImageAssetsByCategoryID(category.ID)
            : new WebImageAssetCollection();
    }
}
