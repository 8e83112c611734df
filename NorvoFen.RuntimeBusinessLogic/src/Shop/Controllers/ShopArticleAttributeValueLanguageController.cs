/*
 * Finds one attribute-value language record by ID. The whole table is read from SQLite with its
 * child relations, recursively when RecursiveSelect is set, and the first row whose Id equals the
 * argument is returned, or null if none does. A null Id compares as 0, so asking for 0 matches
 * such a row.
 */
using System.Linq;
using SQLiteNetExtensions.Extensions;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Controllers
{
    public sealed class ShopArticleAttributeValueLanguageController :
        LocalBaseController<ShopArticleAttributeValueLanguageModel>
    {
        public ShopArticleAttributeValueLanguageController(ShopContext context) : base(context, true, true, true)
        { }

        public ShopArticleAttributeValueLanguageModel GetArticleAttributeValueLanguageById(
            int articleAttributeValueLanguageId)
        {
            using (var dbconn = GetDbConnection())
            {
                return dbconn.Conn.GetAllWithChildren<ShopArticleAttributeValueLanguageModel>(
                    recursive: RecursiveSelect)
                    .FirstOrDefault(b => b.Id.GetValueOrDefault() == articleAttributeValueLanguageId);
            }
        }
    }
}
