/*
 * Maps rows of the PreparedOptionValues table as plain key/value string pairs; the debugger shows
 * Key and Value.
 */
using System.Diagnostics;
using SQLite;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Prepared;

[Table ( "PreparedOptionValues" )]
[DebuggerDisplay ( "Key = {Key}, value = {Value}" )]
public sealed class ShopPreparedOptionValueModel {

  #region P U B L I C

  [PrimaryKey]
  [AutoIncrement]
  public int? Id { get; set; }

  public string? Key { get; set; }

  public string? Value { get; set; }

  #endregion
}
