/*
 * Maps the PaymentMethods table: one payment method of a legal entity. It holds the type, PayPal,
 * Stripe and invoice bank data with due days, ordering, a VAT factor selection, an amount with its
 * ShopAmountMode, and per-language rows.
 */
using System.Diagnostics;
using SQLite;
using SQLiteNetExtensions.Attributes;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Helper;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

[Table ( "PaymentMethods" )]
[DebuggerDisplay ( "ID = {Id}, name = {Name}" )]
public sealed class ShopPaymentMethodModel {

  #region P U B L I C

  [PrimaryKey]
  [AutoIncrement]
  public int? Id { get; set; }

  public string? Name { get; set; }

  public ShopPaymentMethod Type { get; set; }

  /// <summary>
  /// The PayPal, Stripe and invoice fields sit side by side, and the class does not tie them to
  /// Type, so one row can hold values for several of them.
  /// </summary>
  public string? PayPalApiUserName { get; set; }

  public string? PayPalApiPassword { get; set; }

  public string? PayPalSignature { get; set; }

  public string? StripePublicApiKey { get; set; }

  public string? StripeApiKey { get; set; }

  public string? InvoiceIban { get; set; }

  public string? InvoiceBic { get; set; }

  public string? InvoiceBankName { get; set; }

  public int InvoiceDueDays { get; set; }

  public bool IsActive { get; set; }

  public int OrderPosition { get; set; }

  public int VatFactorToUse { get; set; }

  public string? AdditionalDetails { get; set; }

  public string? PaymentInstructions { get; set; }

  public decimal Amount { get; set; }

  public ShopAmountMode AmountMode { get; set; }

  /// <summary>
  /// Must match the Id of an existing ShopLegalEntityModel; LegalEntity is filled from it only when
  /// the extension library loads children.
  /// </summary>
  [ForeignKey ( typeof ( ShopLegalEntityModel ) )]
  public int LegalEntityId { get; set; }

  [ManyToOne]
  public ShopLegalEntityModel? LegalEntity { get; set; }

  [OneToMany ( CascadeOperations = CascadeOperation.All )]
  public List<ShopPaymentMethodLanguageModel>? Languages { get; set; }

  #endregion
}
