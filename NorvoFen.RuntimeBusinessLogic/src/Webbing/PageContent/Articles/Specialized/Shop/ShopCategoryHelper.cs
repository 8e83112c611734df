/*
 * Keys under which a shop category widget stores its selected category and detail page.
 */
#nullable enable

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.Shop;

public static class ShopCategoryHelper
{
	public const string KeySelectedCategoryId = "category";
	public const string KeyDetailPageOid = "detailPage";
}
