/*
 * Maps rows of the PreparedPages table, pairing a page OID with a relative URL.
 */
using SQLite;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Prepared;

[Table ( "PreparedPages" )]
public sealed class ShopPreparedPageModel {

  #region P U B L I C

  [PrimaryKey]
  [AutoIncrement]
  public int? Id { get; set; }

  public string? PageOid { get; set; }

  public string? RelativeUrl { get; set; }

  #endregion
}
