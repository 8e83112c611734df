/*
 * Extension methods that prepare a new article attribute and its per-language entries, build its
 * list view model, and copy its Name and SelectListValues texts to and from a
 * MultiLanguageTextGroup. GetLanguage is the shared entry point: it finds a language entry by
 * case-insensitive code, or creates, initializes and appends one. Because of that, building the
 * view model and importing texts can both add missing entries to the model. The default language
 * comes from the default legal entity of a ShopLegalEntityController built on the given context.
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

public static class ShopArticleAttributeModelExtensions
{
    public static ShopArticleAttributeModel Initialize(this ShopArticleAttributeModel model, ShopArticleAttributeSetModel parent, ShopContext context)
    {
        // The parent set must be linked before the GetLanguage call below, because initializing
        // the default-language entry counts the attributes already in this set to build its
        // placeholder name.
        model.ArticleAttributeSet = parent;
        // A parent without an Id gives 0 here.
        model.ArticleAttributeSetId = parent.Id ?? 0;

        model.TextMultiLineRowCount = 4;

        model.NumericMinValue = 0;
        model.NumericMaxValue = 100;
        model.NumericAllowFloat = false;

        model.SelectAllowOwnValues = false;

        var defaultLegalEntity    = new ShopLegalEntityController(context).GetDefaultEntity();
        var defaultLanguageCode   = defaultLegalEntity.LanguageCode;
        // Called for its side effect: it ensures the default-language entry exists, which also
        // gives that entry its placeholder Name and SelectListValues.
        var defaultLanguageObject = GetLanguage(model, defaultLanguageCode, context);

        return model;
    }

    public static ShopArticleAttributeLanguageModel Initialize(this ShopArticleAttributeLanguageModel model, ShopArticleAttributeModel parent, ShopContext context)
    {
        var defaultLegalEntity  = new ShopLegalEntityController(context).GetDefaultEntity();
        var defaultLanguageCode = defaultLegalEntity.LanguageCode;

        // Only the default-language entry gets placeholder texts; entries for other languages keep
        // whatever the new object holds.
        if (model.LanguageCode.EqualsNoCase(defaultLanguageCode))
        {
            // The placeholder number is one past the attributes already in the set, e.g. a set
            // with 2 attributes gives "Attribut 3"; a missing set or list counts as 0.
            int anzahl = parent.ArticleAttributeSet ?.ArticleAttributes ?.Count ?? 0;
            model.Name              = $"Attribut {anzahl+1}";
            model.SelectListValues  = $"Wert 1; Wert 2; Wert 3";
        }
        model.ArticleAttributeId = parent.Id ?? 0;
        model.ArticleAttribute   = parent;

        return model;
    }
   
    public static ShopArticleAttributeViewModel ToViewModel(this ShopArticleAttributeModel model, ShopContext context)
    {
        var defaultLegalEntity   = new ShopLegalEntityController(context).GetDefaultEntity();
        var defaultLanguageCode  = defaultLegalEntity.LanguageCode;
        // May add a default-language entry to model.Languages if none exists, so building a view
        // model can change the model.
        var legalEntityLanguage  = model.GetLanguage(defaultLanguageCode, context);

        var viewModel = new ShopArticleAttributeViewModel()
        {
            Model                 = model,
            Name                  = legalEntityLanguage.Name,
            Type                  = model.Type.GetEnumDescription(),
            FilterSearchString    = legalEntityLanguage.Name + " " + model.Type.GetEnumDescription()
        };
        return viewModel;
    }


    public static MultiLanguageTextGroup ToMultiLanguageText(this ShopArticleAttributeModel model, ShopContext context)
    {
        var textGroup = new MultiLanguageTextGroup();
        // A null Languages list yields an empty group; each language contributes one Name and one
        // SelectListValues text under its code.
        model.Languages?.ForEach(l =>
        {
            textGroup["Name"][l.LanguageCode].Text    = l.Name;
            textGroup["SelectListValues"][l.LanguageCode].Text = l.SelectListValues;
        });
        return textGroup;
    }

    public static void FromMultiLanguageText(this ShopArticleAttributeModel model,
                                             MultiLanguageTextGroup textGroup,
                                             ShopContext context)
    {
        textGroup.Texts.ForEach(text =>
        {
            text.Items.ForEach(item =>
            {
                // The entry is looked up or created before the key is checked, so an unknown key
                // still leaves a new language entry behind.
                var language = model.GetLanguage(item.LanguageCode, context);
                switch (text.Key)
                {
                    case "Name":
                        language.Name = item.Text;
                        break;
                    case "SelectListValues":
                        language.SelectListValues = item.Text;
                        break;
                    default:
                        // Throwing stops the loops but does not undo items already applied.
                        throw new ArgumentOutOfRangeException(nameof(text.Key), text.Key, null);
                }
            });
        });
    }

    public static ShopArticleAttributeLanguageModel GetLanguage(this ShopArticleAttributeModel model, ShopContext context)
    {
        var defaultLegalEntity = new ShopLegalEntityController(context).GetDefaultEntity();
        var defaultLanguageCode = defaultLegalEntity.LanguageCode;

        return model.GetLanguage(defaultLanguageCode, context);
    }

    public static ShopArticleAttributeLanguageModel GetLanguage(this ShopArticleAttributeModel model, string languageCode, ShopContext context)
    {
        // Codes match case-insensitively, so "de" and "DE" hit the same entry; if several match,
        // the first one wins.
        var language = model.Languages?.FirstOrDefault(l => l.LanguageCode.EqualsNoCase(languageCode));
        if (language == null)
        {
            language = new ShopArticleAttributeLanguageModel
            {
                LanguageCode            = languageCode
            };
            // Initialized before being added, with the code already set so Initialize can tell
            // whether this is the default language.
            language.Initialize(model, context);

            (model.Languages ??= new()).Add(language);
        }
        return language;
    }
}
