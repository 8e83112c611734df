/*
 * Maps the CategoryLanguages table: per-language name, description, rendered description, list and
 * detail templates and SEO fields for one category.
 */
using System.Diagnostics;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

[Table ( "CategoryLanguages" )]
[DebuggerDisplay ( "ID = {Id}, language = {LanguageCode}, name = {Name}" )]
public sealed class ShopCategoryLanguageModel {

  #region P U B L I C

  [PrimaryKey]
  [AutoIncrement]
  public int? Id { get; set; }

  /// <summary>
  /// Foreign key to the owning ShopCategoryModel; Category is filled from it when the extension
  /// library loads children.
  /// </summary>
  [ForeignKey ( typeof ( ShopCategoryModel ) )]
  public int CategoryId { get; set; }

  [ManyToOne]
  public ShopCategoryModel? Category { get; set; }

  /// <summary>
  /// NOCASE collation makes SQLite compare language codes case-insensitively.
  /// </summary>
  [Collation ( "NOCASE" )]
  public string? LanguageCode { get; set; }

  public string? Name { get; set; }

  public string? Description { get; set; }

  public string? ArticleListTemplate { get; set; }

  public string? ArticleDetailsTemplate { get; set; }

  public string? DescriptionRendered { get; set; }

  public string? SeoName { get; set; }

  public string? SeoDescription { get; set; }

  #endregion
}
