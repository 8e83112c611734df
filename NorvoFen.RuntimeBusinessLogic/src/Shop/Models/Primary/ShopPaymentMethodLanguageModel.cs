/*
 * Maps the PaymentMethodLanguages table; each row holds only its Id and the PaymentMethodId that
 * ties it to its payment method.
 */
using System.Diagnostics;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

[Table ( "PaymentMethodLanguages" )]
[DebuggerDisplay ( "ID = {Id}" )]
public sealed class ShopPaymentMethodLanguageModel {

  #region P U B L I C

  [PrimaryKey]
  [AutoIncrement]
  public int? Id { get; set; }

  [ForeignKey ( typeof ( ShopPaymentMethodModel ) )]
  public int PaymentMethodId { get; set; }

  [ManyToOne]
  public ShopPaymentMethodModel? PaymentMethod { get; set; }

  #endregion
}
