/*
 * Fills gaps in an article's per-language data by copying each value from the shop's default
 * language into every other language code taken from the legal entities. Fill works out the
 * default code and the target codes, then hands the article to coreFillOneArticle. That method
 * walks the article's own fields, then its options and option values, then its attributes, and
 * finally its variants. The passed model is changed in place, and the returned flag tells the
 * caller whether anything changed. GetDbConnection can point the base controller's queries at a
 * different SQLite file.
 */
using System.IO;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Preparation.All
{
    /// <summary>
    /// Fills an article's empty prices and texts in every non-default language from the default
    /// language's values.
    /// </summary>
    public sealed class ShopFillMissingLanguagesController : LocalBaseController<ShopArticleModel>
    {
        /// <summary>
        /// When set to an existing file, connections go to that database instead of the base one.
        /// </summary>
        private FileInfo? _alternativeDbFilePath;

        #region instance

        #region constructors

        public ShopFillMissingLanguagesController(ShopContext context)
            : base(context, false, false, true)
        {
        }

        #endregion

        #region overrides

        protected override SQLiteConnectionWrapperLock GetDbConnection()
        {
            // SafeExists is reached through ?., so a null path yields null. Comparing with true
            // sends both null and false to the base connection.
            return _alternativeDbFilePath?.SafeExists() == true
                ? new SQLiteConnectionWrapperLock(ShopLocalStorageController.CoreGetDbConnection(_alternativeDbFilePath))
                : base.GetDbConnection();
        }

        #endregion

        #region pub. methods

        /// <summary>
        /// Returns true when at least one value was copied into another language.
        /// </summary>
        public bool Fill(ShopArticleModel model,
            Cancelable? cancelable = null)
        {
            // A new controller over the same Context supplies both the entity list and the default
            // language code.
            var legalEntityController = new ShopLegalEntityController(Context);
            var legalEntities = legalEntityController.GetAll();
            // With exactly one legal entity there is nothing to fill, so false is returned.
            if (legalEntities.Length == 1)
            {
                return false;
            }

            // The target languages are the legal entities' language codes without the default one,
            // compared case-insensitively.
            var dlc = legalEntityController.DefaultLanguageCode;
            // The entity list is fetched again here rather than reusing legalEntities. For
            // example, codes de, en and FR with default DE give [en, FR]. An empty entity list
            // passes the check above and yields no target codes, so nothing is copied and the
            // result is false.
            var allLanguages = legalEntityController.GetAll()
                .Select(l => l.LanguageCode)
                .Where(l => !l.EqualsNoCase(dlc))
                .ToArray();

            // Only the in-memory model is changed; nothing here writes it back, so persisting the
            // result is left to the caller.
            return coreFillOneArticle(Context, model, dlc, allLanguages, 
                cancelable);
        }

        #endregion

        #endregion

        #region private methods

        /// <summary>
        /// Copies only into empty targets: a price of 0 or a null or empty string counts as
        /// missing, and an existing value is never overwritten.
        /// </summary>
        private static bool coreFillOneArticle(ShopContext sc, 
            ShopArticleModel article,
            string defLC, string[] allLanguages,
            Cancelable? cancelable)
        {
            // Any pass can set this flag and none resets it, so one copy anywhere makes the method
            // return true.
            var toReturnDirty = false;

            // Cancellation is checked between the article, option, attribute and variant passes,
            // not inside them.
            CancelHelper.CheckThrowCancel(cancelable);

            // Without a default-language entry the article-level fields are left as they are.
            var defLanguage = article.GetLanguage(defLC, sc);
            if (defLanguage != null)
            {
                // Each target language is compared only against the default entry, never against
                // another target, so the order of allLanguages does not affect the outcome.
                foreach (var lc in allLanguages)
                {
                    // Languages that the article lacks are skipped for the article-level fields.
                    var language = article.GetLanguage(lc, sc, null, false);
                    if (language != null)
                    {
                        // A price of 0 in the default language is never copied, since 0 counts as
                        // not set.
                        if (defLanguage.Price != 0 && language.Price == 0)
                        {
                            // Example: a default Price of 19.90 and a target of 0 gives 19.90,
                            // while a target of 15 stays 15.
                            language.Price = defLanguage.Price;
                            toReturnDirty = true;
                        }

                        // NonReducedPrice is judged separately from Price, so a language can
                        // receive one copied price and keep its own value for the other.
                        if (defLanguage.NonReducedPrice != 0 && language.NonReducedPrice == 0)
                        {
                            language.NonReducedPrice = defLanguage.NonReducedPrice;
                            toReturnDirty = true;
                        }

                        // Each text field is checked on its own, so a language with its own
                        // Description but an empty DescriptionRendered still receives the
                        // default's rendered text.
                        if (!string.IsNullOrEmpty(defLanguage.Description) && string.IsNullOrEmpty(language.Description))
                        {
                            language.Description = defLanguage.Description;
                            toReturnDirty = true;
                        }

                        if (!string.IsNullOrEmpty(defLanguage.ArticleDetailTemplate) &&
                            string.IsNullOrEmpty(language.ArticleDetailTemplate))
                        {
                            language.ArticleDetailTemplate = defLanguage.ArticleDetailTemplate;
                            toReturnDirty = true;
                        }

                        if (!string.IsNullOrEmpty(defLanguage.DescriptionRendered) &&
                            string.IsNullOrEmpty(language.DescriptionRendered))
                        {
                            language.DescriptionRendered = defLanguage.DescriptionRendered;
                            toReturnDirty = true;
                        }
                        // Name is copied independently of SeoName, so a language may get the
                        // default Name while keeping its own SEO name, or the reverse.
                        if (!string.IsNullOrEmpty(defLanguage.Name) && string.IsNullOrEmpty(language.Name))
                        {
                            language.Name = defLanguage.Name;
                            toReturnDirty = true;
                        }

                        if (!string.IsNullOrEmpty(defLanguage.ShortDescription) &&
                            string.IsNullOrEmpty(language.ShortDescription))
                        {
                            language.ShortDescription = defLanguage.ShortDescription;
                            toReturnDirty = true;
                        }

                        if (!string.IsNullOrEmpty(defLanguage.ShortDescriptionRendered) &&
                            string.IsNullOrEmpty(language.ShortDescriptionRendered))
                        {
                            language.ShortDescriptionRendered = defLanguage.ShortDescriptionRendered;
                            toReturnDirty = true;
                        }
                        if (!string.IsNullOrEmpty(defLanguage.SeoName) &&
                            string.IsNullOrEmpty(language.SeoName))
                        {
                            language.SeoName = defLanguage.SeoName;
                            toReturnDirty = true;
                        }
                        if (!string.IsNullOrEmpty(defLanguage.SeoDescription) &&
                            string.IsNullOrEmpty(language.SeoDescription))
                        {
                            language.SeoDescription = defLanguage.SeoDescription;
                            toReturnDirty = true;
                        }
                    }
                }
            }

            // If cancellation throws here or at a later check, the copies already made stay on the
            // model, because values are written in place as each pass runs.
            CancelHelper.CheckThrowCancel(cancelable);

            // Option names and option value texts are filled per language, each only when the
            // default language has a value.
            foreach (var articleOption in article.Options)
            {
                var defOptionLanguage = articleOption.GetLanguage(defLC, sc);
                if (defOptionLanguage != null)
                {
                    foreach (var lc in allLanguages)
                    {
                        // Unlike the article-level pass, the entry returned here goes straight
                        // into the field checks without a null test.
                        var language = articleOption.GetLanguage(lc, sc, false);

                        if (!string.IsNullOrEmpty(defOptionLanguage.Name) && string.IsNullOrEmpty(language.Name))
                        {
                            language.Name = defOptionLanguage.Name;
                            toReturnDirty = true;
                        }
                    }
                }

                // Option values are visited even when the option itself has no default-language
                // entry, because this loop sits outside that check.
                foreach (var articleOptionValue in articleOption.Values)
                {
                    var defValueLanguage = articleOptionValue.GetLanguage(defLC, sc);
                    if (defValueLanguage != null)
                    {
                        foreach (var lc in allLanguages)
                        {
                            var language = articleOptionValue.GetLanguage(lc, sc, false);

                            // Only Value is compared and copied. An empty default Value leaves
                            // every target untouched.
                            if (!string.IsNullOrEmpty(defValueLanguage.Value) && string.IsNullOrEmpty(language.Value))
                            {
                                language.Value = defValueLanguage.Value;
                                toReturnDirty = true;
                            }
                        }
                    }
                }
            }

            CancelHelper.CheckThrowCancel(cancelable);

            // Attribute values follow the same rule as option values: only Value is copied, and
            // only when the default text is non-empty and the target's is empty.
            foreach (var articleAttributeValue in article.Attributes)
            {
                var defLanguage2 = articleAttributeValue.GetLanguage(defLC, sc);
                if (defLanguage2 != null)
                {
                    foreach (var lc in allLanguages)
                    {
                        var language = articleAttributeValue.GetLanguage(lc, sc, false);

                        if (!string.IsNullOrEmpty(defLanguage2.Value) && string.IsNullOrEmpty(language.Value))
                        {
                            language.Value = defLanguage2.Value;
                            toReturnDirty = true;
                        }

                    }
                }
            }

            CancelHelper.CheckThrowCancel(cancelable);

            // Variants get only their prices filled; 0 stands for a missing price.
            foreach (var articleVariant in article.Variants)
            {
                // A variant without a default-language entry is skipped entirely, and its prices
                // in other languages stay as they are.
                var defLanguage2 = articleVariant.GetLanguage(defLC, sc);
                if (defLanguage2 != null)
                {
                    foreach (var lc in allLanguages)
                    {
                        var language = articleVariant.GetLanguage(lc, sc);
                        // Example: a variant with a default Price of 5 and NonReducedPrice of 0,
                        // against a target with 0 and 7, ends with Price 5 and NonReducedPrice 7.
                        if (defLanguage2.Price != 0 && language.Price == 0)
                        {
                            language.Price = defLanguage2.Price;
                            toReturnDirty = true;
                        }

                        if (defLanguage2.NonReducedPrice != 0 && language.NonReducedPrice == 0)
                        {
                            language.NonReducedPrice = defLanguage2.NonReducedPrice;
                            toReturnDirty = true;
                        }
                    }
                }
            }

            // This is true if at least one field was copied in any of the four passes, and false
            // when every target was already filled or the default values were empty.
            return toReturnDirty;
        }

        #endregion
    }
}
