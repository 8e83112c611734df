/*
 * Maps the ShipmentCosts table: one cost rule inside a shipment cost set, with order-price and
 * weight ranges, an amount with its mode, a free-shipping flag and an order position.
 */
using System.Diagnostics;
using SQLite;
using SQLiteNetExtensions.Attributes;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Helper;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

[Table ( "ShipmentCosts" )]
[DebuggerDisplay ( "ID = {Id}, name = {Name}, amount = {Amount}" )]
public sealed class ShopShipmentCostModel {

  #region P U B L I C

  [PrimaryKey]
  [AutoIncrement]
  public int? Id { get; set; }

  public ShopShipmentCostKind Kind { get; set; }

  public string? Name { get; set; }

  /// <summary>
  /// The class stores both an order-price range and a weight range, and it does not enforce that a
  /// start value is at most its end value.
  /// </summary>
  public decimal StartOrderPrice { get; set; }

  public decimal EndOrderPrice { get; set; }

  public decimal StartWeight { get; set; }

  public decimal EndWeight { get; set; }

  public bool IsActive { get; set; }

  public int OrderPosition { get; set; }

  public bool IsFreeShipping { get; set; }

  public decimal Amount { get; set; }

  public ShopAmountMode AmountMode { get; set; }

  /// <summary>
  /// Must match the Id of an existing ShopShipmentCostSetModel; ShipmentCostSet is filled from it
  /// when the extension library loads children.
  /// </summary>
  [ForeignKey ( typeof ( ShopShipmentCostSetModel ) )]
  public int ShipmentCostSetId { get; set; }

  [ManyToOne]
  public ShopShipmentCostSetModel? ShipmentCostSet { get; set; }

  #endregion
}
