/*
 * Maps rows of the PreparedFiles table, pairing a file OID and its Unique string with a relative
 * URL.
 */
using SQLite;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Prepared;

[Table ( "PreparedFiles" )]
public sealed class ShopPreparedFileModel {

  #region P U B L I C

  [PrimaryKey]
  [AutoIncrement]
  public int? Id { get; set; }

  public string? FileOid { get; set; }

  public string? Unique { get; set; }

  public string? RelativeUrl { get; set; }

  #endregion
}
