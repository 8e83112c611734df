/*
 * Extension methods for article variants. Initialize numbers a new variant and seeds its
 * per-language prices and its weight from the article's last variant, or from the article itself
 * when there is none. GetLanguage finds a language record case-insensitively or creates one,
 * setting its guarantee mode and linking it back to the variant. ToViewModel sorts option values
 * and builds display strings in the default legal entity's language and currency. The
 * multi-language mapping carries only Price and NonReducedPrice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Shop.ViewModels;

namespace NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;

using Infrastructure;
using Shop.Controllers.Optimized;
using Shop.Controllers.Primary;
using Shop.Models.Optimized;
using Shop.Models.Primary;
using Shop.ViewModels;
using Models.MultiLanguage;
using Upgrading;
using ZetaShortPaths;

public static class ShopArticleVariantModelExtensions
{
	public static ShopArticleVariantModel Initialize(
		this ShopArticleVariantModel model,
		ShopArticleModel parent, ShopContext context)
	{
		// The count is taken before this model is added, so article "A100" with two variants gives
		// "A100-V-3".
		int count = parent.Variants?.Count ?? 0;
		ShopArticleVariantModel? last = parent.Variants?.LastOrDefault();

		model.Number = $"{parent.Number}-V-{count+1}";
		model.Article = parent;
		model.ArticleId = parent.Id.GetValueOrDefault();

		// A previous variant is the price and weight template when it exists. Otherwise the
		// article's own prices and weight are used.
		if(last != null)
		{
			ShopLegalEntityController lec = new(context);

            // First a language record is created for every legal entity, so each entity has a
            // price row even when the template lacks that language.
            foreach (ShopLegalEntityModel le in lec.GetAll()!)
            {
                model.GetLanguage(le.LanguageCode, context);
            }

            // The template's language codes are matched case-insensitively. Codes with no legal
            // entity still get a record created here.
            last.Languages.ForEach(l =>
			{
                ShopArticleVariantLanguageModel t = model.GetLanguage(l.LanguageCode, context);

                t.Price = l.Price;
				t.NonReducedPrice = l.NonReducedPrice;
			});

			model.Weight = last.Weight;
		}
		else
		{
			ShopLegalEntityController lec = new(context);

			foreach (ShopLegalEntityModel le in lec.GetAll()!)
			{
				model.GetLanguage(le.LanguageCode, context);
			}
			
			parent.Languages.ForEach(l =>
			{
                ShopArticleVariantLanguageModel t = model.GetLanguage(l.LanguageCode, context);

                t.Price = l.Price;
				t.NonReducedPrice = l.NonReducedPrice;
			});

			model.Weight = parent.Weight;
		}
		
		return model;
	}

	public static ShopArticleVariantLanguageModel Initialize(
		this ShopArticleVariantLanguageModel model,
		ShopArticleVariantModel parentModel, ShopContext context)
	{
		// An unsaved variant (null Id) gives 0.
		model.ArticleVariantId = parentModel.Id.GetValueOrDefault();
		model.ArticleVariant = parentModel;

		return model;
	}

	public static ShopArticleVariantViewModel ToViewModel(
		this ShopArticleVariantModel model,
		ShopContext context
		, bool initOnDemand = true)
	{
		ShopLegalEntityController lec = new(context);
        ShopLegalEntityModel def = lec.GetDefaultEntity();

        var options = model.OptionValues;
        // List.Sort reorders model.OptionValues in place. Option values are ordered by their
        // option's OrderPosition, with a null option counting as 0, so positions 1 and 2 sort in
        // that order. Ties are broken by the options' default-language names, compared
        // case-insensitively, and a null first name counts as equal. With initOnDemand, this
        // lookup may add language records to the options.
        options?.Sort((a, b) =>
        {
            var aos = a.ArticleOption;
            var bos = b.ArticleOption;
            int apos = aos?.OrderPosition ?? 0;
            int bpos = bos?.OrderPosition ?? 0;

            return apos == bpos
                ? aos?.GetLanguage(def.LanguageCode, context, initOnDemand)?.Name
                    ?.CompareNoCase(bos?.GetLanguage(def.LanguageCode, context, initOnDemand)?.Name)
                  ?? 0
                : apos.CompareTo(bpos);
        });

        return new ShopArticleVariantViewModel
		{
			Model = model
			, Article = $"{model.Article.Number} {model.Article.GetLanguage(def.LanguageCode, context, null).Name}"
			, Price = $"{ShopHelper.FormatCurrency(model.GetLanguage(def.LanguageCode, context).Price)} {def.CurrencyCode}"
			, Ean = model.Ean
			, Options = options is null
				? string.Empty
				: string.Join("; ", options.Select(o =>
					$"{o.ArticleOption.GetLanguage(context, initOnDemand).Name}: {o.GetLanguage(context, initOnDemand).Value}"))
			, Weight = ShopHelper.FormatWeight(model.Weight)
		};
	}

    public static ShopArticleVariantLanguageModel GetLanguage(
        this ShopArticleVariantModel model,
        string languageCode,
        ShopContext context
		)
    {
        var l = model.Languages?.FirstOrDefault(l => l.LanguageCode.EqualsNoCase(languageCode));

        if (l == null)
        {
            // A new record gets its guarantee mode from
            // ShopGuaranteeDocuments.DefaultVariantGaranMode for this variant.
            l = new ShopArticleVariantLanguageModel
            {
                LanguageCode = languageCode
                ,
                LocalizedGaranMode = ShopGuaranteeDocuments.DefaultVariantGaranMode(model)
            }
                .Initialize(model, context);
            (model.Languages ??= []).Add(l);
        }

        return l;
    }

    public static MultiLanguageTextGroup ToMultiLanguageText(
		this ShopArticleVariantModel model,
		ShopContext context)
	{
		var textGroup = new MultiLanguageTextGroup();

		model.Languages?.ForEach(l =>
		{
			// Each language contributes two decimal entries under the keys read back by
			// FromMultiLanguageText.
			textGroup["Price"][l.LanguageCode].SetDecimal(l.Price);
			textGroup["NonReducedPrice"][l.LanguageCode].SetDecimal(l.NonReducedPrice);
		});
		
		return textGroup;
	}
	
	public static void FromMultiLanguageText(
		this ShopArticleVariantModel model,
		MultiLanguageTextGroup textGroup,
		ShopContext context)
	{
		textGroup.Texts.ForEach(text =>
		{
			text.Items.ForEach(item =>
			{
				ShopArticleVariantLanguageModel l = model.GetLanguage(item.LanguageCode, context);
				
				// Only "Price" and "NonReducedPrice" are accepted. Any other key throws after the
				// language record has been created.
				switch(text.Key)
				{
					case "Price":
						l.Price = item.GetDecimal();
						break;

					case "NonReducedPrice":
						l.NonReducedPrice = item.GetDecimal();
						break;

					default:
						throw new ArgumentOutOfRangeException(nameof(text.Key), text.Key, null);
				}
			});
		});
	}
}
