/*
 * Extension methods for an attribute value stored on an article. They link new values and their
 * language entries to their parents, build a list view model, and move the per-language Value text
 * to and from a MultiLanguageTextGroup. GetLanguage finds an entry by case-insensitive code, or
 * creates, initializes and appends one. Both the view model and the text import go through it, so
 * they can add entries to the model.
 */
using Ralvenor.VoyagerLibrary.Common;
using System;
using System.Linq;
using Ralvenor.VoyagerLibrary.Tools.Text;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.MultiLanguage;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.ViewModels;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;

public static class ShopArticleAttributeValueModelExtensions
{
    public static ShopArticleAttributeValueModel Initialize(this ShopArticleAttributeValueModel model, ShopArticleModel article, ShopContext context)
    {
        model.Article = article;
        // An article without an Id gives 0.
        model.ArticleId = article.Id ?? 0;

        return model;
    }

    public static ShopArticleAttributeValueLanguageModel Initialize(this ShopArticleAttributeValueLanguageModel model,
                                                                    ShopArticleAttributeValueModel parentModel,
                                                                    ShopContext context, bool initOnDemand = true)
    {
        model.ArticleAttributeValueId = parentModel.Id ?? 0;
        model.ArticleAttributeValue = parentModel;

        return model;
    }

    public static ShopArticleAttributeValueViewModel ToViewModel(this ShopArticleAttributeValueModel model, ShopContext context)
    {
        var defaultLegalEntity = new ShopLegalEntityController(context).GetDefaultEntity();
        var defaultLanguageCode = defaultLegalEntity.LanguageCode;

        // The attribute name and the value come through GetLanguage calls that create a
        // default-language entry if missing. ArticleAttribute and Article must be set, because
        // they are dereferenced without a null check.
        var viewModel = new ShopArticleAttributeValueViewModel
        {
            Model   = model,
            Name    = model.ArticleAttribute.GetLanguage(defaultLanguageCode, context).Name,
            Article = model.Article.GetLanguage(defaultLanguageCode, context).Name,
            Value   = model.GetLanguage(defaultLanguageCode, context).Value,
            Type    = model.ArticleAttribute.Type.GetEnumDescription()
        };

        return viewModel;
    }

    public static MultiLanguageTextGroup ToMultiLanguageText(this ShopArticleAttributeValueModel model, ShopContext context)
    {
        var textGroup = new MultiLanguageTextGroup();
        // A null model or a null Languages list yields an empty group.
        model?.Languages?.ForEach(l =>
        {
            textGroup["Value"][l.LanguageCode].Text   = l.Value;
        });
        return textGroup;
    }

    public static void FromMultiLanguageText(this ShopArticleAttributeValueModel model, MultiLanguageTextGroup textGroup, ShopContext context)
    {
        textGroup.Texts.ForEach(text =>
        {
            text.Items.ForEach(item =>
            {
                // The entry is created before the key is checked, so an unknown key still leaves a
                // new entry behind; "Value" is the only key accepted.
                var language = model.GetLanguage(item.LanguageCode, context);
                var value = text.Key switch
                {
                    "Value" => item.Text,
                    _       => throw new ArgumentOutOfRangeException(nameof(text.Key), text.Key, null)
                };
                language.Value = value;
            });
        });
    }

    public static ShopArticleAttributeValueLanguageModel GetLanguage(this ShopArticleAttributeValueModel model, string languageCode, ShopContext context, bool initOnDemand = true)
    {
        // Matching ignores case; when no entry matches, a new one is linked to this value and
        // appended, and the Languages list is created if it is null.
        var language = model.Languages?.FirstOrDefault(l => l.LanguageCode.EqualsNoCase(languageCode));
        if (language == null)
        {
            language = new ShopArticleAttributeValueLanguageModel
            {
                LanguageCode = languageCode
            };
            language.Initialize(model, context, initOnDemand);

            (model.Languages ??= new()).Add(language);
        }
        return language;
    }
}
