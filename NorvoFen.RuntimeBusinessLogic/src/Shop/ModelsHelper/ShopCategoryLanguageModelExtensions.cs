/*
 * Copies a category language record's id, category, language code and both descriptions into a
 * lighter rendering model. A missing id becomes 0.
 */
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;

using Shop.Models.Optimized;
using Shop.Models.Primary;

public static class ShopCategoryLanguageModelExtensions
{
	public static ShopCategoryLanguageSimpleForRenderingModel ToSimpleLanguageModel(
		this ShopCategoryLanguageModel model)
	{
		return new ShopCategoryLanguageSimpleForRenderingModel
		{
			Id = model.Id.GetValueOrDefault()
			, CategoryId = model.CategoryId
			, LanguageCode = model.LanguageCode
			, Description = model.Description
			, DescriptionRendered = model.DescriptionRendered
		};
	}
}
