/*
 * Returns the article option language record with a given ID, or null when none exists. All
 * records are loaded with their children, recursively when RecursiveSelect is true, and matched in
 * memory before the using block disposes the connection. A missing Id counts as 0.
 */
using System.Linq;
using SQLiteNetExtensions.Extensions;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Controllers
{
    public sealed class ShopArticleOptionLanguageController : LocalBaseController<ShopArticleOptionLanguageModel>
    {
        public ShopArticleOptionLanguageController(ShopContext context) : base(context, true, true, true)
        { }

        public ShopArticleOptionLanguageModel GetArticleOptionLanguageById(
            int articleOptionLanguageId)
        {
            using (var dbconn = GetDbConnection())
            {
                return dbconn.Conn.GetAllWithChildren<ShopArticleOptionLanguageModel>(
                    recursive: RecursiveSelect)
                    .FirstOrDefault(b => b.Id.GetValueOrDefault() == articleOptionLanguageId);
            }
        }
    }
}
