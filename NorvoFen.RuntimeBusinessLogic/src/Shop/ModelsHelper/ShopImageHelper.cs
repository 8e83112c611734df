/*
 * Names of the image asset categories that hold shop category, article and variant images.
 */
namespace NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper
{
	public static class ShopImageHelper
	{
		public const string ImageAssetCategoryNameForCategoryImages = "Shop-Kategorien";
		public const string ImageAssetCategoryNameForArticleImages = "Shop-Artikel";
		public const string ImageAssetCategoryNameForVariantImages = "Shop-Varianten";
	}
}
