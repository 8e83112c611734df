/*
 * Maps the InternalSettings table as name/value string pairs keyed by Name, so each name appears
 * at most once.
 */
using System.Diagnostics;
using SQLite;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

[Table ( "InternalSettings" )]
[DebuggerDisplay ( "Name = {Name}, value = {Value}" )]
public sealed class ShopInternalSettingsModel {

  #region P U B L I C

  [PrimaryKey]
  public string? Name { get; set; }

  public string? Value { get; set; }

  #endregion
}
