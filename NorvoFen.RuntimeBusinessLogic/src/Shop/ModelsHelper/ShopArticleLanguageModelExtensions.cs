/*
 * Maps a full article language record onto the lighter rendering model, carrying over its
 * identity, its language code and its plain and rendered descriptions.
 */
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Optimized;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.ViewModels;
using System;

namespace NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;

/// <summary>
///     Extensions for <see cref="ShopArticleLanguageModel" />.
/// </summary>
public static class ShopArticleLanguageModelExtensions
{
    /// <summary>
    ///     Convert to simple language model.
    /// </summary>
    /// <param name="model">Model to convert.</param>
    /// <returns>Converted model.</returns>
    public static ShopArticleLanguageSimpleForRenderingModel ToSimpleLanguageModel(
        this ShopArticleLanguageModel model)
    {
        // The name, the prices and the detail template are not carried over. A null Id becomes 0
        // through GetValueOrDefault, so an unsaved record maps to Id 0.
        var result = new ShopArticleLanguageSimpleForRenderingModel
        {
            Id = model.Id.GetValueOrDefault(),
            ArticleId = model.ArticleId,
            LanguageCode = model.LanguageCode,
            Description = model.Description,
            DescriptionRendered = model.DescriptionRendered,
            ShortDescription = model.ShortDescription,
            ShortDescriptionRendered = model.ShortDescriptionRendered
        };

        return result;
    }
}
