/*
 * Key under which a shop article widget stores the selected article's ID.
 */
#nullable enable

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.Shop;

public static class ShopArticleHelper
{
	public const string KeySelectedArticleId = "article";
}
