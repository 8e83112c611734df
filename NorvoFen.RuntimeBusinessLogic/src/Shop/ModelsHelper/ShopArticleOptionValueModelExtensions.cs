/*
 * Extension methods that keep per-language records of an article option value and move their text
 * to view models and multi-language text groups. The hub is the three-argument GetLanguage: it
 * finds a language record case-insensitively and, if none exists, builds one through the language
 * Initialize and appends it to Languages. Initialize, GetLanguage without a code, and ToViewModel
 * without a code all use the default legal entity's language. Only the key "Value" is accepted
 * when reading back a text group.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;

using Infrastructure;
using Shop.Controllers.Primary;
using Shop.Models.Primary;
using Shop.ViewModels;
using Models.MultiLanguage;
using ZetaShortPaths;

public static class ShopArticleOptionValueModelExtensions
{
	/// <summary>
	/// Links the value to its parent option (a null parent Id becomes 0). As a side effect, it adds
	/// a language record for the default legal entity's language if one is missing.
	/// </summary>
	public static ShopArticleOptionValueModel Initialize(
		this ShopArticleOptionValueModel model,
		ShopArticleOptionModel parent, ShopContext context
		, bool initOnDemand = true)
	{
		model.ArticleOption = parent;
		model.ArticleOptionId = parent.Id.GetValueOrDefault();

		ShopLegalEntityController lec = new(context);
		ShopLegalEntityModel def = lec.GetDefaultEntity();
		model.GetLanguage(def.LanguageCode, context, initOnDemand);
		
		return model;
	}
	
	public static ShopArticleOptionValueLanguageModel Initialize(
		this ShopArticleOptionValueLanguageModel model,
		ShopArticleOptionValueModel? parentModel, ShopContext context
		, bool initOnDemand = true)
	{
		// With initOnDemand set, the placeholder text is numbered one past the parent option's
		// current value count, so two values give "Wert 3". Otherwise the text stays null.
		model.Value = initOnDemand
			? $"Wert {(parentModel?.ArticleOption?.Values?.Count ?? 0) + 1}"
			: null;
		model.ArticleOptionValueId = parentModel?.Id ?? 0;
		model.ArticleOptionValue = parentModel;
		
		return model;
	}
	
	public static ShopArticleOptionValueViewModel ToViewModel(
		this ShopArticleOptionValueModel model,
		ShopContext context
		, string? languageCode = null
		, bool initOnDemand = true)
	{
		// A null or empty code falls back to the default legal entity's language code.
		var lc = string.IsNullOrEmpty(languageCode)
			? new ShopLegalEntityController(context).GetDefaultEntity()?.LanguageCode
			: languageCode;

		ShopArticleOptionValueLanguageModel l = model.GetLanguage(lc, context, initOnDemand);

		return new ShopArticleOptionValueViewModel
		{
			Model = model
			, Value = l.Value
		};
	}
	
	public static MultiLanguageTextGroup ToMultiLanguageText(
		this ShopArticleOptionValueModel model,
		ShopContext context)
	{
		var textGroup = new MultiLanguageTextGroup();

		// A null Languages list yields an empty group.
		model.Languages?.ForEach(l =>
		{
			textGroup["Value"][l.LanguageCode].Text = l.Value;
		});
		
		return textGroup;
	}
	
	public static void FromMultiLanguageText(
		this ShopArticleOptionValueModel model,
		MultiLanguageTextGroup textGroup,
		ShopContext context
		, bool initOnDemand = true)
	{
		textGroup.Texts.ForEach(text =>
		{
			text.Items.ForEach(item =>
			{
				ShopArticleOptionValueLanguageModel l = model.GetLanguage(item.LanguageCode, context, initOnDemand);
				
				// Any key other than "Value" throws. The language record has already been created
				// by then, and items handled earlier keep their new text.
				l.Value =
					text.Key == "Value" ? item.Text
					: throw new ArgumentOutOfRangeException(nameof(text.Key), text.Key, null)
					;
				
			});
		});
	}
	
	public static ShopArticleOptionValueLanguageModel GetLanguage(
		this ShopArticleOptionValueModel model,
		ShopContext context
		, bool initOnDemand = true)
	{
		ShopLegalEntityController lec = new(context);
		ShopLegalEntityModel def = lec.GetDefaultEntity();

		return model.GetLanguage(def.LanguageCode, context, initOnDemand);
	}
	
	public static ShopArticleOptionValueLanguageModel GetLanguage(
		this ShopArticleOptionValueModel model,
		string languageCode,
		ShopContext context
		, bool initOnDemand = true)
	{
		// The first case-insensitive match wins if codes repeat.
		var l = model.Languages?.FirstOrDefault(l => l.LanguageCode.EqualsNoCase(languageCode));

		if (l == null)
		{
			// The list is created on first use, so the new record is found by later calls.
			l = new ShopArticleOptionValueLanguageModel { LanguageCode = languageCode }
				.Initialize(model, context, initOnDemand);
			(model.Languages ??= []).Add(l);
		}

		return l;
	}
}
