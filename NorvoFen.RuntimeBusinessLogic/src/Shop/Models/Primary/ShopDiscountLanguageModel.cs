/*
 * Maps the DiscountLanguages table: the discount amount for one language, tied to its discount by
 * DiscountId.
 */
using System.Diagnostics;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

[Table ( "DiscountLanguages" )]
[DebuggerDisplay ( "ID = {Id}, language = {LanguageCode}, amount = {Amount}" )]
public sealed class ShopDiscountLanguageModel {

  #region P U B L I C

  [PrimaryKey]
  [AutoIncrement]
  public int? Id { get; set; }

  [ForeignKey ( typeof ( ShopDiscountModel ) )]
  public int DiscountId { get; set; }

  [ManyToOne]
  public ShopDiscountModel? Discount { get; set; }

  /// <summary>
  /// NOCASE makes SQLite compare these codes case-insensitively.
  /// </summary>
  [Collation ( "NOCASE" )]
  public string? LanguageCode { get; set; }

  public decimal Amount { get; set; }

  #endregion
}
