/*
 * Maps the ShipmentCostSets table: a named, ordered set of shipment costs for one legal entity,
 * with country codes, a catch-all flag and a VAT factor choice.
 */
using System.Diagnostics;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

[Table ( "ShipmentCostSets" )]
[DebuggerDisplay ( "ID = {Id}, name = {Name}" )]
public sealed class ShopShipmentCostSetModel {

  #region P U B L I C

  [PrimaryKey]
  [AutoIncrement]
  public int? Id { get; set; }

  [ForeignKey ( typeof ( ShopLegalEntityModel ) )]
  public int LegalEntityId { get; set; }

  [ManyToOne]
  public ShopLegalEntityModel? LegalEntity { get; set; }

  public bool IsCatchAllCountries { get; set; }

  public bool IsActive { get; set; }

  public string? Name { get; set; }

  public int OrderPosition { get; set; }

  public int VatFactorToUse { get; set; }

  [OneToMany ( CascadeOperations = CascadeOperation.All )]
  public List<ShopShipmentCostModel>? ShipmentCosts { get; set; }

  [OneToMany ( CascadeOperations = CascadeOperation.All )]
  public List<ShopShipmentCostSetLanguageModel>? Languages { get; set; }

  /// <summary>
  /// With TextBlob, the extension library's WithChildren calls serialize this list into
  /// CountryCodesBlobbed on write and rebuild it on read; plain sqlite-net calls see only the
  /// string column.
  /// </summary>
  [TextBlob ( nameof ( CountryCodesBlobbed ) )]
  public List<string>? CountryCodes { get; set; }

  public string? CountryCodesBlobbed { get; set; }

  #endregion
}
