/*
 * Extension methods that give a new discount its default settings, format it for display, and copy
 * its per-entry amounts into and out of a MultiLanguageTextGroup. Entries in Languages are keyed
 * by the default legal entity's currency code, not a language code. GetLanguage creates and
 * appends any missing entry, so Initialize, ToViewModel and FromMultiLanguageText can all add to
 * that list. The entry for the currency code starts at an amount of 10, which the percentage mode
 * set here shows as 10%.
 */
using System.Xml.Serialization;
using Ralvenor.VoyagerLibrary.Common;
using ZetaShortPaths;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Helper;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.MultiLanguage;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.ViewModels;

namespace NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper
{
    public static class ShopDiscountModelExtensions
    {
        public static ShopDiscountModel Initialize(this ShopDiscountModel model, ShopContext context)
        {
            model.IsActive = true;
            // A new discount is active, limited to one use, and valid from today's date through
            // the date 28 days later.
            model.CreatedAt = DateTime.Now;
            model.Code = DiscountCertCodeGenerator.New(context);
            model.UsageCount = 1;
            model.LimitCount = true;

            model.LimitValidFrom = true;
            model.LimitValidUntil = true;
            model.ValidFrom = DateTime.Now.Date;
            model.ValidUntil = DateTime.Now.Date.AddDays(28);
            model.AmountMode = ShopAmountMode.Percentage;

            var legalEntity = new ShopLegalEntityController(context).GetDefaultEntity();
            model.GetLanguage(legalEntity.CurrencyCode, context);
            return model;
        }

        public static ShopDiscountLanguageModel Initialize(this ShopDiscountLanguageModel model, ShopDiscountModel parentModel, ShopContext context)
        {
            var legalEntity = new ShopLegalEntityController(context).GetDefaultEntity();
            model.DiscountId = parentModel.Id ?? 0;
            model.Discount = parentModel;

            // On a case-insensitive match the code is rewritten with the entity's own casing and
            // given the starting amount.
            if(model.LanguageCode.EqualsNoCase(legalEntity.CurrencyCode))
            {
                model.LanguageCode = legalEntity.CurrencyCode;
                model.Amount = 10;
            }
            return model;
        }

        public static ShopDiscountViewModel ToViewModel(this ShopDiscountModel model, ShopContext context)
        {
            var viewModel = new ShopDiscountViewModel
            {
                Model = model,
                Code = model.Code,
            };
            viewModel.IsActive = model.IsActive ? "✓" : "—";

            viewModel.From = model.LimitValidFrom ? model.ValidFrom.ToShortDateString() : "—";
            viewModel.Until = model.LimitValidUntil ? model.ValidUntil.ToShortDateString() : "—";

            var legalEntity = new ShopLegalEntityController(context).GetDefaultEntity();
            // This may add an entry for the currency code to model.Languages, so building a view
            // model can change the model.
            var languageModel = model.GetLanguage(legalEntity.CurrencyCode, context);

            var currencySymbol = legalEntity.CurrencyCode;
            // Absolute amounts get a space and the currency code appended, and percentages get a
            // percent sign, so an Amount of 10 in percentage mode shows the formatted 10 followed
            // by %.
            viewModel.AmountIntelli = model.AmountMode == ShopAmountMode.Absolute ? ShopHelper.FormatCurrency(languageModel?.Amount ?? 0) + " " + currencySymbol : ShopHelper.FormatCurrency(languageModel?.Amount ?? 0) + "%";

            return viewModel;
        }

        public static MultiLanguageTextGroup ToMultiLanguageText(this ShopDiscountModel model, ShopContext context)
        {
            var textGroup = new MultiLanguageTextGroup();
            model.Languages?.ForEach(l =>
            {
                textGroup[nameof(ShopDiscountLanguageModel.Amount)][l.LanguageCode].SetDecimal(l.Amount);
            });
            return textGroup;
        }
        public static void FromMultiLanguageText(this ShopDiscountModel model, MultiLanguageTextGroup textGroup, ShopContext context)
        {
            textGroup.Texts.ForEach(text =>
            {
                text.Items.ForEach(item =>
                {
                    // This runs before the key check, so a key other than Amount still adds a
                    // missing entry before the exception is thrown.
                    var l = model.GetLanguage(item.LanguageCode, context);
                    switch (text.Key)
                    {
                        case nameof(ShopDiscountLanguageModel.Amount):
                            l.Amount = item.GetDecimal();
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(text.Key), text.Key, null);
                    }
                });
            });
        }

        public static ShopDiscountLanguageModel GetLanguage(this ShopDiscountModel model, string languageCode, ShopContext context)
        {
            var result = model.Languages?.FirstOrDefault(l => l.LanguageCode.EqualsNoCase(languageCode));

            if (result == null)
            {
                result = new ShopDiscountLanguageModel
                {
                    LanguageCode = languageCode,
                }.Initialize(model, context);
                model.Languages ??= new();
                model.Languages.Add(result);
            }

            return result;
        }
    }
}
