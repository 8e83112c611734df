/*
 * Stores shipment cost sets per legal entity. It adds automation aliases with fixed flags, a
 * lookup by id and a list of the country codes the sets of one legal entity already use.
 */
namespace NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary
{
    using System.Collections.Generic;
    using System.Linq;
    using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
    using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
    using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

    public sealed class ShopShipmentCostSetController : LocalBaseController<ShopShipmentCostSetModel>
    {
        public ShopShipmentCostSetController(ShopContext context)
            : base(context, true, true, true)
        {
        }

        // === ALIAS-METHODEN FÜR AUTOMATIONSCODE ===

        public void StoreForAutomation(ShopShipmentCostSetModel model)
        {
            this.StoreCore(model, true, false);
        }

        public void DeleteForAutomation(ShopShipmentCostSetModel model)
        {
            this.DeleteCore(model, true, false);
        }

        public ShopShipmentCostSetModel[] GetAllForAutomation()
        {
            return this.GetAll(true);
        }
        // === ENDE DER ALIAS-METHODEN ===

        public IEnumerable<string> GetAllUsedCountryCodes(
            ShopLegalEntityModel legalEntity,
            int ignoreShipmentCostSetId = 0)
        {
            // Collects the country codes of the entity's non-catch-all sets, leaving out the set
            // with ignoreShipmentCostSetId. Duplicates are kept, and it returns null if GetAll
            // does. For example, sets A {DE, AT} and B {CH} with A ignored give {CH}.
            ShopShipmentCostSetModel[] sets = this.GetAll();

            if (sets is null)
            {
                return null;
            }

            return sets.Where(m => m is not null
                && m.LegalEntityId == legalEntity.Id
                && m.Id != ignoreShipmentCostSetId
                && m.IsCatchAllCountries == false)
                .SelectMany(m => m.CountryCodes ?? new List<string>())
                .Where(m => m is not null)
                .ToList();
        }

        public ShopShipmentCostSetModel GetById(int id)
        {
            // Loads every set and returns the first with that id, or null if none matches.
            return this.GetAll().FirstOrDefault(l => l.Id == id);
        }
    }
}
