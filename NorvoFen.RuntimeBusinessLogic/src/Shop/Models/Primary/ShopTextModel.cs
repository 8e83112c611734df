/*
 * Maps the Texts table: a text key, compared case-insensitively, that owns its per-language rows
 * through a cascading one-to-many relation.
 */
using System.Diagnostics;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

[Table ( "Texts" )]
[DebuggerDisplay ( "ID = {Id}, key = {Key}" )]
public sealed class ShopTextModel {

  #region P U B L I C

  [PrimaryKey]
  [AutoIncrement]
  public int? Id { get; set; }

  /// <summary>
  /// NOCASE means "Title" and "title" compare equal in SQLite queries on Key.
  /// </summary>
  [Collation ( "NOCASE" )]
  public string? Key { get; set; }

  [OneToMany ( CascadeOperations = CascadeOperation.All )]
  public List<ShopTextLanguageModel>? Languages { get; set; }

  #endregion
}
