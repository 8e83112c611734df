using SQLite;
using SQLiteNetExtensions.Attributes;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.ManyToMany;

/// <summary>
/// Verknüpfungstabelle zwischen Artikel-Optionswerten und Artikelvarianten.
/// </summary>
[Table("ArticleOptionValuesArticleVariants")]
public sealed class ShopArticleOptionValuesArticleVariantsModel
{
    /// <summary>
    ///     Gets or sets the identifier.
    /// </summary>
    /// <value>The identifier.</value>
    [PrimaryKey]
    [AutoIncrement]
    public int? Id { get; set; }

    /// <summary>
    ///     Gets or sets the article option value identifier.
    /// </summary>
    /// <value>The article option value identifier.</value>
    [ForeignKey(typeof(ShopArticleOptionValueModel))]
    public int ArticleOptionValueId { get; set; }

    /// <summary>
    ///     Gets or sets the article variant identifier.
    /// </summary>
    /// <value>The article variant identifier.</value>
    [ForeignKey(typeof(ShopArticleVariantModel))]
    public int ArticleVariantId { get; set; }
}
