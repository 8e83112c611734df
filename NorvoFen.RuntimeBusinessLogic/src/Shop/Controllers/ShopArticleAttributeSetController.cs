/*
 * Stores article attribute set models and loads and deletes their child relations recursively,
 * marking the database dirty on writes.
 */
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Controllers
{
    public sealed class ShopArticleAttributeSetController : LocalBaseController<ShopArticleAttributeSetModel>
    {
        public ShopArticleAttributeSetController(ShopContext context) : base(context, true, true)
        {
        }
    }
}
