/*
 * Plain property bag for one article's texts in one language, keeping Description and
 * ShortDescription next to their Rendered counterparts.
 */
namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Optimized;

public sealed class ShopArticleLanguageSimpleForRenderingModel
{
    public int Id { get; set; }

    public int ArticleId { get; set; }

    public string LanguageCode { get; set; }

    public string Description { get; set; }

    public string ShortDescription { get; set; }

    public string DescriptionRendered { get; set; }

    public string ShortDescriptionRendered { get; set; }
}
