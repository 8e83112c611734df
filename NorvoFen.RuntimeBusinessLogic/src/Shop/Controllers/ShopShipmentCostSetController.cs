/*
 * Controller for shipment-cost sets that adds two lookups over GetAll. One collects the country
 * codes already claimed by a legal entity's other, non-catch-all sets; the other finds a set by
 * Id.
 */
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Data;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
using NorvoFen.RuntimeBusinessLogic.Shop.Models;
using NorvoFen.RuntimeBusinessLogic.Shop.Preparation.Single;
using NorvoFen.RuntimeBusinessLogic.Shop.Rendering;
using NorvoFen.RuntimeBusinessLogic.Shop.ViewModels;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Controllers
{
	public sealed class ShopShipmentCostSetController : LocalBaseController<ShopShipmentCostSetModel>
	{
		public ShopShipmentCostSetController(ShopContext context) : base(context, true, true, true)
		{
		}

		public override void Store(ShopShipmentCostSetModel model)
		{
			base.Store(model);
		}

		public IEnumerable<string> GetAllUsedCountryCodes(ShopLegalEntityModel legalEntity, int ignoreShipmentCostSetId = 0)
		{
			// A null result from GetAll is passed on as null rather than as an empty list.
			var all = this.GetAll();
			if (all == null)
				return null;
			// Catch-all sets and the set with ignoreShipmentCostSetId are skipped, along with null
			// codes. Duplicates are kept, since no Distinct is applied.
			return all.Where(m => m != null && m.LegalEntityId == legalEntity.Id && m.Id != ignoreShipmentCostSetId && m.IsCatchAllCountries == false).SelectMany(m => m.CountryCodes).Where(m => m != null).ToList();
		}

		public ShopShipmentCostSetModel GetById(int id)
		{
			// Returns null when no set has the given id.
			return this.GetAll().FirstOrDefault(l => l.Id == id);
		}
	}
}
