/*
 * Looks up an article variant language record by ID through the base controller's SQLite
 * connection. Every record is read with its child relations, then filtered in memory to the first
 * whose Id, taken as 0 when null, equals the argument; otherwise null comes back.
 */
using System.Linq;
using SQLiteNetExtensions.Extensions;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Controllers
{
    public sealed class ShopArticleVariantLanguageController : LocalBaseController<ShopArticleVariantLanguageModel>
    {
        public ShopArticleVariantLanguageController(ShopContext context) : base(context, true, true, true)
        { }

        public ShopArticleVariantLanguageModel GetArticleVariantLanguageById(
            int articleVariantLanguageId)
        {
            using (var dbconn = GetDbConnection())
            {
                return dbconn.Conn.GetAllWithChildren<ShopArticleVariantLanguageModel>(
                    recursive: RecursiveSelect)
                    .FirstOrDefault(b => b.Id.GetValueOrDefault() == articleVariantLanguageId);
            }
        }
    }
}
