/*
 * Maps the ArticleVariants table: one variant of an article with number, vendor, EAN, weight,
 * image, Garan fields, Grundpreis inputs and the latest two calculated value/unit pairs. Each
 * variant points to its article through ArticleId, links to option values through the
 * ShopArticleOptionValuesArticleVariantsModel join table and owns its per-language rows. All of
 * its relations cascade through the extension library's WithChildren calls.
 */
using System.Diagnostics;
using SQLite;
using SQLiteNetExtensions.Attributes;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.ManyToMany;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

[Table ( "ArticleVariants" )]
[DebuggerDisplay ( "ID = {Id}, number = {Number}, order position = {OrderPosition}" )]
public sealed class ShopArticleVariantModel : IShopGrundpreisCapable {

  #region P U B L I C

  [PrimaryKey]
  [AutoIncrement]
  public int? Id { get; set; }

  public string? Number { get; set; }

  public string? Vendor { get; set; }

  public string? Ean { get; set; }

  public decimal Weight { get; set; }

  public string? ImageOid { get; set; }

  public int OrderPosition { get; set; }

  public int GaranMode { get; set; }

  /// <summary>
  /// A new instance starts with "de"; when sqlite-net reads a row, the stored value replaces it.
  /// </summary>
  public string? GaranLanguageCode { get; set; } = "de";

  public string? GaranLabelFileOid { get; set; }

  public string? GaranTermsFileOid { get; set; }

  public string? GaranTermsUrl { get; set; }

  /// <summary>
  /// Nullable, so a row can leave Grundpreis use unset instead of true or false.
  /// </summary>
  public bool? UseGrundpreis { get; set; }

  public decimal? GrundpreisMasseinheitValue { get; set; }

  public string? GrundpreisMasseinheitUnit { get; set; }

  public decimal? GrundpreisBasiseinheitValue { get; set; }

  public string? GrundpreisBasiseinheitUnit { get; set; }

  public decimal LatestCalculationResultValue1 { get; set; }

  public string? LatestCalculationResultUnit1 { get; set; }

  public decimal LatestCalculationResultValue2 { get; set; }

  public string? LatestCalculationResultUnit2 { get; set; }

  [ForeignKey ( typeof ( ShopArticleModel ) )]
  public int ArticleId { get; set; }

  [ManyToOne]
  public ShopArticleModel? Article { get; set; }

  /// <summary>
  /// The join table holds the links; with cascading, WithChildren calls also process the linked
  /// option values.
  /// </summary>
  [ManyToMany ( typeof ( ShopArticleOptionValuesArticleVariantsModel ), CascadeOperations = CascadeOperation.All )]
  public List<ShopArticleOptionValueModel>? OptionValues { get; set; }

  [OneToMany ( CascadeOperations = CascadeOperation.All )]
  public List<ShopArticleVariantLanguageModel>? Languages { get; set; }

  #endregion
}
