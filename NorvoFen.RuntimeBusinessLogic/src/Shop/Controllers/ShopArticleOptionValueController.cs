/*
 * Stores article option values and checks whether one is used by any variant of its article. The
 * check follows the in-memory navigation from the value to its option, to the article and to the
 * article's variants, and compares option values by id.
 */
using System.Linq;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Controllers {

    //---------------------------------------------------------------------------------------------

    /// <summary>
    /// The article option controller.
    /// </summary>
    public sealed class ShopArticleOptionValueController
        : LocalBaseController<ShopArticleOptionValueModel> {

        //-----------------------------------------------------------------------------------------

        /// <summary>
        /// Initializes a new instance of the <see cref="ShopArticleOptionValueController"/> class.
        /// </summary>
        /// <param name="context">
        /// The base shop context.
        /// </param>
        public ShopArticleOptionValueController(
            ShopContext context)
            : base(
                context: context,
                throwOnError: true,
                implicitConnectionCheck: true,
                closeDbConnection: true) {

        }

        //-----------------------------------------------------------------------------------------

        public bool IsOptionValueInUse(ShopArticleOptionValueModel optionValue) {
            // Any missing link in this chain, including a null optionValue, yields null.
            var variants = optionValue?.ArticleOption?.Article?.Variants;

            // No variants means not in use; otherwise the value is in use if any variant lists an
            // option value with the same id, and because null ids count as 0, two unsaved values
            // also match.
            if(variants == null || variants.Count <= 0)
                return false;
            else 
                return variants.Any(variant => variant.OptionValues.Any(ov => ov.Id.GetValueOrDefault() == optionValue.Id.GetValueOrDefault()));
        }

        //-----------------------------------------------------------------------------------------

        public override void Store(ShopArticleOptionValueModel model) {
            // For a new model the Id is still null here, so the log shows an empty id.
            LogCentral.Current.Info($"Storing shop article option value with ID {model.Id}, order position {model.OrderPosition}.");
            base.Store(model);
        }
    }
}
