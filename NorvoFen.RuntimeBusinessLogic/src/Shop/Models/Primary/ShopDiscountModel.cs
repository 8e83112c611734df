/*
 * Maps the Discounts table: a discount code with an amount mode, an active flag, an optional
 * validity window, a usage counter, and the categories and articles it applies to. Per-language
 * amounts are kept in child rows.
 */
using System.Diagnostics;
using SQLite;
using SQLiteNetExtensions.Attributes;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Helper;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.ManyToMany;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

[Table ( "Discounts" )]
[DebuggerDisplay ( "ID = {Id}, code = {Code}" )]
public sealed class ShopDiscountModel {

  #region P U B L I C

  [PrimaryKey]
  [AutoIncrement]
  public int? Id { get; set; }

  public DateTime CreatedAt { get; set; }

  public string? Code { get; set; }

  public ShopAmountMode AmountMode { get; set; }

  public bool IsActive { get; set; }

  /// <summary>
  /// The Limit flags record whether ValidFrom, ValidUntil and the usage count apply; the DateTime
  /// fields always hold a value because they are not nullable.
  /// </summary>
  public bool LimitValidFrom { get; set; }

  public bool LimitValidUntil { get; set; }

  public DateTime ValidFrom { get; set; }

  public DateTime ValidUntil { get; set; }

  public bool LimitCount { get; set; }

  public int UsageCount { get; set; }

  /// <summary>
  /// Category and article links live in their own join tables; with cascading, WithChildren calls
  /// also process the linked entities.
  /// </summary>
  [ManyToMany ( typeof ( ShopDiscountsCategoriesModel ), CascadeOperations = CascadeOperation.All )]
  public List<ShopCategoryModel>? Categories { get; set; }

  [ManyToMany ( typeof ( ShopDiscountsArticlesModel ), CascadeOperations = CascadeOperation.All )]
  public List<ShopArticleModel>? Articles { get; set; }

  [OneToMany ( CascadeOperations = CascadeOperation.All )]
  public List<ShopDiscountLanguageModel>? Languages { get; set; }

  #endregion
}
