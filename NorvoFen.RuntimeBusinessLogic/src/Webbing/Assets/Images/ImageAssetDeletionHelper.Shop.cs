using System.Collections.Generic;
using System.Linq;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images.Usages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;

/// <summary>
/// The shop's part: after a shop row is deleted, the images it pointed at are deleted too, unless
/// something else (a page item, another shop row, the shop settings) still uses them.
/// </summary>
public static partial class ImageAssetDeletionHelper
{
    public static void DeleteReferedImages(WebProject webProject, ShopArticleModel article, Cancelable cancelable)
    {
        deleteUnusedImages(webProject,
            (article.Images ?? []).Select(i => i.ImageOid).Concat((article.Variants ?? []).Select(v => v.ImageOid)),
            cancelable);
    }

    public static void DeleteReferedImages(WebProject webProject, ShopArticleImageModel articleImage, Cancelable cancelable)
    {
        deleteUnusedImages(webProject, [articleImage.ImageOid], cancelable);
    }

    public static void DeleteReferedImages(WebProject webProject, ShopArticleVariantModel articleVariant, Cancelable cancelable)
    {
        deleteUnusedImages(webProject, [articleVariant.ImageOid], cancelable);
    }

    public static void DeleteReferedImages(WebProject webProject, ShopCategoryModel category, Cancelable cancelable)
    {
        deleteUnusedImages(webProject, [category.ImageOid], cancelable);
    }

    private static void deleteUnusedImages(WebProject webProject, IEnumerable<string> imageOids, Cancelable cancelable)
    {
        foreach (var imageOid in imageOids.Where(o => !string.IsNullOrEmpty(o)).Distinct())
        {
            cancelable.CheckThrowCancel();
            if (WebHelper.DetectObjectType(imageOid, out var objectID) != ObjectType.Image) continue;

            var image = webProject.AssetManager.GetImageAssetByObjectID(objectID);
            if (image != null && ImageAssetUsageDeterminationController.GetUsages([image], cancelable, null, true).Length <= 0)
            {
                image.Delete(null);
            }
        }
    }
}
