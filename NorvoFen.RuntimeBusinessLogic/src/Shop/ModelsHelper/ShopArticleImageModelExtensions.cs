using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using System;
using ZetaAsync;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBusinessLogic.Shop.ViewModels;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;

/// <summary>
///     Extensions for <see cref="ShopArticleImageModel" />.
/// </summary>
public static class ShopArticleImageModelExtensions
{
    /// <summary>
    ///     Initialize model: Fill required fields for an empty new model.
    /// </summary>
    /// <param name="model">The model to init.</param>
    /// <param name="articleModel">The parent model.</param>
    /// <param name="context">Database context.</param>
    /// <returns>The initialized element.</returns>
    public static ShopArticleImageModel Initialize(
        this ShopArticleImageModel model,
        ShopArticleModel articleModel,
        ShopContext context)
    {
        var photosCount = articleModel.Images?.Count ?? 0;
        model.ArticleId = articleModel.Id.GetValueOrDefault();
        model.Article = articleModel;
        // Appends the new picture to the end: with 3 existing images it gets position 4. A null
        // image list counts as 0, giving position 1.
        model.OrderPosition = photosCount + 1;

        return model;
    }

    /// <summary>
    ///     Convert to viewmodel.
    /// </summary>
    /// <param name="model">The module to convert.</param>
    /// <param name="context">Context to use.</param>
    /// <returns>The converted model.</returns>
    public static ShopArticleImageViewModel ToViewModel(
        this ShopArticleImageModel model,
        ShopContext context)
    {
        return new ShopArticleImageViewModel
        {
            Model = model,
            OrderPosition = model.OrderPosition,
            ImageOid = model.ImageOid
        };
    }

    /// <summary>
    ///     Store OrderPosition via store helper.
    /// </summary>
    /// <param name="model">The model to store.</param>
    /// <param name="information">Store informations.</param>
    public static void StoreOrderPosition(
        this ShopArticleImageModel model,
        OrderPositionStoreInformation information)
    {
        OrderPositionHelper.SafeStoreOrderPosition(information, () =>
        {
            // Prefers the supplied shop context; only when none is given is one created from the
            // web project, and without either the save cannot proceed.
            var context = information.ShopContext as ShopContext;
            if (context == null)
            {
                var project = information.WebProject as WebProject;
                if (project == null) throw new Exception("No shop context found.");

                context = project.CreateShopContext();
            }

            // The save runs inside SafeStoreOrderPosition, so the helper decides how a failing
            // store is handled.
            new ShopArticleImageController(context).Store(model);
        });
    }
}
