/*
 * Bundles a ShopArticleVariantModel with text for its article, price, EAN, weight, name, options
 * and ImageOid; these are strings only, and nothing converts them back to the model.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;
using ZetaAsync;







namespace NorvoFen.RuntimeBusinessLogic.Shop.ViewModels
{
  public sealed class ShopArticleVariantViewModel
  {
    public ShopArticleVariantModel Model { get; set; }
    public String Article { get; set; }
    public String Price { get; set; }
    public String Ean { get; set; }
    public String Weight { get; set; }
    public String Name { get; set; }
    public String Options { get; set; }
    public String ImageOid { get; set; }
  }
}
