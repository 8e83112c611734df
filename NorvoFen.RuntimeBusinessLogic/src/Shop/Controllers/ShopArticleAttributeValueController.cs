/*
 * Stores article attribute value models and loads and deletes their children recursively, and adds
 * a lookup by id on top of the shared base controller.
 */
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models;
using SQLiteNetExtensions.Extensions;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Controllers
{
    public sealed class ShopArticleAttributeValueController : LocalBaseController<ShopArticleAttributeValueModel>
    {
        public ShopArticleAttributeValueController(ShopContext context) : base(context, true, true)
        {
        }

        public ShopArticleAttributeValueModel GetArticleAttributeValueById(int articleAttributeValueId)
        {
            using (var conn = GetDbConnection())
            {
                // Loads every row with its children and filters in memory. A null Id counts as 0,
                // so searching for 0 also finds rows without an id. Returns null when nothing
                // matches.
                return conn.Conn.GetAllWithChildren<ShopArticleAttributeValueModel>(recursive: RecursiveSelect).FirstOrDefault(b => b.Id.GetValueOrDefault() == articleAttributeValueId);
            }
        }
    }
}
