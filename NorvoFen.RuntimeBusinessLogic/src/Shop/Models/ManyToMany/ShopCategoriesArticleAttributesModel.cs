using SQLite;
using SQLiteNetExtensions.Attributes;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.ManyToMany;

/// <summary>
/// Verknüpfungstabelle zwischen Kategorien und Artikel-Attributen; Id bleibt null, bis SQLite beim
/// Einfügen einen Wert vergibt.
/// </summary>
[Table("CategoriesArticleAttributes")]
public sealed class ShopCategoriesArticleAttributesModel
{
    /// <summary>
    ///     Gets or sets the identifier.
    /// </summary>
    /// <value>The identifier.</value>
    [PrimaryKey]
    [AutoIncrement]
    public int? Id { get; set; }

    /// <summary>
    ///     Gets or sets the category identifier.
    /// </summary>
    /// <value>The category identifier.</value>
    [ForeignKey(typeof(ShopCategoryModel))]
    public int CategoryId { get; set; }

    /// <summary>
    ///     Gets or sets the article attribute identifier.
    /// </summary>
    /// <value>The article attribute identifier.</value>
    [ForeignKey(typeof(ShopArticleAttributeModel))]
    public int ArticleAttributeId { get; set; }
}
