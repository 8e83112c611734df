using SQLite;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.ManyToMany;

/// <summary>
/// Verknüpfungstabelle Artikel–Kategorie, ohne ForeignKey-Attribute.
/// </summary>
[Table("ArticlesCategories")]
public sealed class ShopArticlesCategoriesModel
{
    /// <summary>
    ///     Gets or sets the identifier.
    /// </summary>
    /// <value>The identifier.</value>
    [PrimaryKey]
    [AutoIncrement]
    public int? Id { get; set; }

    /// <summary>
    ///     Gets or sets the article identifier.
    /// </summary>
    /// <value>The article identifier.</value>
    public int ArticleId { get; set; }

    /// <summary>
    ///     Gets or sets the category identifier.
    /// </summary>
    /// <value>The category identifier.</value>
    public int CategoryId { get; set; }

    /// <summary>
    /// Sort order of the article within this one category.
    /// </summary>
    public int OrderPosition { get; set; }
}
