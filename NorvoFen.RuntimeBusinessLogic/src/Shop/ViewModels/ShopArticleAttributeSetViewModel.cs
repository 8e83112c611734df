/*
 * Pairs a ShopArticleAttributeSetModel with display strings; ToString returns Name, so formatting
 * the object as text shows that name, or null when it is unset.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using ZetaAsync;








namespace NorvoFen.RuntimeBusinessLogic.Shop.ViewModels
{
  public sealed class ShopArticleAttributeSetViewModel
  {
    public ShopArticleAttributeSetModel Model { get; set; }
    public String Name { get; set; }
    public String FilterSearchString { set; get; }

    public override String ToString()
    {
      return Name;
    }
  }
}
