/*
 * Fills and normalizes the per-language entries of shop texts. A keyed text gets an entry for each
 * legal entity's language code, and empty entries take the known default for their key and
 * language. Values equal to that default can be cleared back to null. GetLanguage finds or creates
 * an entry and reruns language initialization on it, and both Initialize and FromMultiLanguageText
 * go through it. Conversion to and from MultiLanguageTextGroup uses the single key "Value".
 */
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using System.Linq;
using ZetaShortPaths;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Texts;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.MultiLanguage;
using System;
using System.Text.RegularExpressions;

namespace NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper
{
    public static class ShopTextModelExtensions
    {
        /// <summary>
        /// Texts without a key get no language entries. For a keyed text, each legal entity's
        /// language code adds a missing entry or refreshes an existing one through GetLanguage.
        /// </summary>
        public static ShopTextModel Initialize(this ShopTextModel model, ShopContext context)
        {
            if (!string.IsNullOrEmpty(model.Key))
            {
                ShopLegalEntityController controller = new ShopLegalEntityController(context);
                foreach (ShopLegalEntityModel item in controller.GetAll())
                {
                    model.GetLanguage(item.LanguageCode, context);
                }
            }

            return model;
        }

        /// <summary>
        /// Clears a stored value that matches the known default for the parent key and language, so
        /// only overrides stay stored. Empty values, unknown keys and languages without a default
        /// leave the value untouched.
        /// </summary>
        public static void CheckResetIfDefault(this ShopTextLanguageModel model, ShopTextModel parentModel, ShopContext context, bool isHtml)
        {
            if (string.IsNullOrEmpty(model.Value)) { return; }

            ShopTextInfo info = KnownShopTextHelper.GetAllInfos(context.Project.Context.GlobalFolderEnvironment)
                .FirstOrDefault(d => d.Key.EqualsNoCase(parentModel.Key));
            if (info == null) { return; }

            ShopTextInfoDefaultValue defaultValue = info.DefaultValues.FirstOrDefault(l => l.LanguageCode.EqualsNoCase(model.LanguageCode));
            if (string.IsNullOrEmpty(defaultValue?.Value)) { return; }

            if (isHtml)
            {
                if (equalsHtml(model.Value, defaultValue.Value))
                {
                    model.Value = null;
                }
            }
            else
            {
                if (model.Value.EqualsNoCase(defaultValue.Value))
                {
                    model.Value = null;
                }
            }
        }

        /// <summary>
        /// Collapses each run of two or more whitespace characters to one space before comparing,
        /// so "&lt;p&gt;\n  Hi&lt;/p&gt;" and "&lt;p&gt; Hi&lt;/p&gt;" match. A single newline
        /// stays a newline and does not equal a single space.
        /// </summary>
        private static bool equalsHtml(string html1, string html2)
        {
            string html1Cleaned = Regex.Replace(html1, @"(\s){2,}", " ", RegexOptions.Singleline);
            string html2Cleaned = Regex.Replace(html2, @"(\s){2,}", " ", RegexOptions.Singleline);

            return html1Cleaned.EqualsNoCase(html2Cleaned);
        }

        public static ShopTextLanguageModel Initialize(this ShopTextLanguageModel model, ShopTextModel parentModel, ShopContext context)
        {
            // A parent without an ID yields TextId 0.
            model.TextId = parentModel.Id.GetValueOrDefault();
            model.Text = parentModel;

            if (!string.IsNullOrEmpty(parentModel.Key))
            {
                // Only an empty value of a keyed text is filled; if the key info or the language
                // default is missing, the value stays empty.
                if (string.IsNullOrEmpty(model.Value))
                {
                    ShopTextInfo info = KnownShopTextHelper.GetAllInfos(context.Project.Context.GlobalFolderEnvironment)
                        .FirstOrDefault(d => d.Key.EqualsNoCase(parentModel.Key));
                    ShopTextInfoDefaultValue defaultValue = info?.DefaultValues.FirstOrDefault(l => l.LanguageCode.EqualsNoCase(model.LanguageCode));
                    if (defaultValue != null)
                    {
                        model.Value = defaultValue.Value;
                    }
                }
            }

            return model;
        }

        public static MultiLanguageTextGroup ToMultiLanguageText(this ShopTextModel model, ShopContext context)
        {
            MultiLanguageTextGroup textGroup = new MultiLanguageTextGroup();

            // A null language list gives an empty group; otherwise each language's value goes
            // under the single key "Value".
            model.Languages?.ForEach(l =>
            {
                textGroup["Value"][l.LanguageCode].Text = l.Value;
            });

            return textGroup;
        }

        public static void FromMultiLanguageText(this ShopTextModel model, MultiLanguageTextGroup textGroup, ShopContext context)
        {
            textGroup.Texts.ForEach(text =>
            {
                text.Items.ForEach(item =>
                {
                    ShopTextLanguageModel languageModel = model.GetLanguage(item.LanguageCode, context);
                    switch (text.Key)
                    {
                        case "Value":
                            languageModel.Value = item.Text;
                            break;
                        default:
                            // Any group key other than "Value" throws, possibly after earlier
                            // items have already been written into the model.
                            throw new ArgumentOutOfRangeException("Key", text.Key, null);
                    }
                });
            });
        }

        /// <summary>
        /// Matches language codes with EqualsNoCase. A missing entry is created, initialized and
        /// appended, and the list is created if needed. An existing entry is re-initialized, which
        /// fills in its default if its value is empty.
        /// </summary>
        public static ShopTextLanguageModel GetLanguage(this ShopTextModel model, string languageCode, ShopContext context)
        {
            ShopTextLanguageModel languageModel = model.Languages?.FirstOrDefault(l => l.LanguageCode.EqualsNoCase(languageCode));

            if (languageModel == null)
            {

                languageModel = new ShopTextLanguageModel() { LanguageCode = languageCode }.Initialize(model, context);

                if (model.Languages == null) { model.Languages = new(); }
                model.Languages.Add(languageModel);
            }
            else
            {
                languageModel.Initialize(model, context);
            }

            return languageModel;
        }
    }
}
