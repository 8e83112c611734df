/*
 * Holds one shop text for display: its model and ShopTextInfo, category, name, full and excerpt
 * forms of the value, the stored and default values, and a filter string. The debugger labels it
 * by Info.Key and Model.Value.
 */
using System;
using System.Diagnostics;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Texts;
using ZetaShortPaths;









namespace NorvoFen.RuntimeBusinessLogic.Shop.ViewModels
{
  [DebuggerDisplay("{Info.Key} = {Model.Value}")]
  public sealed class ShopTextViewModel
  {
    public ShopTextModel Model { get; set; }
    public ShopTextInfo Info { get; set; }
    public String Category { get; set; }
    public String Name { get; set; }
    public String ValueFullIntelli { get; set; }
    public String ValueExcerpt { get; set; }
    public String ValueFromDB { get; set; }
    public String ValueDefault { get; set; }
    public String FilterSearchString { set; get; }
  }
}
