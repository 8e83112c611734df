/*
 * Maps the Settings table: shop-wide name, contact e-mail, owner postal address in multi- and
 * single-line form, backend password, invoice settings, stock flags, reCAPTCHA keys and guarantee
 * notice defaults. Unlike the other models here, the class is not sealed.
 */
using System.Diagnostics;
using SQLite;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

[Table ( "Settings" )]
[DebuggerDisplay ( "ID = {Id}, name = {ShopName}, e-mail = {EMailAddress}]" )]
public class ShopSettingsModel {

  #region P U B L I C

  [PrimaryKey]
  [AutoIncrement]
  public int? Id { get; set; }

  public string? ShopName { get; set; }

  public string? EMailAddress { get; set; }

  public string? OwnerPostalAddressMultiLine { get; set; }

  public string? OwnerPostalAddressSingleLine { get; set; }

  public string? BackendPassword { get; set; }

  public string? ShopPdfInvoice { get; set; }

  public int ShopInvoiceNumberOffset { get; set; }

  public string? ShopInvoiceLogoImage { get; set; }

  /// <summary>
  /// AllowOrdersWithZeroInStock is kept separately from UseStockManagement; both are plain flags
  /// with no link between them in this class.
  /// </summary>
  public bool UseStockManagement { get; set; }

  public bool AllowOrdersWithZeroInStock { get; set; }

  public bool ShowHelpMenu { get; set; }

  public string? ReCaptchaWebsiteKey { get; set; }

  public string? ReCaptchaSecretKey { get; set; }

  public bool GuaranteeLabelsEnabled { get; set; }

  public int LegalGuaranteeNoticePlacement { get; set; }

  public int LegalGuaranteeNoticeDisplayMode { get; set; }

  public string? LegalGuaranteeNoticeFileOid { get; set; }

  /// <summary>
  /// A new instance starts with "de"; a value read from the table replaces it.
  /// </summary>
  public string? LegalGuaranteeNoticeLanguageCode { get; set; } = "de";

  #endregion
}
