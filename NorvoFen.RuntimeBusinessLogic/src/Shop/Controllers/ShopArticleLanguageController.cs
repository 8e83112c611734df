/*
 * Fetches one article language record by ID from the shop database. The base class supplies the
 * connection, all rows are loaded with their children, and the first matching Id wins. No match
 * gives null, and a null Id reads as 0.
 */
using System.Linq;
using SQLiteNetExtensions.Extensions;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Controllers
{
    public sealed class ShopArticleLanguageController : LocalBaseController<ShopArticleLanguageModel>
    {
        public ShopArticleLanguageController(ShopContext context) : base(context, true, true, true)
        { }

        public ShopArticleLanguageModel GetArticleLanguageById(
            int articleLanguageId)
        {
            using (var dbconn = GetDbConnection())
            {
                return dbconn.Conn.GetAllWithChildren<ShopArticleLanguageModel>(
                    recursive: RecursiveSelect)
                    .FirstOrDefault(b => b.Id.GetValueOrDefault() == articleLanguageId);
            }
        }
    }
}
