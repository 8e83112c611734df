/*
 * Maps the ShipmentCostSetLanguages table; each row holds only its Id and the ShipmentCostSetId
 * linking it to its owning shipment cost set.
 */
using System.Diagnostics;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

[Table ( "ShipmentCostSetLanguages" )]
[DebuggerDisplay ( "ID = {Id}" )]
public sealed class ShopShipmentCostSetLanguageModel {

  #region P U B L I C

  [PrimaryKey]
  [AutoIncrement]
  public int? Id { get; set; }

  [ForeignKey ( typeof ( ShopShipmentCostSetModel ) )]
  public int ShipmentCostSetId { get; set; }

  [ManyToOne]
  public ShopShipmentCostSetModel? ShipmentCostSet { get; set; }

  #endregion
}
