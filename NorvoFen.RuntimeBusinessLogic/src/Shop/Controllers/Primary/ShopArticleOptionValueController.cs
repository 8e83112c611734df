/*
 * Manages the option values of article options and tells whether a value is picked by any variant.
 * The usage check climbs from the value to its option, article and variants, then compares option
 * value Ids. Storing adds a log line before the base store.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using SQLiteNetExtensions.Extensions;
using NorvoFen.CommonInterfaces;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Optimized;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.ManyToMany;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary
{
    public sealed class ShopArticleOptionValueController : LocalBaseController<ShopArticleOptionValueModel>
    {
        public ShopArticleOptionValueController(ShopContext context) : base(context, true, true, true)
        {            
        }

        /// <summary>
        /// Ermittle, ob der Optionswert von einer Variante verwendet wird.
        /// </summary>
        public bool IsOptionValueInUse(ShopArticleOptionValueModel optionValue)
        {
            // Any missing link in this chain, or an article without variants, means the value is
            // not in use.
            var variants = optionValue?.ArticleOption?.Article?.Variants;
            if(variants == null || variants.Count <= 0) { return false; }

            // Matches on the value's own Id, with null Ids on either side compared as 0.
            return variants.Any(variant => variant.OptionValues.Any(ov => ov.Id.GetValueOrDefault() == optionValue.Id.GetValueOrDefault()));
        }

        public void StoreForAutomation(ShopArticleOptionValueModel model)
        {
            StoreCore(model, true, false);
        }

        public void DeleteForAutomation(ShopArticleOptionValueModel model)
        {
            DeleteCore(model, true, false);
        }

        public override void Store(ShopArticleOptionValueModel model)
        {
            // Logged before storing, so the entry is written even if the store then fails.
            LogAndTraceHelper.LogInfo($"Storing shop article option value with ID {model.Id}, order position {model.OrderPosition}.");
            base.Store(model);
        }
    }
}
