/*
 * Stores shipment cost rows through LocalBaseController; its automation aliases call StoreCore,
 * DeleteCore and GetAll with fixed flag arguments.
 */
namespace NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary
{
    using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
    using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
    using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

    public sealed class ShopShipmentCostController : LocalBaseController<ShopShipmentCostModel>
    {
        public ShopShipmentCostController(ShopContext context)
            : base(context, true, true, true)
        {
        }

        // === ALIAS-METHODEN FÜR AUTOMATIONSCODE ===

        public void StoreForAutomation(ShopShipmentCostModel model)
        {
            this.StoreCore(model, true, false);
        }

        public void DeleteForAutomation(ShopShipmentCostModel model)
        {
            this.DeleteCore(model, true, false);
        }

        public ShopShipmentCostModel[] GetAllForAutomation()
        {
            return this.GetAll(true);
        }

        // === ENDE DER ALIAS-METHODEN ===
    }
}
