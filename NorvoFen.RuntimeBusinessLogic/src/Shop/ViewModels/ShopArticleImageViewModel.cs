/*
 * Wraps a ShopArticleImageModel for reordering: callers edit the integer OrderPosition here, and
 * StoreOrderPosition copies it onto the model before asking the model to store itself.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;
using ZetaAsync;







namespace NorvoFen.RuntimeBusinessLogic.Shop.ViewModels
{
  public sealed class ShopArticleImageViewModel : ZetaAsync.IOrderPosition
  {
    public ShopArticleImageModel Model { get; set; }
    public String ImageOid { get; set; }
    public int OrderPosition { get; set; }

    public void StoreOrderPosition(ZetaAsync.OrderPositionStoreInformation information)
    {
      this.Model.OrderPosition = this.OrderPosition;
      this.Model.StoreOrderPosition(information);
    }
  }
}
