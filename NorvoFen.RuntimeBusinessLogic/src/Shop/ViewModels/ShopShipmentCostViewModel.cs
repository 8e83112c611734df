/*
 * Pairs a ShopShipmentCostModel with name, kind, value, amount and active flag, all as plain
 * strings that nothing here validates or writes back.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using ZetaAsync;







namespace NorvoFen.RuntimeBusinessLogic.Shop.ViewModels
{
  public sealed class ShopShipmentCostViewModel
  {
    public ShopShipmentCostModel Model { get; set; }
    public String Name { get; set; }
    public string Kind { get; set; }
    public string Value { get; set; }
    public String Amount { get; set; }
    public string IsActive { get; set; }
  }
}
