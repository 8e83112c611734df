using SQLite;
using SQLiteNetExtensions.Attributes;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.ManyToMany;

/// <summary>
/// Verknüpfungstabelle Rabatt–Kategorie; Id bleibt null, bis SQLite beim Einfügen einen Wert
/// vergibt.
/// </summary>
[Table("DiscountsCategories")]
public sealed class ShopDiscountsCategoriesModel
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
    ///     Gets or sets the category identifier.
    /// </summary>
    /// <value>The category identifier.</value>
    [ForeignKey(typeof(ShopCategoryModel))]
    public int CategoryId { get; set; }
}
