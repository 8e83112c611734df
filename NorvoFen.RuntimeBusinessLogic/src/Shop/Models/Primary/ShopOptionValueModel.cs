/*
 * Maps the OptionValues table as key/value string pairs with an auto-assigned Id; nothing here
 * makes Key unique.
 */
using System.Diagnostics;
using SQLite;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

[Table ( "OptionValues" )]
[DebuggerDisplay ( "ID = {Id}, key = {Key}, value = {Value}" )]
public sealed class ShopOptionValueModel {

  #region P U B L I C

  [PrimaryKey]
  [AutoIncrement]
  public int? Id { get; set; }

  public string? Key { get; set; }

  public string? Value { get; set; }

  #endregion
}
