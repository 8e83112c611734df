/*
 * Sort keys for shop articles: name, number or price.
 */
namespace NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary
{
    public enum SortArticleType
    {
        Name,
        Number,
        Price,
    }
}
