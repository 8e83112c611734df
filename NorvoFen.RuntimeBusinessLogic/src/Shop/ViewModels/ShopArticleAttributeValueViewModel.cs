/*
 * Holds a ShopArticleAttributeValueModel beside four display strings; all properties are freely
 * settable and nothing here keeps them in step with the model.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using ZetaAsync;








namespace NorvoFen.RuntimeBusinessLogic.Shop.ViewModels
{
  public sealed class ShopArticleAttributeValueViewModel
  {
    public ShopArticleAttributeValueModel Model { get; set; }
    public String Name { get; set; }
    public String Type { get; set; }
    public String Article { get; set; }
    public String Value { get; set; }
  }
}
