/*
 * Manages the link rows between articles and categories without loading or deleting children.
 * Every store and delete is logged with the link's fields. All lookups load every link through
 * GetAll and filter in memory, so a category with a null Id is matched as id 0.
 */
using System.Collections.Generic;
using System.Linq;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.ManyToMany;
using Ralvenor.VoyagerLibrary.Logging;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Controllers
{
    public sealed class ShopArticlesCategoriesController : LocalBaseController<ShopArticlesCategoriesModel>
    {
        public ShopArticlesCategoriesController(ShopContext context) : base(context, false, false)
        {
        }

        public override void Store(ShopArticlesCategoriesModel model)
        {
            LogCentral.Current.Info($"Storing ShopArticlesCategoriesModel. ID = {model.Id}, article = {model.ArticleId}, category = {model.CategoryId}, order position = {model.OrderPosition}.");
            base.Store(model);
        }

        public override void Delete(ShopArticlesCategoriesModel model)
        {
            LogCentral.Current.Info($"Deleting ShopArticlesCategoriesModel. ID = {model.Id}, article = {model.ArticleId}, category = {model.CategoryId}, order position = {model.OrderPosition}.");
            base.Delete(model);
        }

        /// <summary>
        /// Returns the largest OrderPosition among the category's links, or 0 when it has none. For
        /// example, positions 1, 4 and 2 give 4.
        /// </summary>
        public int GetHighestArticleOrderPositionInCategory(ShopCategoryModel category)
        {
            var factors = GetAll().Where(m => m.CategoryId == category.Id.GetValueOrDefault()).Select(m => m.OrderPosition).ToList();
            if (!factors.None())
            {
                return factors.Max();
            }

            return 0;
        }

        /// <summary>
        /// Returns the stored link for this pair. If there is none, it returns a new model that has
        /// only ArticleId and CategoryId set and that is not saved until Store is called.
        /// </summary>
        public ShopArticlesCategoriesModel GetFor(ShopArticleModel article, ShopCategoryModel category)
        {
            var model = GetAll().FirstOrDefault(m => m.ArticleId == article.Id.GetValueOrDefault() && m.CategoryId == category.Id.GetValueOrDefault());
            if (model == null)
            {
                model = new ShopArticlesCategoriesModel();
                model.ArticleId = article.Id.GetValueOrDefault();
                model.CategoryId = category.Id.GetValueOrDefault();
            }
            return model;
        }

        /// <summary>
        /// Returns all link rows for the category in the order GetAll delivers them; the array is
        /// empty when there are none.
        /// </summary>
        public ShopArticlesCategoriesModel[] GetFor(ShopCategoryModel category)
        {
            return GetAll().Where(m => m.CategoryId == category.Id.GetValueOrDefault()).ToArray();
        }
    }
}
