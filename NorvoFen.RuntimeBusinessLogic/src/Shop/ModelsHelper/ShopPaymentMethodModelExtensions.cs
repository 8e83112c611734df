/*
 * Extension methods that give a new payment method numbered defaults tied to a legal entity, and
 * turn a payment method into a list-row view model of display strings. Initialize creates a
 * controller on the given context to count the existing methods, then fills in the fields and
 * returns the same instance. ToViewModel reads the model's LegalEntity for the currency code, so
 * that reference must be set, as Initialize does.
 */
using Ralvenor.VoyagerLibrary.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Tools.Text;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Helper;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.ViewModels;

namespace NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper
{
    public static class ShopPaymentMethodModelExtensions
    {
        public static ShopPaymentMethodModel Initialize(
               this ShopPaymentMethodModel model,
               ShopLegalEntityModel legalEntity,
               ShopContext context)
        {
            // For an entity whose Id is still null, the comparison never matches, so numbering
            // starts at 1.
            var controller = new ShopPaymentMethodController(context);
            // Only payment methods of the same legal entity are counted, so numbering restarts for
            // each entity.
            int count = controller.GetAll().Count(m => m.LegalEntityId == legalEntity.Id);
            // With two methods already on the entity, the new one is "Zahlungsart 3". After a
            // deletion a name can repeat, because the count drops.
            model.Name = $"Zahlungsart {count + 1}";
            model.IsActive = true;
            // A new method starts with no surcharge: an absolute amount of zero.
            model.Amount = 0m;
            model.AmountMode = ShopAmountMode.Absolute;
            model.Type = ShopPaymentMethod.Invoice;
            model.LegalEntity = legalEntity;
            // A legal entity that has not been saved yet has a null Id and is stored as 0.
            model.LegalEntityId = legalEntity.Id.GetValueOrDefault();
            return model;
        }

        public static ShopPaymentMethodViewModel ToViewModel(
            this ShopPaymentMethodModel model,
            ShopContext context)
        {
            // In absolute mode the amount is shown with the entity's currency code. LegalEntity is
            // read only in that branch, and otherwise a percent sign is appended.
            return new ShopPaymentMethodViewModel
            {
                Model = model,
                Name = model.Name,
                FilterSearchString = model.Name + " " + model.Type.GetEnumDescription(true),
                IsActive = (model.IsActive ? "✓" : "—"),
                Type = model.Type.GetEnumDescription(true),
                Amount = (model.AmountMode == ShopAmountMode.Absolute ?
                              model.Amount.FormatCurrency() + " " + model.LegalEntity.CurrencyCode :
                              model.Amount.FormatPercentage() + "%")
            };
        }


    }
}
