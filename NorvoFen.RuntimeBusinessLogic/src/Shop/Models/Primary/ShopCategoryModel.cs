/*
 * Maps the Categories table: a category with slug, image, order position, active flag and its
 * per-language rows, optionally nested under another category.
 */
using System.Diagnostics;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

[Table ( "Categories" )]
[DebuggerDisplay ( "ID = {Id}, image OID = {ImageOid}" )]
public sealed class ShopCategoryModel {

  #region P U B L I C

  [PrimaryKey]
  [AutoIncrement]
  public int? Id { get; set; }

  /// <summary>
  /// Points at another row of this same table; because it is nullable, a category may have no
  /// parent.
  /// </summary>
  [ForeignKey ( typeof ( ShopCategoryModel ) )]
  public int? ParentId { get; set; }

  public int OrderPosition { get; set; }

  public bool IsActive { get; set; }

  public string? Slug { get; set; }

  public string? ImageOid { get; set; }

  [OneToMany ( CascadeOperations = CascadeOperation.All )]
  public List<ShopCategoryLanguageModel>? Languages { get; set; }

  #endregion
}
