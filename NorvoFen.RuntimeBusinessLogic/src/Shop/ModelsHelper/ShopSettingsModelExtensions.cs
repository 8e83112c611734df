/*
 * Fills a new shop settings model with its starting values and returns the same instance.
 */
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.OptionValues;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

namespace NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper
{
    public static class ShopSettingsModelExtensions
    {
        public static ShopSettingsModel Initialize(this ShopSettingsModel model)
        {
            // Defaults for new shop settings. Invoice numbering starts with an offset of 10000.
            model.ShopPdfInvoice = "manual-backend";
            model.ShopInvoiceNumberOffset = 10000;
            // Returning the model lets the call be chained onto its construction.
            return model;
        }

    }
}
