/*
 * Pairs a ShopPaymentMethodModel with name, type, active flag, amount and filter search text, each
 * kept as a settable string with no checks.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using ZetaAsync;







namespace NorvoFen.RuntimeBusinessLogic.Shop.ViewModels
{
  public sealed class ShopPaymentMethodViewModel
  {
    public ShopPaymentMethodModel Model { get; set; }
    public String Name { get; set; }
    public String Type { get; set; }
    public String IsActive { get; set; }
    public String Amount { get; set; }
    public String FilterSearchString { set; get; }
  }
}
