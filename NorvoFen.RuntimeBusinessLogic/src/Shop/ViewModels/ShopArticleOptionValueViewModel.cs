/*
 * Presents an option value ordered by a fractional position that the model keeps as a scaled
 * integer. The float OrderPosition divides or multiplies by Factor, and the comparers sort by that
 * position. StoreOrderPosition persists the whole model through a
 * ShopArticleOptionValueController, creating a shop context from the web project when none is
 * supplied.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaAsync;







namespace NorvoFen.RuntimeBusinessLogic.Shop.ViewModels
{
  [DebuggerDisplay("Value = {Value}, order position = {internalOrderPosition}")]
  public sealed class ShopArticleOptionValueViewModel : ZetaAsync.IOrderPositionFloat,
                                                        IComparer<ShopArticleOptionValueViewModel>, IComparable,
                                                        IComparable<ShopArticleOptionValueViewModel>
  {
    /// <summary>
    /// Scale between the fractional position and the stored integer: 1.5 is stored as 150000, and
    /// the int cast cuts off digits past the fifth decimal, so 0.000015 is stored as 1.
    /// </summary>
    const double Factor = 100000d;

    public ShopArticleOptionValueModel Model { get; set; }
    public String Value { get; set; }

    public override String ToString()
    {
      return Value;
    }



    /// <summary>
    /// Exposes the explicitly implemented position so the DebuggerDisplay attribute above the class
    /// can show it.
    /// </summary>
    double internalOrderPosition
    {
      get { return ((ZetaAsync.IOrderPositionFloat)this).OrderPosition; }
    }
    void ZetaAsync.IOrderPositionFloat.StoreOrderPosition(ZetaAsync.OrderPositionStoreInformation information)
    {
      OrderPositionHelper.SafeStoreOrderPosition(
        information,
        () =>
        {
          // Prefers the context passed in; otherwise one is made from the web project, and with
          // neither the store fails with an exception.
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

          var c = new ShopArticleOptionValueController(shopContext);
          c.Store(Model);

          return;
        });
    }

    double ZetaAsync.IOrderPositionFloat.OrderPosition
    {
      get { return ((Model.OrderPosition / Factor)); }
      set { Model.OrderPosition = (int)((value * Factor)); }
    }

    int IComparer<ShopArticleOptionValueViewModel>.Compare(ShopArticleOptionValueViewModel x, ShopArticleOptionValueViewModel y)
    {
      // A null entry counts as position -1, so it sorts before any value at 0 or above.
      double xNumber = x == null ? -1 : ((ZetaAsync.IOrderPositionFloat)x).OrderPosition;
      double yNumber = y == null ? -1 : ((ZetaAsync.IOrderPositionFloat)y).OrderPosition;

      return xNumber.CompareTo(yNumber);
    }
    int IComparable<ShopArticleOptionValueViewModel>.CompareTo(ShopArticleOptionValueViewModel other)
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
