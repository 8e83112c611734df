/*
 * Manages article options and answers whether an option is still referenced by a variant. The
 * check walks the object graph attached to the option: from its article to that article's variants
 * and then to their option values. Storing and deleting for automation go straight to the core
 * routines.
 */
using System.Linq;
using SQLiteNetExtensions.Extensions;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Optimized;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.ManyToMany;
using NorvoFen.RuntimeBusinessLogic.Shop.Preparation.Single;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary
{
    public sealed class ShopArticleOptionController : LocalBaseController<ShopArticleOptionModel>
    {
        public ShopArticleOptionController(ShopContext context) : base(context, true, true, true)
        {            
        }

        public void StoreForAutomation(ShopArticleOptionModel model)
        {
            StoreCore(model, true, false);
        }

        public void DeleteForAutomation(ShopArticleOptionModel model)
        {
            DeleteCore(model, true, false);
        }

        public ShopArticleOptionModel GetArticleOptionById(int articleOptionId)
        {
            using(var conn = GetDbConnection())
            {
                // Loads all options with their children and filters in memory. A null Id compares
                // as 0, and no match gives null.
                return conn.Conn.GetAllWithChildren<ShopArticleOptionModel>(recursive: RecursiveSelect).Where(b => b.Id.GetValueOrDefault() == articleOptionId).FirstOrDefault();
            }
        }

        /// <summary>
        /// Ermittle, ob die Option von einer Variante verwendet wird.
        /// </summary>
        public bool IsOptionInUse(ShopArticleOptionModel option)
        {
            var variants = option?.Article?.Variants;
            // A missing option, article or variant list, or an empty list of variants, means the
            // option is not in use.
            if(variants == null || variants.Count <= 0) { return false; }

            // Example: option Id 7 is in use if any variant holds an option value with
            // ArticleOptionId 7, such as a variant whose values point to options 3 and 7.
            return variants.Any(variant => variant.OptionValues.Any(ov => ov.ArticleOptionId == option.Id.GetValueOrDefault()));
        }
    }
}
