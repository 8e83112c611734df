/*
 * Pairs a ShopShipmentCostSetModel with its name and active flag, both kept only as strings.
 */
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using ZetaAsync;



namespace NorvoFen.RuntimeBusinessLogic.Shop.ViewModels
{
  public sealed class ShopShipmentCostSetViewModel
  {
    public ShopShipmentCostSetModel Model { get; set; }
    public string Name { get; set; }
    public string IsActive { get; set; }
  }
}
