/*
 * Couples a ShopArticleAttributeModel with its name, type and filter search text as plain settable
 * strings, with no logic of its own.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using ZetaAsync;







namespace NorvoFen.RuntimeBusinessLogic.Shop.ViewModels
{
  public sealed class ShopArticleAttributeViewModel
  {
    public ShopArticleAttributeModel Model { get; set; }
    public String Name { get; set; }
    public String Type { get; set; }
    public String FilterSearchString { get; set; }
  }
}
