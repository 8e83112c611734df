/*
 * Presents an article option whose fractional order position is stored in the model as an integer
 * scaled by Factor. Comparers sort by that position. StoreOrderPosition saves the whole model
 * through a ShopArticleOptionController, using the shop context from the store information or,
 * failing that, one made from its web project.
 */
using System;
using System.Collections.Generic;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaAsync;








namespace NorvoFen.RuntimeBusinessLogic.Shop.ViewModels
{
  public sealed class ShopArticleOptionViewModel : ZetaAsync.IOrderPositionFloat,
                                                   IComparer<ShopArticleOptionViewModel>, IComparable,
                                                   IComparable<ShopArticleOptionViewModel>
  {
    /// <summary>
    /// Position 2.25 becomes 225000 in the model and reads back as 2.25; the int cast drops
    /// anything past the fifth decimal.
    /// </summary>
    const double Factor = 100000d;

    public ShopArticleOptionModel Model { get; set; }
    public String Name { get; set; }
    public String Values { get; set; }

    void ZetaAsync.IOrderPositionFloat.StoreOrderPosition(ZetaAsync.OrderPositionStoreInformation information)
    {
      OrderPositionHelper.SafeStoreOrderPosition(
        information,
        () =>
        {
          // Without either a shop context or a web project, the store fails with an exception.
          var shopContext = information.ShopContext as ShopContext;
          if (shopContext == null)
          {
            var webProject = information.WebProject as WebProject;
            if (webProject == null)
            {
              throw new Exception("No shop context found.");
            }

            shopContext = webProject.CreateShopContext();
          }

          // The OrderPosition setter has already written the new position into Model, so storing
          // the model is enough to persist it.
          var c = new ShopArticleOptionController(shopContext);
          c.Store(Model);

          return;
        });
    }

    double ZetaAsync.IOrderPositionFloat.OrderPosition
    {
      get { return ((Model.OrderPosition / Factor)); }
      set { Model.OrderPosition = (int)((value * Factor)); }
    }

    int IComparer<ShopArticleOptionViewModel>.Compare(ShopArticleOptionViewModel x, ShopArticleOptionViewModel y)
    {
      // Null counts as -1, so it sorts ahead of any option with a non-negative position.
      double xNumber = x == null ? -1 : ((ZetaAsync.IOrderPositionFloat)x).OrderPosition;
      double yNumber = y == null ? -1 : ((ZetaAsync.IOrderPositionFloat)y).OrderPosition;

      return xNumber.CompareTo(yNumber);
    }
    int IComparable<ShopArticleOptionViewModel>.CompareTo(ShopArticleOptionViewModel other)
    {
      double thisValue = ((ZetaAsync.IOrderPositionFloat)this).OrderPosition;
      double thatValue = ((ZetaAsync.IOrderPositionFloat)other).OrderPosition;

      return thisValue.CompareTo(thatValue);
    }
    int IComparable.CompareTo(object other)
    {
      double thisValue = ((ZetaAsync.IOrderPositionFloat)this).OrderPosition;
      double thatValue = ((ZetaAsync.IOrderPositionFloat)other).OrderPosition;

      return thisValue.CompareTo(thatValue);
    }
  }
}
