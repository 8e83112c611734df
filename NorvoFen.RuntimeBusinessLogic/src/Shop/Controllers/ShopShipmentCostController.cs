/*
 * Controller for stored shipment-cost records; its Store override only forwards to
 * LocalBaseController, so reading and storing behave exactly as in the base.
 */
using Ralvenor.VoyagerLibrary.Data;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
using NorvoFen.RuntimeBusinessLogic.Shop.Models;
using NorvoFen.RuntimeBusinessLogic.Shop.Preparation.Single;
using NorvoFen.RuntimeBusinessLogic.Shop.Rendering;
using NorvoFen.RuntimeBusinessLogic.Shop.ViewModels;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Controllers
{
	public sealed class ShopShipmentCostController : LocalBaseController<ShopShipmentCostModel>
	{
		public ShopShipmentCostController(ShopContext context) : base(context, true, true, true)
		{
		}

		public override void Store(ShopShipmentCostModel model)
		{
			// No extra steps are run before or after the base store.
			base.Store(model);
		}
	}
}
