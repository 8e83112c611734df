/*
 * Maintains the rows that link articles to categories, each carrying the article's order position
 * within that category. Links can be stored from plain ints through hand-written SQL that updates
 * by Id or else inserts. Full models go through the base store instead, and both paths log first.
 * The lookup helpers read every link with GetAll and filter in memory. GetFor returns an unsaved
 * new link when none exists, so callers must store it themselves.
 */
using System.Linq;
using System.Collections.Generic;
using NorvoFen.CommonInterfaces;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Optimized;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.ManyToMany;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary
{
    public sealed class ShopArticlesCategoriesController : LocalBaseController<ShopArticlesCategoriesModel>
    {
        public ShopArticlesCategoriesController(ShopContext context) : base(context, false, false, true)
        {
        }

        public void Store(int articlesCategoriesId, int articleId, int categoryId, int orderPosition)
        {
            LogAndTraceHelper.LogInfo($"Storing ShopArticlesCategoriesModel. ID = {articlesCategoriesId}, article = {articleId}, category = {categoryId}, order position = {orderPosition}.");

            // Diese Klasse braucht eine spezielle Store-Methode, weil sie beispielsweise nicht das Modified-Property besitzt,
            // das zum Speichern aber erforderlich ist. Richtige Propertybehandlung durch Reflection ist hier also nicht
            // möglich.            
            using(var conn = GetDbConnection())
            {   
                var connection = conn.Conn;                                             

                // Speichere.
                if(articlesCategoriesId > 0 &&  connection.Execute("UPDATE ArticlesCategories SET ArticleId = ?, CategoryId = ?, OrderPosition = ? WHERE Id = ?", articleId, categoryId, orderPosition, articlesCategoriesId) > 0) { }
                else { connection.Execute("INSERT INTO ArticlesCategories (ArticleId, CategoryId, OrderPosition) VALUES (?, ?, ?)", articleId, categoryId, orderPosition); }

                // Markiere DB als ggf. dirty.                                    
                this.CheckMarkDbAsDirty($"Speichere DB-Model vom Typ „{typeof(ShopArticlesCategoriesModel)}“.");
            }
        }

        public override void Store(ShopArticlesCategoriesModel model)
        {
            LogAndTraceHelper.LogInfo($"Storing ShopArticlesCategoriesModel. ID = {model.Id}, article = {model.ArticleId}, category = {model.CategoryId}, order position = {model.OrderPosition}.");
            base.Store(model);
        }

        public void StoreForAutomation(ShopArticlesCategoriesModel model)
        {
            StoreCore(model, false, false);
        }

        public override void Delete(ShopArticlesCategoriesModel model, Cancelable cancelable = null)
        {
            LogAndTraceHelper.LogInfo($"Deleting ShopArticlesCategoriesModel. ID = {model.Id}, article = {model.ArticleId}, category = {model.CategoryId}, order position = {model.OrderPosition}.");
            base.Delete(model, cancelable);
        }

        public void DeleteForAutomation(ShopArticlesCategoriesModel model)
        {
            DeleteCore(model, false, false);
        }

        public int GetHighestArticleOrderPositionInCategory(ShopCategoryModel category)
        {
            // Example: links for the category with positions 3, 1 and 8 give 8.
            var orderPositions = GetAll().Where(m => m.CategoryId == category.Id.GetValueOrDefault()).Select(m => m.OrderPosition).ToList();
            // A category with no links gives 0, the same result as one whose links are all at
            // position 0.
            return orderPositions.None() ? 0 : orderPositions.Max();
        }

        public ShopArticlesCategoriesModel GetFor(ShopArticleModel article, ShopCategoryModel category)
        {            
            // Loads every link on each call. Use the array overload when looking up many article
            // and category pairs against one GetAll result.
            return GetFor(GetAll(), article, category);
        }

        public ShopArticlesCategoriesModel GetFor(ShopArticlesCategoriesModel[] all, ShopArticleModel article, ShopCategoryModel category)
        {            
            // If duplicate links exist for the pair, the first in array order is returned.
            var item = all.Where(m => m.ArticleId == article.Id.GetValueOrDefault() && m.CategoryId == category.Id.GetValueOrDefault()).FirstOrDefault();
            if(item == null)
            {
                // The new link has no Id and a default order position, and it is not stored here.
                item = new ShopArticlesCategoriesModel();
                item.ArticleId = article.Id.GetValueOrDefault();
                item.CategoryId = category.Id.GetValueOrDefault();
            }

            return item;
        }

        public ShopArticlesCategoriesModel[] GetFor(ShopCategoryModel category)
        {            
            // Returns the links in the order GetAll gives them, or an empty array when the
            // category has none.
            return GetAll().Where(m => m.CategoryId == category.Id.GetValueOrDefault()).ToArray();
        }
    }
}
