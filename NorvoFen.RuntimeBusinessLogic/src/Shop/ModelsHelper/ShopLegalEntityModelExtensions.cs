/*
 * Fills new legal entities with defaults taken from a legal entity controller, projects entities
 * into a view model, and keeps VAT factors as one semicolon-separated string in the invariant
 * culture. SetVatFactors writes that string and GetVatFactors parses it back into decimals, so a
 * list written by one is read back by the other. Initialize seeds a single default factor through
 * SetVatFactors.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.ViewModels;

namespace NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper
{
    public static class ShopLegalEntityModelExtensions
    {
        public static ShopLegalEntityModel Initialize(
            this ShopLegalEntityModel model,
            ShopContext context)
        {
            var controller = new ShopLegalEntityController(context);
            // The name is one past the current entity count, so with 3 entities the new one is
            // "Mandant 4". The name is not checked against existing names, so after a deletion it
            // can repeat one.
            int count = controller.CountAllLegelEntities();
            model.Name = $"Mandant {count + 1}";
            model.LanguageCode = controller.DefaultLanguageCode;
            model.CurrencyCode = controller.DefaultCurrencyCode;
            // Only one factor is seeded, and it goes through SetVatFactors so VatFactorsRaw gets
            // its invariant-culture text.
            model.SetVatFactors(new decimal[] { controller.DefaultVatFactor1 });
            model.ThousandsSeparator = controller.DefaultThousandsSeparator;
            model.DecimalSeparator = controller.DefaultDecimalSeparator;
            return model;
        }

        public static ShopLegalEntityViewModel ToViewModel(
            this ShopLegalEntityModel model,
            ShopContext context)
        {
            return new ShopLegalEntityViewModel
            {
                Model = model,
                Name = model.Name,
                CurrencyCode = model.CurrencyCode,
                LanguageCode = model.LanguageCode
            };
        }

        public static decimal[] GetVatFactors(this ShopLegalEntityModel model)
        {
            // A null model, or a null, empty or whitespace raw string, gives an empty array and
            // never null.
            if (!string.IsNullOrWhiteSpace(model?.VatFactorsRaw))
            {
                // Empty segments are dropped, so "19;;7;" yields two factors. Each piece is read
                // with the invariant culture, so "7.5" is seven and a half whatever the user's
                // locale.
                return model.VatFactorsRaw.Split(';')
                                        .Where(v => !string.IsNullOrWhiteSpace(v))
                                        .Select(v => ConvertHelper.ToDecimal(v.Trim(), CultureInfo.InvariantCulture,
                                                                        NumberStyles.AllowLeadingWhite |
                                                                        NumberStyles.AllowTrailingWhite |
                                                                        NumberStyles.AllowLeadingSign |
                                                                        NumberStyles.AllowTrailingSign |
                                                                        NumberStyles.AllowDecimalPoint |
                                                                        NumberStyles.AllowThousands |
                                                                        NumberStyles.AllowExponent))
                                        .ToArray();
            }
            return Array.Empty<decimal>();
        }

        public static void SetVatFactors(this ShopLegalEntityModel model, IEnumerable<decimal> vatFactors)
        {
            // A null sequence stores null and an empty sequence stores an empty string, and both
            // read back as an empty array. For example {19m, 7.5m} is stored as "19;7.5".
            model.VatFactorsRaw = vatFactors == null ? null : string.Join(";", vatFactors.Select(v => v.ToString(CultureInfo.InvariantCulture)));
        }

        public static bool IsSelectableVatFactor(decimal factor)
        {
            // Zero counts as selectable, so only negative factors are excluded.
            return factor >= 0m;
        }

    }

}
