/*
 * Carries one option value for display: its model and ShopOptionValueInfo, category, name, full
 * and excerpt text, stored and default values, and a filter string. The debugger labels it by
 * Info.Key and Model.Value.
 */
using System.Diagnostics;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.OptionValues;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using ZetaAsync;








namespace NorvoFen.RuntimeBusinessLogic.Shop.ViewModels
{
  [DebuggerDisplay("{Info.Key} = {Model.Value}")]
  public sealed class ShopOptionValueViewModel
  {
    public ShopOptionValueModel Model { get; set; }
    public ShopOptionValueInfo Info { get; set; }
    public string Category { get; set; }
    public string Name { get; set; }
    public string ValueFullIntelli { get; set; }
    public string ValueExcerpt { get; set; }
    public string ValueFromDB { get; set; }
    public string ValueDefault { get; set; }
    public string FilterSearchString { set; get; }
  }
}
