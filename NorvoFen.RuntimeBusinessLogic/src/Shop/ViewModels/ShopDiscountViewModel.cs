/*
 * Holds a ShopDiscountModel next to Code, AmountIntelli, IsActive, From and Until, each kept as a
 * string, so no typed value is checked here.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using ZetaAsync;



namespace NorvoFen.RuntimeBusinessLogic.Shop.ViewModels
{
  public sealed class ShopDiscountViewModel
  {
    public ShopDiscountModel Model { get; set; }
    public String Code { get; set; }
    public String AmountIntelli { get; set; }
    public String IsActive { get; set; }
    public String From { get; set; }
    public String Until { get; set; }
  }
}
