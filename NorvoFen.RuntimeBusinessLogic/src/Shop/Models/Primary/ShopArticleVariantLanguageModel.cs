/*
 * Maps the ArticleVariantLanguages table: per-language data for one article variant, holding the
 * localized Garan fields and the Price and NonReducedPrice for that language.
 */
using System.Diagnostics;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

[Table ( "ArticleVariantLanguages" )]
[DebuggerDisplay ( "ID = {Id}, language = {LanguageCode}, price = {Price}" )]
public sealed class ShopArticleVariantLanguageModel {

  #region P U B L I C

  [PrimaryKey]
  [AutoIncrement]
  public int? Id { get; set; }

  /// <summary>
  /// Links the row to its parent variant; ArticleVariant is filled from this key only when the
  /// extension library loads children.
  /// </summary>
  [ForeignKey ( typeof ( ShopArticleVariantModel ) )]
  public int ArticleVariantId { get; set; }

  [ManyToOne]
  public ShopArticleVariantModel? ArticleVariant { get; set; }

  /// <summary>
  /// NOCASE lets SQLite match language codes regardless of case.
  /// </summary>
  [Collation ( "NOCASE" )]
  public string? LanguageCode { get; set; }

  public int LocalizedGaranMode { get; set; }

  public string? LocalizedGaranLabelFileOid { get; set; }

  public string? LocalizedGaranTermsFileOid { get; set; }

  public string? LocalizedGaranTermsUrl { get; set; }

  public string? LocalizedGaranLanguageCode { get; set; }

  public string? LocalizedGaranAlternativeText { get; set; }

  /// <summary>
  /// Both prices are held per language row, so each language can carry its own amounts.
  /// </summary>
  public decimal Price { get; set; }

  public decimal NonReducedPrice { get; set; }

  #endregion
}
