/*
 * Copies a stored shop article into a new one, together with its languages, images, options and
 * their values, variants, attribute values and category links, all inside one WrapInTransaction
 * call on a ShopArticleController. The copy is stored first and again after each parent record is
 * added, because every child copies its parent's Id at the moment it is built. Variants are linked
 * to the copy's own option values by taking the source value's option index and value index and
 * applying them to the copy's lists, which were filled in the same order. The finished copy is
 * then reloaded by Id and returned.
 */
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using System;
using System.Collections.Generic;
using MoreLinq;
using NorvoFen.RuntimeBusinessLogic.Common;

namespace NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;

/// <summary>
///     Article cloning helper controller.
/// </summary>
public class ShopArticleCloneController
{
    /// <summary>
    ///     Shop context.
    /// </summary>
    private readonly ShopContext context;

    /// <summary>
    ///     Initialize a new instance of <see cref="ShopArticleCloneController" />.
    /// </summary>
    /// <param name="context">Shop context.</param>
    public ShopArticleCloneController(ShopContext context)
    {
        // The context is shared by every controller this class creates, so the legal entity
        // lookup, the intermediate stores and the final reload all work against the same context.
        this.context = context;
    }

    /// <summary>
    ///     Clone article modell.
    /// </summary>
    /// <param name="sourceArticle">Source article.</param>
    /// <param name="wantRender">
    ///     True if rendering files like article detail pages, OpenGraph files and sitemap files should be rendered. In normal cases
    ///     there is no need to call the render functions explicitely (just after the clone call). So this param may set to false.
    /// </param>
    /// <returns>Destination (new) article.</returns>
    public ShopArticleModel CloneArticle(ShopArticleModel sourceArticle, bool wantRender = true)
    {
        // A null source is rejected at once. The next check also requires a positive Id, because
        // the category lookup and the option and value matching below all work through the Id
        // values of the stored source.
        if (sourceArticle == null) throw new ArgumentNullException(nameof(sourceArticle));
        if (sourceArticle.Id.GetValueOrDefault() <= 0)
            throw new ArgumentException("Shop-Artikel muss gespeichert sein, bevor er kopiert werden kann.");

        // Language code of the default legal entity. Only the copy's language entry whose code
        // matches this, ignoring case, gets the copy suffix on its name.
        var defLe = new ShopLegalEntityController(context).DefaultLanguageCode;

        // Declared outside the delegate so that the closure can assign it and the reload after
        // WrapInTransaction can read its Id.
        ShopArticleModel destinationArticle = null;

        var ac = new ShopArticleController(context);

        // Every store, child copy and category change below runs inside this one delegate. The
        // copy starts with empty collections so that children can be appended in the same order as
        // in the source.
        ac.WrapInTransaction(() =>
        {
            // Clone (shallow) master data.
            destinationArticle = new ShopArticleModel
            {
                Number = sourceArticle.Number + "-Kopie",
                Ean = sourceArticle.Ean,
                IsActive = sourceArticle.IsActive,
                Slug = sourceArticle.Slug,
                Vendor = sourceArticle.Vendor,
                Weight = sourceArticle.Weight,
                VatFactorToUse = sourceArticle.VatFactorToUse,
                Attributes = new(),
                Images = new(),
                Languages = new(),
                Options = new(),
                Variants = new()
            };

            // One store routine is used for the whole clone. With wantRender it calls Store,
            // otherwise StoreForAutomation, so the caller's choice also applies to every
            // intermediate store.
            var store = () =>
            {
                if (wantRender)
                    ac.Store(destinationArticle);
                else
                    ac.StoreForAutomation(destinationArticle);
            };

            // The bare copy is stored before any child is built. Each child copies
            // destinationArticle.Id when it is constructed, and before a store GetValueOrDefault
            // would return 0 for an Id that is still unset.
            store();

            // Clone languages..
            sourceArticle.Languages?.ForEach(sourceArticleLanguage =>
            {
                var destinationArticleLanguage = new ShopArticleLanguageModel
                {
                    Article = destinationArticle,
                    ArticleId = destinationArticle.Id.GetValueOrDefault(),
                    Name = sourceArticleLanguage.Name,
                    ArticleDetailTemplate = sourceArticleLanguage.ArticleDetailTemplate,
                    Description = sourceArticleLanguage.Description,
                    DescriptionRendered = sourceArticleLanguage.DescriptionRendered,
                    ShortDescriptionRendered = sourceArticleLanguage.ShortDescriptionRendered,
                    ShortDescription = sourceArticleLanguage.ShortDescription,
                    LanguageCode = sourceArticleLanguage.LanguageCode,
                    NonReducedPrice = sourceArticleLanguage.NonReducedPrice,
                    Price = sourceArticleLanguage.Price
                };

                destinationArticle.Languages.Add(destinationArticleLanguage);

                // For example, with defLe "de" and a source language "DE" named "Shirt", the
                // copy's German entry becomes "Shirt (Kopie)"; entries in other languages keep
                // their names unchanged.
                if (string.Equals(sourceArticleLanguage.LanguageCode, defLe, StringComparison.OrdinalIgnoreCase))
                    destinationArticle.GetLanguage(defLe, context).Name += " (Kopie)";
            });

            // Clone images.
            sourceArticle.Images?.ForEach(sourceArticleImage =>
            {
                // OrderPosition is copied as is, so the copied images keep the same order as the
                // source images.
                var destinationArticleImage = new ShopArticleImageModel
                {
                    Article = destinationArticle,
                    ArticleId = destinationArticle.Id.GetValueOrDefault(),
                    ImageOid = sourceArticleImage.ImageOid, // Use same guid as source image - for easy duplicate detection.
                    OrderPosition = sourceArticleImage.OrderPosition
                };

                destinationArticle.Images.Add(destinationArticleImage);
            });

            // Walk through options.
            sourceArticle.Options?.ForEach(sourceArticleOption =>
            {
                // Create destination option.
                var destinationArticleOption = new ShopArticleOptionModel
                {
                    Article = destinationArticle,
                    ArticleId = destinationArticle.Id.GetValueOrDefault(),
                    Languages = new List<ShopArticleOptionLanguageModel>(),
                    Values = new List<ShopArticleOptionValueModel>(),
                    OrderPosition = sourceArticleOption.OrderPosition
                };

                destinationArticle.Options.Add(destinationArticleOption);

                // The option is stored right after it is added, so that its languages and values,
                // which are built next, can copy destinationArticleOption.Id.
                store();

                // Clone languages.
                sourceArticleOption.Languages?.ForEach(sourceArticleOptionLanguage =>
                {
                    var destinationArticleOptionLanguage = new ShopArticleOptionLanguageModel
                    {
                        ArticleOption = destinationArticleOption,
                        ArticleOptionId = destinationArticleOption.Id.GetValueOrDefault(),
                        LanguageCode = sourceArticleOptionLanguage.LanguageCode,
                        Name = sourceArticleOptionLanguage.Name
                    };

                    destinationArticleOption.Languages.Add(destinationArticleOptionLanguage);
                });

                // Clone values.
                sourceArticleOption.Values?.ForEach(sourceArticleOptionValue =>
                {
                    var destinationArticleOptionValue = new ShopArticleOptionValueModel
                    {
                        ArticleOption = destinationArticleOption,
                        ArticleOptionId = destinationArticleOption.Id.GetValueOrDefault(),
                        Languages = new List<ShopArticleOptionValueLanguageModel>(),
                        OrderPosition = sourceArticleOptionValue.OrderPosition
                    };

                    destinationArticleOption.Values.Add(destinationArticleOptionValue);

                    // The same pattern applies one level deeper: the value is stored before its
                    // languages copy destinationArticleOptionValue.Id.
                    store();

                    sourceArticleOptionValue.Languages?.ForEach(
                        sourceArticleOptionValueLanguage =>
                        {
                            var destinationArticleOptionValueLanguage =
                                new ShopArticleOptionValueLanguageModel
                                {
                                    LanguageCode = sourceArticleOptionValueLanguage.LanguageCode,
                                    Value = sourceArticleOptionValueLanguage.Value,
                                    ArticleOptionValue = destinationArticleOptionValue,
                                    ArticleOptionValueId =
                                        destinationArticleOptionValue.Id.GetValueOrDefault()
                                };

                            destinationArticleOptionValue.Languages.Add(
                                destinationArticleOptionValueLanguage);
                        });
                });
            });

            // Persists the option and value languages added after the last store in the loops
            // above. If the source has no options, it also persists the article languages and
            // images.
            store();

            // Clone variants.
            sourceArticle.Variants?.ForEach(sourceVariant =>
            {
                var destinationVariant = new ShopArticleVariantModel
                {
                    Article = destinationArticle,
                    ArticleId = destinationArticle.Id.GetValueOrDefault(),
                    OptionValues = new List<ShopArticleOptionValueModel>(),
                    Languages = new List<ShopArticleVariantLanguageModel>(),
                    Ean = sourceVariant.Ean,
                    ImageOid = sourceVariant.ImageOid,
                    Number = sourceVariant.Number,
                    OrderPosition = sourceVariant.OrderPosition,
                    Vendor = sourceVariant.Vendor,
                    Weight = sourceVariant.Weight
                };

                destinationArticle.Variants.Add(destinationVariant);

                // The variant is stored before its languages are built, so that they can copy
                // destinationVariant.Id.
                store();

                // Clone variant languages..
                sourceVariant.Languages?.ForEach(sourceVariantLanguage =>
                {
                    var destinationVariantLanguage = new ShopArticleVariantLanguageModel
                    {
                        ArticleVariant = destinationVariant,
                        ArticleVariantId = destinationVariant.Id.GetValueOrDefault(),
                        LanguageCode = sourceVariantLanguage.LanguageCode,
                        NonReducedPrice = sourceVariantLanguage.NonReducedPrice,
                        Price = sourceVariantLanguage.Price
                    };

                    destinationVariant.Languages.Add(destinationVariantLanguage);
                });

                // Clone option values.
                sourceVariant.OptionValues?.ForEach(sourceVariantOptionValue =>
                {
                    // The copy has its own new option value records, so the source value cannot be
                    // reused; its position is looked up instead. Example: if the source value with
                    // Id 42 is the third value of the option at index 1, the copy's variant gets
                    // destinationArticle.Options[1].Values[2]. This relies on both lists having
                    // been filled in source order above.
                    var optionIndex = getOptionIndex(sourceVariantOptionValue, sourceArticle);
                    var valueIndex = getOptionValueIndex(sourceVariantOptionValue, sourceArticle);

                    var destinationVariantOptionValue =
                        destinationArticle.Options[optionIndex].Values[valueIndex];

                    destinationVariant.OptionValues.Add(destinationVariantOptionValue);
                });
            });

            // Persists the variant languages and the option value links added after the last
            // variant store.
            store();

            // Clone attributes.
            sourceArticle.Attributes?.ForEach(sourceArticleAttributeValue =>
            {
                // Only the parent link and the language values are carried over to the new
                // attribute value.
                var destinationArticleAttribute = new ShopArticleAttributeValueModel
                {
                    Article = destinationArticle,
                    ArticleId = destinationArticle.Id.GetValueOrDefault(),
                    Languages = new List<ShopArticleAttributeValueLanguageModel>()
                };

                destinationArticle.Attributes.Add(destinationArticleAttribute);

                // The attribute value is stored before its languages, so that they can copy
                // destinationArticleAttribute.Id.
                store();

                sourceArticleAttributeValue.Languages?.ForEach(
                    sourceArticleAttributeValueLanguage =>
                    {
                        var destinationArticleAttributeValueLanguage =
                            new ShopArticleAttributeValueLanguageModel
                            {
                                ArticleAttributeValue = destinationArticleAttribute,
                                ArticleAttributeValueId =
                                    destinationArticleAttribute.Id.GetValueOrDefault(),
                                LanguageCode = sourceArticleAttributeValueLanguage.LanguageCode,
                                Value = sourceArticleAttributeValueLanguage.Value
                            };

                        destinationArticleAttribute.Languages.Add(
                            destinationArticleAttributeValueLanguage);
                    });
            });

            // Persists the attribute languages before the category links are set.
            store();

            // Clone categories.
            var sourceCategories = ac.GetCategoriesForArticle(sourceArticle.Id.GetValueOrDefault());
            // Category links are read for the source Id and applied to the copy, and wantRender is
            // passed on here as well.
            ac.SetCategoriesForArticle(destinationArticle, sourceCategories, wantRender);
        });

        // A fresh controller reloads the copy by Id, so the caller gets the article as it is read
        // back after the transaction rather than the in-memory graph built above.
        return new ShopArticleController(context).GetArticleById(
            destinationArticle.Id.GetValueOrDefault());
    }

    /// <summary>
    ///     Get index of <paramref name="articleOptionValue" /> in <paramref name="article" />.Options.
    /// </summary>
    /// <param name="articleOptionValue">Article option value.</param>
    /// <param name="article">Article.</param>
    /// <returns>Ordinal value.</returns>
    private int getOptionIndex(ShopArticleOptionValueModel articleOptionValue, ShopArticleModel article)
    {
        // Walks the article's options together with their positions and returns the first one
        // whose Id equals the Id of the value's own option, so that option must be set on the
        // value. An option with a null Id never matches, and if nothing matches a
        // ZpRuntimeBusinessLogicException is thrown.
        foreach (var enumEntry in MoreEnumerable.Index(article.Options))
            if (articleOptionValue.ArticleOption.Id.GetValueOrDefault() == enumEntry.Value.Id)
                return enumEntry.Key;
        throw new ZpRuntimeBusinessLogicException(
            $"Index von Artikel-Option „{articleOptionValue.ArticleOption.Id}“ nicht gefunden.");
    }

    /// <summary>
    ///     Ge tindex of <paramref name="articleOptionValue" /> in <paramref name="article" />.Options[x].Values.
    /// </summary>
    /// <param name="articleOptionValue">Article option value.</param>
    /// <param name="article">Article.</param>
    /// <returns>Ordinal value.</returns>
    private int getOptionValueIndex(ShopArticleOptionValueModel articleOptionValue, ShopArticleModel article)
    {
        // The parent option is found again first, and then the value is matched by Id only within
        // that option's Values. For example, a value with Id 42 that is the third entry gives 2.
        // If nothing matches, a ZpRuntimeBusinessLogicException is thrown.
        var optionIndex = getOptionIndex(articleOptionValue, article);
        foreach (var enumEntry in MoreEnumerable.Index(article.Options[optionIndex].Values))
            if (articleOptionValue.Id.GetValueOrDefault() == enumEntry.Value.Id)
                return enumEntry.Key;
        throw new ZpRuntimeBusinessLogicException(
            $"Index von Artikel-Option-Wert „{articleOptionValue.Id}“ nicht gefunden.");
    }
}
