/*
 * Controller for stored payment-method records that adds nothing of its own: reading and storing
 * come entirely from LocalBaseController.
 */
using ZetaLongPaths;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
using NorvoFen.RuntimeBusinessLogic.Shop.Models;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Texts;
using NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;
using NorvoFen.RuntimeBusinessLogic.Shop.Preparation.Single;
using NorvoFen.RuntimeBusinessLogic.Shop.Rendering;
using NorvoFen.RuntimeBusinessLogic.Shop.ViewModels;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Controllers
{
	public sealed class ShopPaymentMethodController : LocalBaseController<ShopPaymentMethodModel>
	{
		/// <summary>
		/// Passes the shop context and three true flags to the base, like the other shop
		/// controllers here.
		/// </summary>
		public ShopPaymentMethodController(ShopContext context) : base(context, true, true, true)
		{
		}
	}
}
