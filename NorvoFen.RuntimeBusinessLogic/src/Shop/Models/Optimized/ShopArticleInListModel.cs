/*
 * Plain property bag for one article in a list, combining its own fields such as price, currency
 * and image ids with ArticlesCategoriesId, CategoryId and OrderPosition; it holds no logic.
 */
namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Optimized;

public sealed class ShopArticleInListModel
{
    public int Id { get; set; }

    public string Number { get; set; }

    public bool IsActive { get; set; }

    public string Name { get; set; }

    public string Description { get; set; }

    public decimal Price { get; set; }

    public string ImageOid { get; set; }

    public string VariantImageOid { get; set; }

    public int ArticlesCategoriesId { get; set; }

    public int CategoryId { get; set; }

    public int OrderPosition { get; set; }

    public string CurrencyCode { get; set; }
}
