/*
 * Maps the LegalEntities table: a selling entity with its own language, currency, number
 * separators, legal page and e-mail attachment OIDs, guarantee notice settings and raw VAT
 * factors. It owns its payment methods and shipment cost sets, which the extension library reads,
 * inserts and deletes along with it through its WithChildren calls.
 */
using System.Diagnostics;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

[Table ( "LegalEntities" )]
[DebuggerDisplay ( "ID = {Id}, name = {Name}, language code = {LanguageCode}, currency code = {CurrencyCode}" )]
public sealed class ShopLegalEntityModel {

  #region P U B L I C

  [PrimaryKey]
  [AutoIncrement]
  public int? Id { get; set; }

  public string? Name { get; set; }

  [Collation ( "NOCASE" )]
  public string? LanguageCode { get; set; }

  [Collation ( "NOCASE" )]
  public string? CurrencyCode { get; set; }

  public string? DecimalSeparator { get; set; }

  public string? ThousandsSeparator { get; set; }

  public string? AgbPageOid { get; set; }

  public string? RevocationPageOid { get; set; }

  public string? ShipmentCostsPageOid { get; set; }

  public string? PrivacyPageOid { get; set; }

  public string? EMailAttachment01FileOid { get; set; }

  public string? EMailAttachment02FileOid { get; set; }

  /// <summary>
  /// These three are nullable, unlike the ShopSettingsModel fields with matching names, so a row
  /// can store no value for them.
  /// </summary>
  public bool? GuaranteeLabelsEnabledOverride { get; set; }

  public int? LegalGuaranteeNoticePlacementOverride { get; set; }

  public int? LegalGuaranteeNoticeDisplayModeOverride { get; set; }

  public int LegalGuaranteeNoticeSource { get; set; }

  public string? LegalGuaranteeNoticeFileOid { get; set; }

  public string? LegalGuaranteeNoticeLanguageCode { get; set; }

  public string? LegalGuaranteeNoticeAlternativeText { get; set; }

  [OneToMany ( CascadeOperations = CascadeOperation.All )]
  public List<ShopPaymentMethodModel>? PaymentMethods { get; set; }

  [OneToMany ( CascadeOperations = CascadeOperation.All )]
  public List<ShopShipmentCostSetModel>? ShipmentCostSets { get; set; }

  /// <summary>
  /// The VAT factors are stored as one raw string; this class does not parse it.
  /// </summary>
  public string? VatFactorsRaw { get; set; }

  #endregion
}
