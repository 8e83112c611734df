/*
 * Maps the ArticleOptionValues table: each value belongs to one article option through
 * ArticleOptionId and owns its per-language rows.
 */
using System.Diagnostics;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

[Table ( "ArticleOptionValues" )]
[DebuggerDisplay ( "ID = {Id}, order position = {OrderPosition}" )]
public sealed class ShopArticleOptionValueModel {

  #region P U B L I C

  [PrimaryKey]
  [AutoIncrement]
  public int? Id { get; set; }

  public int OrderPosition { get; set; }

  /// <summary>
  /// Must hold the Id of an existing ShopArticleOptionModel row; the extension library fills
  /// ArticleOption from it when children are read.
  /// </summary>
  [ForeignKey ( typeof ( ShopArticleOptionModel ) )]
  public int ArticleOptionId { get; set; }

  [ManyToOne]
  public ShopArticleOptionModel? ArticleOption { get; set; }

  /// <summary>
  /// CascadeOperation.All makes the extension library's WithChildren reads, inserts and deletes
  /// also process these language rows.
  /// </summary>
  [OneToMany ( CascadeOperations = CascadeOperation.All )]
  public List<ShopArticleOptionValueLanguageModel>? Languages { get; set; }

  #endregion
}
