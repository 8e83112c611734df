/*
 * Looks up one option translation by database ID; the connection, child-loading depth and the
 * inherited store and delete operations come from the shared base controller.
 */
using System.Linq;
using System.Collections.Generic;
using SQLiteNetExtensions.Extensions;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Optimized;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.ManyToMany;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary
{
    public sealed class ShopArticleOptionLanguageController : LocalBaseController<ShopArticleOptionLanguageModel>
    {
        /// <summary>
        /// All three base flags are true here; only the article-category link controller sets the
        /// first two to false.
        /// </summary>
        public ShopArticleOptionLanguageController(ShopContext context) : base(context, true, true, true)
        {            
        }

        public ShopArticleOptionLanguageModel GetArticleOptionLanguageById(int articleOptionLanguageId)
        {
            // The connection is disposed only after FirstOrDefault has run, so the query finishes
            // while it is still open.
            using(var conn = GetDbConnection())
            {
                // Loads every option translation with its children and filters in memory; an
                // unknown ID returns null.
                return conn.Conn.GetAllWithChildren<ShopArticleOptionLanguageModel>(recursive: RecursiveSelect).Where(b => b.Id.GetValueOrDefault() == articleOptionLanguageId).FirstOrDefault();
            }
        }
    }
}
