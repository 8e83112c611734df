/*
 * Extension methods for article options: link an option to its article, create per-language
 * entries with a placeholder name, build a short view model and convert names to and from a
 * MultiLanguageTextGroup. The string-taking GetLanguage is the shared lookup: it matches codes
 * case-insensitively and, when nothing matches, creates, initializes and appends an entry, so
 * Initialize, ToViewModel and FromMultiLanguageText can all add languages to the option. Methods
 * needing the default language ask ShopLegalEntityController for the default entity on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Tools.Text;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.MultiLanguage;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.ViewModels;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper
{
  public static class ShopArticleOptionModelExtensions
  {
    /// <summary>
    /// Sets the article link, with ArticleId 0 for an article without Id, and ensures a
    /// default-language entry exists; that entry is not returned.
    /// </summary>
    public static ShopArticleOptionModel Initialize(this ShopArticleOptionModel model, ShopArticleModel parent, ShopContext context, bool initOnDemand = true)
    {
      model.Article = parent;
      model.ArticleId = parent.Id ?? 0;

      var defaultLegalEntity = new ShopLegalEntityController(context).GetDefaultEntity();
      model.GetLanguage(defaultLegalEntity.LanguageCode, context, initOnDemand);

      return model;
    }

    public static ShopArticleOptionLanguageModel Initialize(this ShopArticleOptionLanguageModel model, ShopArticleOptionModel parentModel, ShopContext context, bool initOnDemand = true)
    {
      var countOfOption = parentModel.Article?.Options?.Count ?? 0;
      // Example: an article with 2 options names the entry "Option 3"; a null article or Options
      // list counts as 0. With initOnDemand false the name stays null.
      model.Name = initOnDemand ? $"Option {countOfOption + 1}" : null;
      model.ArticleOptionId = parentModel.Id ?? 0;
      model.ArticleOption = parentModel;
      return model;
    }

    public static ShopArticleOptionViewModel ToViewModel(this ShopArticleOptionModel model, ShopContext context, bool initOnDemand = true)
    {
      var defaultLegalEntity = new ShopLegalEntityController(context).GetDefaultEntity();


      // Name falls back to an empty string; Values joins each value's default-language text,
      // ordered by OrderPosition and then by Id with null as 0, with "; ", passes it through
      // SubstringIntelligent with 100 and "…", and is empty when Values is null.
      return new ShopArticleOptionViewModel
      {
        Model = model,
        Name = model.GetLanguage(defaultLegalEntity.LanguageCode, context, initOnDemand)?.Name ?? string.Empty,
        Values = model.Values == null
          ? string.Empty
          : string.Join("; ", model.Values.OrderBy(v => v.OrderPosition).ThenBy(v => v.Id ?? 0).Select(v=>v.GetLanguage(defaultLegalEntity.LanguageCode ?? string.Empty, context, initOnDemand).Value)).SubstringIntelligent(100, "…") ?? string.Empty
      };
    }

    public static MultiLanguageTextGroup ToMultiLanguageText(this ShopArticleOptionModel model, ShopContext context)
    {
      var textGroup = new MultiLanguageTextGroup();

      model.Languages?.ForEach(l =>
      {
        // A null language code is stored under the empty-string key.
        textGroup[nameof(ShopArticleOptionLanguageModel.Name)][l.LanguageCode ?? string.Empty].Text = l.Name;
      });
      return textGroup;
    }

    public static void FromMultiLanguageText(this ShopArticleOptionModel model, MultiLanguageTextGroup textGroup, ShopContext context, bool initOnDemand = true)
    {
      textGroup.Texts.ForEach(text =>
      {
        text.Items.ForEach(item =>
        {
          var language = model.GetLanguage(item.LanguageCode, context, initOnDemand);
          // Only the Name key is accepted; any other throws before assigning, though GetLanguage
          // may already have created the language entry.
          language.Name = text.Key switch
          {
              nameof(ShopArticleOptionLanguageModel.Name) => item.Text,
              _ => throw new ArgumentOutOfRangeException("Key", text.Key, null)
          };
        });
      });
    }

    public static ShopArticleOptionLanguageModel GetLanguage(this ShopArticleOptionModel model, ShopContext context, bool initOnDemand = true)
    {
      var defaultLegalEntity = new ShopLegalEntityController(context).GetDefaultEntity();
      return model.GetLanguage(defaultLegalEntity.LanguageCode, context, initOnDemand);
    }

    public static ShopArticleOptionLanguageModel GetLanguage(this ShopArticleOptionModel model, string languageCode, ShopContext context, bool initOnDemand = true)
    {
      var localModel = model.Languages?.FirstOrDefault(l => l.LanguageCode.EqualsNoCase(languageCode));
      if (localModel == null)
      {
        localModel = Initialize(
        new ShopArticleOptionLanguageModel
        {
          LanguageCode = languageCode,
        }
        , model, context, initOnDemand);
        if (model.Languages == null)
          model.Languages = new List<ShopArticleOptionLanguageModel>();
        model.Languages.Add(localModel);
      }

      return localModel;
    }
  }
}
