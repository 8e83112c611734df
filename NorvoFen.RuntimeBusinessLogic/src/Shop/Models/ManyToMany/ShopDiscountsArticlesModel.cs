using SQLite;
using SQLiteNetExtensions.Attributes;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.ManyToMany;

/// <summary>
/// Verknüpfungstabelle Rabatt–Artikel; Id bleibt null, bis SQLite beim Einfügen einen Wert vergibt.
/// </summary>
[Table("DiscountsArticles")]
public sealed class ShopDiscountsArticlesModel
{
    /// <summary>
    ///     Gets or sets the identifier.
    /// </summary>
    /// <value>The identifier.</value>
    [PrimaryKey]
    [AutoIncrement]
    public int? Id { get; set; }

    /// <summary>
    ///     Gets or sets the discount identifier.
    /// </summary>
    /// <value>The discount identifier.</value>
    [ForeignKey(typeof(ShopDiscountModel))]
    public int DiscountId { get; set; }

    /// <summary>
    ///     Gets or sets the article identifier.
    /// </summary>
    /// <value>The article identifier.</value>
    [ForeignKey(typeof(ShopArticleModel))]
    public int ArticleId { get; set; }
}
