/*
 * Reads and writes shop articles and their many-to-many links to categories through the SQLite
 * connection supplied by the base controller. Category membership is kept as
 * ShopArticlesCategoriesModel rows whose OrderPosition gives the order of articles within a
 * category. GetArticlesForCategory returns articles in that order. SortArticlesForCategory
 * reorders them by name, number or price and passes the result to SetArticlesForCategory, which
 * rewrites every link row of the category inside a transaction. Store runs a preparer after
 * saving, and Delete queues removal of referenced images on the thread pool after the row is
 * deleted.
 */
using MoreLinq;

using System;
using System.Collections.Generic;
using System.Linq;

using Ralvenor.VoyagerLibrary.Logging;

using ZetaLongPaths;

using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.ManyToMany;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Shop.Preparation.Single;
using SQLiteNetExtensions.Extensions;
using NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Controllers {

    //---------------------------------------------------------------------------------------------

    /// <summary>
    /// The article controller.
    /// </summary>
    public sealed class ShopArticleController
        : LocalBaseController<ShopArticleModel> {

        //-----------------------------------------------------------------------------------------

        /// <summary>
        /// Initializes a new instance of the <see cref="ShopArticleController"/> class.
        /// </summary>
        /// <param name="context">
        /// The base shop context.
        /// </param>
        public ShopArticleController(
            ShopContext context)
            : base(
                context: context,
                throwOnError: true,
                implicitConnectionCheck: true,
                closeDbConnection: true) {

        }

        //-----------------------------------------------------------------------------------------

        /// <summary>
        /// The get article by id.
        /// </summary>
        /// <param name="articleId">
        /// The article id.
        /// </param>
        /// <returns>
        /// The queried shop article model.
        /// </returns>
        public ShopArticleModel GetArticleById(
            int articleId) {
            // GetWithChildren loads the article by primary key together with its related objects,
            // and RecursiveSelect from the base controller decides how deep that goes; the
            // connection wrapper is disposed as soon as the result is returned.
            using (SQLiteConnectionWrapperLock dbCw = this.GetDbConnection()) {
                return dbCw.Conn.GetWithChildren<ShopArticleModel>(articleId, recursive: this.RecursiveSelect);
            }
        }

        //-----------------------------------------------------------------------------------------

        /// <summary>
        /// The delete.
        /// </summary>
        /// <param name="model">
        /// The model.
        /// </param>
        public override void Delete(ShopArticleModel model) {
            // The row is deleted first, and the referenced images are removed later on a thread
            // pool work item, so Delete returns before the images are gone; the lambda captures
            // the model and this.Context.
            base.Delete(model);
            ThreadPoolManager.Instance.QueueWorkItem("Lösche Bilder von Shop-Artikel nach dessen Löschen.", a => {
                ImageAssetDeletionHelper.DeleteReferedImages(this.Context.Project, model);
            });
        }

        //-----------------------------------------------------------------------------------------

        /// <summary>
        /// The store.
        /// </summary>
        /// <param name="model">
        /// The model.
        /// </param>
        public override void Store(ShopArticleModel model) {
            // The preparer runs only after base.Store, so it sees the stored model;
            // SetArticlesForCategory reads a new article's Id right after calling Store.
            base.Store(model);
            new OneShopArticleModelPreparer(this.Context).Prepare(model);
        }

        /// <summary>
        /// The get articles for category.
        /// </summary>
        /// <param name="categoryId">
        /// The category id.
        /// </param>
        /// <returns>
        /// The set of articles.
        /// </returns>
        public ShopArticleModel[] GetArticlesForCategory(int categoryId) {
            using (SQLiteConnectionWrapperLock dbCw = this.GetDbConnection()) {
                // Loads all link rows, keeps those of this category and turns them into article
                // ids sorted by OrderPosition; for example, rows (article 7, position 1) and
                // (article 3, position 0) give [3, 7].
                List<int> articleIds =
                    dbCw.Conn.GetAllWithChildren<ShopArticlesCategoriesModel>(recursive: this.RecursiveSelect)
                        .Where(b => b.CategoryId == categoryId)
                        .OrderBy(b => b.OrderPosition)
                        .Select(b => b.ArticleId)
                        .ToList();

                // Loads all articles, keeps those whose id is in the list and orders them by their
                // index in it, so [3, 7] returns article 3 before article 7; every article costs a
                // linear scan of articleIds, and FindIndex picks the first match if an id occurs
                // twice.
                return dbCw.Conn.GetAllWithChildren<ShopArticleModel>(recursive: this.RecursiveSelect)
                                .Where(a => articleIds.Any(i => i == a.Id))
                                .OrderBy(b => articleIds.FindIndex(a => a == b.Id.GetValueOrDefault()))
                                .ToList()
                                .ToArray();
            }
        }

        /// <summary>
        /// The get categories for article.
        /// </summary>
        /// <param name="articleId">
        /// The article id.
        /// </param>
        /// <returns>
        /// The category set.
        /// </returns>
        public ShopCategoryModel[] GetCategoriesForArticle(int articleId) {
            using (SQLiteConnectionWrapperLock dbCw = this.GetDbConnection()) {
                // This query is lazy, so it is evaluated again for each category tested below,
                // over the link rows already loaded into memory rather than by a new database
                // query.
                IEnumerable<int> categoryIds =
                    dbCw.Conn
                        .GetAllWithChildren<ShopArticlesCategoriesModel>(recursive: this.RecursiveSelect)
                        .Where(b => b.ArticleId == articleId)
                        .Select(b => b.CategoryId);

                // Categories come back in the order of the category table, not by OrderPosition.
                return
                    dbCw.Conn.GetAllWithChildren<ShopCategoryModel>(recursive: this.RecursiveSelect)
                        .Where(a => categoryIds.Any(i => i == a.Id)).ToArray();
            }
        }

        //-----------------------------------------------------------------------------------------

        /// <summary>
        /// Set articles for category in order position.
        /// </summary>
        /// <param name="category"></param>
        /// <param name="type"></param>
        /// <param name="asc"></param>
        public void SortArticlesForCategory(
            ShopCategoryModel category, SortArticleType type, bool asc) {

            // A category without an id is looked up as id 0.
            List<ShopArticleModel> articles = 
                this.GetArticlesForCategory(category.Id.GetValueOrDefault()).ToList();

            // With zero or one article there is nothing to sort, and the default legal entity is
            // not loaded at all.
            if (articles.Count > 1) {
                // The language code of the default legal entity selects which localized name and
                // price are compared.
                ShopLegalEntityModel le = 
                    new ShopLegalEntityController(Context).GetDefaultEntity();

                // List.Sort is not stable, so articles with equal keys can end up in either order
                // relative to each other.
                articles.Sort((x, y) => {
                    int retval;
                    switch (type) { 
                        case SortArticleType.Name:
                            // Localized names are compared ordinally and case-insensitively;
                            // GetLanguage is called again on every comparison.
                            retval = string.Compare(
                                x.GetLanguage(le.LanguageCode, this.Context).Name,
                                y.GetLanguage(le.LanguageCode, this.Context).Name, 
                                StringComparison.OrdinalIgnoreCase);
                            break;
                        case SortArticleType.Number:
                            // Article numbers are compared as text, so "10" sorts before "9".
                            retval = string.Compare(x.Number, y.Number, StringComparison.OrdinalIgnoreCase);
                            break;
                        case SortArticleType.Price:
                            // Localized prices are compared as decimals.
                            retval = decimal.Compare(
                                x.GetLanguage(le.LanguageCode, this.Context).Price,
                                y.GetLanguage(le.LanguageCode, this.Context).Price);
                            break;
                        default:
                            // An unknown sort type throws here, and List.Sort reports an exception
                            // from the comparer wrapped in an InvalidOperationException.
                            throw new ArgumentOutOfRangeException(nameof(type), type, null);
                    }

                    // Descending order is produced by negating the ascending result.
                    return asc ? retval : -retval;
                });
            }

            // Called even when nothing was sorted; SetArticlesForCategory writes nothing when the
            // order has not changed.
            SetArticlesForCategory(category, articles.ToArray());
        }

        /// <summary>
        /// Set articles for category in order position.
        /// </summary>
        /// <param name="category"></param>
        /// <param name="articles"></param>
        public void SetArticlesForCategory(
            ShopCategoryModel category, ShopArticleModel[] articles) {

            // The stored order, which serves as the baseline for the comparison below.
            ShopArticleModel[] currArticles = this.GetArticlesForCategory(category.Id.GetValueOrDefault());

            // Ids are joined with "-", so the articles 3 and 7 become "3-7"; this string captures
            // both membership and order.
            string currIds =
                string.Join(
                    "-",
                    currArticles.Select(m => m.Id.GetValueOrDefault()));

            // Articles without an id contribute "0" here, so any unsaved article makes the two
            // strings differ.
            string newIds =
                string.Join(
                    "-",
                    articles.Select(m => m.Id.GetValueOrDefault()));

            // Only a change in membership or order leads to any database write.
            if (!currIds.EqualsNoCase(newIds)) {
                using (SQLiteConnectionWrapperLock dbCw = this.GetDbConnection()) {
                    // If the caller already holds a transaction, this method neither begins nor
                    // commits one, and its writes become part of the caller's transaction.
                    bool transAtStart = dbCw.Conn.IsInTransaction;

                    if (!transAtStart) {
                        dbCw.Conn.BeginTransaction();
                    }

                    // An unsaved category is stored first so that the link rows receive its real
                    // id.
                    if (category.Id.GetValueOrDefault() <= 0) {
                        new ShopCategoryController(this.Context).Store(category);
                    }

                    // A separate controller is used so that new articles go through Store and its
                    // preparer.
                    ShopArticleController ac =
                        new ShopArticleController(this.Context);

                    ShopArticlesCategoriesController ArtCatController =
                        new ShopArticlesCategoriesController(this.Context);

                    // Every existing link of the category is deleted before the links are written
                    // again, so OrderPosition always restarts at 0.
                    dbCw.Conn
                        .GetAllWithChildren<ShopArticlesCategoriesModel>(recursive: this.RecursiveSelect)
                        .Where(b => b.CategoryId == category.Id.GetValueOrDefault())
                        .ForEach(b => ArtCatController.Delete(b));

                    // MoreLinq's Index pairs each article with its zero-based position in Key, so
                    // the articles [A, B] get positions 0 and 1.
                    articles
                        .Index()
                        .ForEach(a => {
                            // An unsaved article is stored first so that its Id exists for the
                            // link row.
                            if (a.Value.Id.GetValueOrDefault() <= 0) {
                                ac.Store(a.Value);
                            }
                            ArtCatController.Store(
                                new ShopArticlesCategoriesModel {
                                    ArticleId = a.Value.Id.GetValueOrDefault(),
                                    CategoryId = category.Id.GetValueOrDefault(),
                                    OrderPosition = a.Key
                                });
                        });

                    // Commits only the transaction this method started itself.
                    if (!transAtStart) {
                        dbCw.Conn.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Set categories for article in order position.
        /// </summary>
        /// <param name="article"></param>
        /// <param name="categories"></param>
        public void SetCategoriesForArticle(
            ShopArticleModel article, ShopCategoryModel[] categories) {

            // Current categories are ordered by id, while the new list keeps the order of the
            // argument, so the same set passed in a different order still counts as a change.
            IOrderedEnumerable<ShopCategoryModel> currCategories =
                this.GetCategoriesForArticle(article.Id.GetValueOrDefault()).OrderBy(m => m.Id.GetValueOrDefault());

            string currIds =
                string.Join(
                    "-",
                    currCategories.Select(m => m.Id.GetValueOrDefault()));

            string newIds =
                string.Join(
                    "-",
                    categories.Select(m => m.Id.GetValueOrDefault()));

            if (!currIds.EqualsNoCase(newIds)) {
                using (SQLiteConnectionWrapperLock dbCw = this.GetDbConnection()) {
                    bool transAtStart = dbCw.Conn.IsInTransaction;

                    if (!transAtStart) {
                        dbCw.Conn.BeginTransaction();
                    }

                    // An unsaved article is stored first so that the link rows get its id.
                    if (article.Id.GetValueOrDefault() <= 0) {
                        new ShopArticleController(this.Context).Store(article);
                    }

                    ShopCategoryController cc =
                        new ShopCategoryController(this.Context);

                    ShopArticlesCategoriesController ArtCatController =
                        new ShopArticlesCategoriesController(this.Context);

                    // Deletes all links of this article before writing the new ones.
                    dbCw.Conn
                        .GetAllWithChildren<ShopArticlesCategoriesModel>(recursive: this.RecursiveSelect)
                        .Where(ac => ac.ArticleId == article.Id.GetValueOrDefault())
                        .ForEach(ac => ArtCatController.Delete(ac));

                    // Each category's position in the argument becomes its OrderPosition, starting
                    // at 0; unsaved categories are stored first.
                    categories
                        .Index()
                        .ForEach(a => {
                            if (a.Value.Id.GetValueOrDefault() <= 0) {
                                cc.Store(a.Value);
                            }
                            ArtCatController.Store(
                                new ShopArticlesCategoriesModel {
                                    CategoryId = a.Value.Id.GetValueOrDefault(),
                                    ArticleId = article.Id.GetValueOrDefault(),
                                    OrderPosition = a.Key
                                });
                        });

                    // Commits only when this method began the transaction.
                    if (!transAtStart) {
                        dbCw.Conn.Commit();
                    }
                }
            }
        }
    }
}
