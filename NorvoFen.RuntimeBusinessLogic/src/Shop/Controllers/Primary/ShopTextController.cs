/*
 * Builds the rows of the shop text list by joining the known text definitions with the stored text
 * rows. Each known key is matched to its stored row, and the stored value is read in the default
 * legal entity's language. An empty value falls back to the known default, and a plain-text
 * excerpt and search string are derived from it. Stored rows whose key is not among the known
 * texts are not listed.
 */
namespace NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary
{
    using System.Collections.Generic;
    using System.Linq;
    using NorvoFen.RuntimeBase.Sys;
    using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
    using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
    using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
    using NorvoFen.RuntimeBusinessLogic.Shop.Models.Texts;
    using NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;
    using NorvoFen.RuntimeBusinessLogic.Shop.ViewModels;
    using ZetaShortPaths;
    using Ralvenor.VoyagerLibrary.Tools.Text;

    public sealed class ShopTextController : LocalBaseController<ShopTextModel>
    {
        public ShopTextController(ShopContext context)
            : base(context, true, true, true)
        {
        }

        // === ALIAS-METHODEN FÜR AUTOMATIONSCODE ===

        public void StoreForAutomation(ShopTextModel model)
        {
            this.StoreCore(model, true, false);
        }
        // === ENDE DER ALIAS-METHODEN ===

        public ShopTextViewModel[] GetAllTexts()
        {
            List<ShopTextViewModel> ret = new List<ShopTextViewModel>();

            // The known definitions drive the loop, so they decide which texts appear and in what
            // order.
            IEnumerable<ShopTextInfo> knowns = KnownShopTextHelper.GetAllInfos(this.Context.Project.Context.GlobalFolderEnvironment);
            ShopTextModel[] saveds = this.GetAll();
            // Defaults use this language, while stored values are read in the default entity's
            // language.
            string languageCode = new ShopLegalEntityController(this.Context).DefaultLanguageCode;

            foreach (ShopTextInfo known in knowns)
            {
                // Keys match without case; a key with no stored row gets an unsaved model.
                ShopTextModel model = saveds.FirstOrDefault(x => x.Key.EqualsNoCase(known.Key)) ??
                    new ShopTextModel()
                    {
                        Key = known.Key
                    };

                // The default entity is read again for every known key.
                ShopLegalEntityModel defaultEntity = new ShopLegalEntityController(this.Context).GetDefaultEntity();

                // DB-Wert erst nach multi language optimizaton holen:
                string valueOriginalFromDb = model.ToMultiLanguageText(this.Context)["Value"][defaultEntity.LanguageCode].Text;
                string value = valueOriginalFromDb;

                // Null and empty both count as unset, so a stored empty string shows the default
                // instead.
                if (string.IsNullOrEmpty(value))
                {
                    // Sonst default verwenden:
                    value = known.GetDefaultValue(languageCode);
                }

                // The excerpt and search string use plain text with HTML removed; the full value
                // keeps markup.
                string valueClean = NorvoFen.RuntimeBase.Sys.ProducerStringHelper.MakePureTextFromHtmlForExcerpts(value);

                // ValueFromDB keeps the raw stored value, which may be empty. ValueFullIntelli
                // holds the trimmed value actually shown, so a key with nothing stored has an
                // empty ValueFromDB but shows its default.
                ret.Add(new ShopTextViewModel()
                {
                    Info = known,
                    Model = model,
                    Category = known.Category,
                    Name = known.Description,
                    ValueExcerpt = valueClean.SubstringIntelligent(100, "…"),
                    ValueFullIntelli = value?.Trim(),
                    ValueFromDB = valueOriginalFromDb,
                    ValueDefault = known.GetDefaultValue(languageCode),
                    FilterSearchString = $"{model.Key} {known.Description} {valueClean}",
                });
            }

            // One entry per known text, in the order the helper yields them.
            return ret.ToArray();
        }
    }
}
