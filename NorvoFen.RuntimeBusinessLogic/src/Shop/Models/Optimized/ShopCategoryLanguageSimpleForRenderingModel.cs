/*
 * Plain property bag for one category's description in one language, next to its
 * DescriptionRendered counterpart.
 */
namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Optimized;

public sealed class ShopCategoryLanguageSimpleForRenderingModel
{
    public int Id { get; set; }

    public int CategoryId { get; set; }

    public string LanguageCode { get; set; }

    public string Description { get; set; }

    public string DescriptionRendered { get; set; }
}
