/*
 * Extension methods that give a new shipment cost set numbered defaults for a legal entity, and
 * turn a set into a list-row view model. Initialize loads all sets through a controller and
 * filters them in memory by the entity's Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Tools.Text;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.ViewModels;

namespace NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper
{
    public static class ShopShipmentCostSetModelExtensions
    {
        public static ShopShipmentCostSetModel Initialize(
                this ShopShipmentCostSetModel model, 
                ShopLegalEntityModel legalEntity,
                ShopContext context)
        {
            // For an entity whose Id is still null, no stored set matches, so the first name gets
            // number 1.
            var controller = new ShopShipmentCostSetController(context);
            // Numbering counts only the cost sets of the same legal entity.
            int count = controller.GetAll().Count(m => m.LegalEntityId == legalEntity.Id);

            model.LegalEntity = legalEntity;
            // An entity without an Id yet is stored as 0.
            model.LegalEntityId = legalEntity.Id.GetValueOrDefault();
            // With two sets already on the entity, the new one is "Versandkosten 3". Names can
            // repeat after a deletion.
            model.Name = $"Versandkosten {count + 1}";
            model.IsActive = true;
            return model;
        }

        public static ShopShipmentCostSetViewModel ToViewModel(
            this ShopShipmentCostSetModel model,
            ShopContext context)
        {
            // Activity is shown as a check mark or a dash. The set itself stays reachable through
            // Model.
            return new ShopShipmentCostSetViewModel
            {
                Model = model,
                Name = model.Name,
                IsActive = (model.IsActive ? "✓" : "—")
            };
        }
    }
}
