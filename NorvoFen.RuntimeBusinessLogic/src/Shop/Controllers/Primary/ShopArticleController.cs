/*
 * Manages shop articles kept in SQLite, with each method taking its own locked connection wrapper
 * from GetDbConnection and disposing it when done. Saving runs the base persistence, removes stale
 * image references for articles that already existed, and then runs a preparer that can render.
 * Deleting queues image cleanup on the thread pool. Category membership lives in link rows
 * carrying an OrderPosition. The Set methods compare old and new id sequences and, only when they
 * differ, delete every link on one side and reinsert them in the given order, opening a
 * transaction only when none is already active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using MoreLinq;
using SQLiteNetExtensions.Extensions;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.ManyToMany;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;
using NorvoFen.RuntimeBusinessLogic.Shop.Preparation.Single;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary
{
    public sealed class ShopArticleController : LocalBaseController<ShopArticleModel>
    {
        /// <summary>
        /// Anchored at both ends and case-insensitive, so "A-12" and "a-12" match but "A-12x" or
        /// "B-3" do not. It is built once as a static field and reused for every row scanned.
        /// </summary>
        private static readonly Regex ArticleNumberPattern = new Regex(
            @"^A-(\d+)$",
            RegexOptions.Compiled | RegexOptions.IgnoreCase);

        public ShopArticleController(ShopContext context) : base(context, true, true, true)
        {
        }

        /// <summary>
        /// Counts every row in the Articles table, whatever its IsActive value.
        /// </summary>
        public int CountAllArticles()
        {
            using (SQLiteConnectionWrapperLock wrapper = GetDbConnection())
            {
                return wrapper.Conn.ExecuteScalar<int>("SELECT COUNT(*) FROM Articles");
            }
        }

        /// <summary>
        /// Scans all non-null numbers and keeps the largest ordinal among those matching the
        /// pattern. For example, "A-7", "a-12", "B-3" and "A-x" give a maximum of 12, so the result
        /// is 13. With no matching rows the result is 1. Digit runs too long for int fail TryParse
        /// and are skipped.
        /// </summary>
        public int GetNextArticleNumberOrdinal()
        {
            using (SQLiteConnectionWrapperLock wrapper = GetDbConnection())
            {
                List<string> existingArticleNumbers = wrapper.Conn.QueryScalars<string>(
                    "SELECT Number FROM Articles WHERE Number IS NOT NULL");

                int maxOrdinal = 0;

                foreach (string articleNumber in existingArticleNumbers)
                {
                    // Blank numbers are skipped; the others are trimmed before matching, so " A-4
                    // " still counts as 4.
                    if (string.IsNullOrWhiteSpace(articleNumber)) continue;

                    Match m = ArticleNumberPattern.Match(articleNumber.Trim());

                    if (m.Success
                        && int.TryParse(m.Groups[1].Value, out int ordinal)
                        && ordinal > maxOrdinal)
                    {
                        maxOrdinal = ordinal;
                    }
                }

                return maxOrdinal + 1;
            }
        }

        /// <summary>
        /// Combines the prefix with the next ordinal, for example "A-13". The number is computed
        /// over its own connection and is not written anywhere by this method.
        /// </summary>
        public string CreateNextArticleNumber()
        {
            return $"A-{GetNextArticleNumberOrdinal()}";
        }

        public ShopArticleModel GetArticleById(int articleId)
        {
            // Ids of zero or below return null without opening a connection.
            if (articleId <= 0) return null;

            using (SQLiteConnectionWrapperLock wrapper = GetDbConnection())
            {
                return wrapper.Conn.GetWithChildren<ShopArticleModel>(
                    articleId, recursive: RecursiveSelect);
            }
        }

        /// <summary>
        /// The row is deleted first, and image cleanup then runs later on the thread pool. The
        /// delegate captures the model instance and the cancelable, so it works from that in-memory
        /// object after its row is gone.
        /// </summary>
        public override void Delete(ShopArticleModel model, Cancelable cancelable = null)
        {
            base.Delete(model, cancelable);

            ThreadPoolManager.Instance.QueueWorkItem(
                "Lösche Bilder von Shop-Artikel nach dessen Löschen.",
                delegate
                {
                    ImageAssetDeletionHelper.DeleteReferedImages(Context.Project, model, cancelable);
                });
        }

        /// <summary>
        /// The plain Store override always renders.
        /// </summary>
        public override void Store(ShopArticleModel model)
        {
            Store(
                model: model,
                wantRender: true
            );
        }

        public void Store(ShopArticleModel model, bool wantRender)
        {
            // Captured before base.Store, so the check reflects the Id as the caller passed it. A
            // null or non-positive Id counts as new.
            bool freshlyCreated = model.Id is null or <= 0;

            base.Store(model);

            // Only articles that existed before can hold image references that are no longer
            // valid, so new ones skip this cleanup.
            if (!freshlyCreated)
            {
                ShopArticleImageController aimages = new ShopArticleImageController(Context);

                aimages.DeleteInvalidArticleImageReferences(
                    model: model,
                    cancelable: null);
            }

            // The preparer runs after storing on both paths, and WantRender decides whether it
            // renders.
            OneShopArticleModelPreparer p = new OneShopArticleModelPreparer(Context)
            {
                WantRender = wantRender,
            };

            p.Prepare(model);
        }

        /// <summary>
        /// Same path as Store but without rendering.
        /// </summary>
        public void StoreForAutomation(ShopArticleModel model)
        {
            Store(
                model: model,
                wantRender: false
            );
        }

        /// <summary>
        /// Calls DeleteCore directly instead of this class's Delete override, so no image-deletion
        /// work item is queued.
        /// </summary>
        public void DeleteForAutomation(ShopArticleModel model)
        {
            DeleteCore(
                model,
                true,
                false
            );
        }

        /// <summary>
        /// Loads every link row and filters it in memory. Ids are ordered by OrderPosition, with
        /// ArticleId breaking ties.
        /// </summary>
        public ShopArticleModel[] GetArticlesForCategory(int categoryId)
        {
            List<int> articleIds;

            using (SQLiteConnectionWrapperLock wrapper = GetDbConnection())
            {
                articleIds = wrapper.Conn
                    .GetAllWithChildren<ShopArticlesCategoriesModel>(recursive: RecursiveSelect)
                    .Where(b => b.CategoryId == categoryId)
                    .OrderBy(b => b.OrderPosition)
                    .ThenBy(b => b.ArticleId)
                    .Select(b => b.ArticleId)
                    .ToList();

                // All articles are loaded and filtered to those ids, then reordered by each id's
                // position in the list. For example, links (position 0, article 5) and (position
                // 1, article 2) give [5, 2] even if the articles load as [2, 5]. A link to a
                // missing article yields nothing, and a duplicated id still yields one article.
                return wrapper.Conn
                    .GetAllWithChildren<ShopArticleModel>(recursive: RecursiveSelect)
                    .Where(a => articleIds.Any(i => i == a.Id))
                    .ToList()
                    .OrderBy(b => articleIds.FindIndex(a => a == b.Id))
                    .ToArray();
            }
        }

        /// <summary>
        /// The result follows the order in which categories load, not any link OrderPosition.
        /// </summary>
        public ShopCategoryModel[] GetCategoriesForArticle(int articleId)
        {
            List<int> categoryIds;

            using (SQLiteConnectionWrapperLock wrapper = GetDbConnection())
            {
                categoryIds = wrapper.Conn
                    .GetAllWithChildren<ShopArticlesCategoriesModel>(recursive: RecursiveSelect)
                    .Where(b => b.ArticleId == articleId)
                    .Select(b => b.CategoryId)
                    .ToList();

                return wrapper.Conn
                    .GetAllWithChildren<ShopCategoryModel>(recursive: RecursiveSelect)
                    .Where(a => categoryIds.Any(i => i == a.Id))
                    .ToArray();
            }
        }

        /// <summary>
        /// Compares by the default legal entity's language for name and price. A descending sort
        /// negates the comparison result. List.Sort is not stable, so equal keys may swap.
        /// </summary>
        public void SortArticlesForCategory(ShopCategoryModel category, SortArticleType type, bool asc)
        {
            List<ShopArticleModel> articles = GetArticlesForCategory(category.Id.GetValueOrDefault()).ToList();

            // With zero or one article there is nothing to sort. SetArticlesForCategory is still
            // called, and it finds an unchanged sequence and writes nothing.
            if (articles.Count > 1)
            {
                ShopLegalEntityController lec = new ShopLegalEntityController(Context);
                ShopLegalEntityModel le = lec.GetDefaultEntity();

                articles.Sort(delegate (ShopArticleModel x, ShopArticleModel y)
                {
                    int ret;

                    switch (type)
                    {
                        case SortArticleType.Name:
                            ret = string.Compare(x.GetLanguage(le.LanguageCode, Context).Name, y.GetLanguage(le.LanguageCode, Context).Name, comparisonType: StringComparison.OrdinalIgnoreCase);
                            break;
                        case SortArticleType.Number:
                            ret = string.Compare(x.Number, y.Number, comparisonType: StringComparison.OrdinalIgnoreCase);
                            break;
                        case SortArticleType.Price:
                            ret = decimal.Compare(x.GetLanguage(le.LanguageCode, Context).Price, y.GetLanguage(le.LanguageCode, Context).Price);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(type), type, null);
                    }

                    return asc ? ret : -ret;
                });
            }

            SetArticlesForCategory(category, articles.ToArray());
        }

        /// <summary>
        /// Existing links are replaced only when the joined id sequence changes. For example, old
        /// [5, 2] gives "5-2" and new [2, 5] gives "2-5", so the links are rewritten. Unsaved
        /// articles appear as 0 in that string.
        /// </summary>
        public void SetArticlesForCategory(ShopCategoryModel category, ShopArticleModel[] articles)
        {
            ShopArticleModel[] oldArticles = GetArticlesForCategory(category.Id.GetValueOrDefault());

            string oldArticlesStr = string.Join("-", oldArticles.Select(m => m.Id.GetValueOrDefault()));
            string articlesStr = string.Join("-", articles.Select(m => m.Id.GetValueOrDefault()));

            if (!oldArticlesStr.EqualsNoCase(articlesStr))
            {
                using (SQLiteConnectionWrapperLock wrapper = GetDbConnection())
                {
                    // A transaction is opened and committed only when this call starts one. Inside
                    // an outer transaction the writes join it, and the outer caller commits.
                    bool wasInTransaction = wrapper.Conn.IsInTransaction;

                    if (wasInTransaction is false)
                    {
                        wrapper.Conn.BeginTransaction();
                    }

                    // A new category is stored first so the link rows get a real CategoryId.
                    if (category.Id.GetValueOrDefault() <= 0)
                    {
                        ShopCategoryController cc = new ShopCategoryController(Context);
                        cc.Store(category);
                    }

                    ShopArticleController ac = new ShopArticleController(Context);
                    ShopArticlesCategoriesController acc = new ShopArticlesCategoriesController(Context);

                    // Every existing link of the category is deleted before reinsertion, so the
                    // list passed in becomes the complete membership.
                    wrapper.Conn
                        .GetAllWithChildren<ShopArticlesCategoriesModel>(recursive: RecursiveSelect)
                        .Where(b => b.CategoryId == category.Id.GetValueOrDefault())
                        .ForEach(b => acc.Delete(b));

                    // Index supplies the zero-based position, which becomes OrderPosition. Unsaved
                    // articles are stored through a separate controller, with rendering, before
                    // their link is written.
                    MoreEnumerable.Index(articles)
                        .ForEach(delegate (KeyValuePair<int, ShopArticleModel> a)
                        {
                            if (a.Value.Id.GetValueOrDefault() <= 0)
                            {
                                ac.Store(a.Value);
                            }
                            acc.Store(new ShopArticlesCategoriesModel
                            {
                                ArticleId = a.Value.Id.GetValueOrDefault(),
                                CategoryId = category.Id.GetValueOrDefault(),
                                OrderPosition = a.Key,
                            });
                        });

                    if (wasInTransaction is false)
                    {
                        wrapper.Conn.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Same replacement as the model overload, but it takes raw ids and cannot store unsaved
        /// articles.
        /// </summary>
        public void SetArticlesForCategory(ShopCategoryModel category, int[] articles)
        {
            ShopArticleModel[] oldArticles = GetArticlesForCategory(category.Id.GetValueOrDefault());

            string oldArticlesStr = string.Join("-", oldArticles.Select(m => m.Id.GetValueOrDefault()));
            // The ids are joined as given, so [2, 5] becomes "2-5" for comparison with the stored
            // order.
            string articlesStr = string.Join("-", articles.Select(m => m));

            if (!oldArticlesStr.EqualsNoCase(articlesStr))
            {
                using (SQLiteConnectionWrapperLock wrapper = GetDbConnection())
                {
                    bool wasInTransaction = wrapper.Conn.IsInTransaction;

                    if (wasInTransaction is false)
                    {
                        wrapper.Conn.BeginTransaction();
                    }

                    try
                    {
                    if (category.Id.GetValueOrDefault() <= 0)
                    {
                        ShopCategoryController cc = new ShopCategoryController(Context);
                        cc.Store(category);
                    }

                    ShopArticlesCategoriesController acc = new ShopArticlesCategoriesController(Context);

                    wrapper.Conn
                        .GetAllWithChildren<ShopArticlesCategoriesModel>(recursive: RecursiveSelect)
                        .Where(b => b.CategoryId == category.Id.GetValueOrDefault())
                        .ForEach(b => acc.Delete(b));

                    MoreEnumerable.Index(articles)
                        .ForEach(delegate (KeyValuePair<int, int> a)
                        {
                            // Any id of zero or below aborts the whole call. Links already written
                            // in this loop are then undone by the rollback below when this call
                            // owns the transaction.
                            if (a.Value <= 0) throw new Exception("Ungespeicherter Artikel.");

                            acc.Store(new ShopArticlesCategoriesModel
                            {
                                ArticleId = a.Value,
                                CategoryId = category.Id.GetValueOrDefault(),
                                OrderPosition = a.Key,
                            });
                        });

                    if (wasInTransaction is false)
                    {
                        wrapper.Conn.Commit();
                    }
                    }
                    catch
                    {
                        // The rollback happens only if this call began the transaction. Otherwise
                        // the exception is rethrown and the outer owner decides.
                        if (wasInTransaction is false)
                        {
                            wrapper.Conn.Rollback();
                        }
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// The wantRender flag picks between the rendering and automation variants of every store
        /// and delete below, for the article, the categories and the links alike.
        /// </summary>
        public void SetCategoriesForArticle(
            ShopArticleModel article, ShopCategoryModel[] categories,
            bool wantRender = true)
        {
            // The old categories are sorted by id, while the new ones keep the caller's order. Old
            // {3, 1} gives "1-3", so passing [3, 1] counts as a change and rewrites the links with
            // positions 0 and 1, whereas passing [1, 3] writes nothing.
            ShopCategoryModel[] oldCategories = GetCategoriesForArticle(article.Id.GetValueOrDefault())
                .OrderBy(m => m.Id.GetValueOrDefault())
                .ToArray();

            string oldCategoriesStr = string.Join("-", oldCategories.Select(m => m.Id.GetValueOrDefault()));
            string categoriesStr = string.Join("-", categories.Select(m => m.Id.GetValueOrDefault()));

            if (!oldCategoriesStr.EqualsNoCase(categoriesStr))
            {
                using (SQLiteConnectionWrapperLock wrapper = GetDbConnection())
                {
                    bool wasInTransaction = wrapper.Conn.IsInTransaction;

                    if (wasInTransaction is false)
                    {
                        wrapper.Conn.BeginTransaction();
                    }

                    // A new article is stored first so its Id exists before links are deleted and
                    // inserted.
                    if (article.Id.GetValueOrDefault() <= 0)
                    {
                        if (wantRender)
                        {
                            ShopArticleController ac = new ShopArticleController(Context);
                            ac.Store(article);
                        }
                        else
                        {
                            ShopArticleController ac = new ShopArticleController(Context);
                            ac.StoreForAutomation(article);
                        }
                    }

                    ShopCategoryController cc = new ShopCategoryController(Context);
                    ShopArticlesCategoriesController acc = new ShopArticlesCategoriesController(Context);

                    // Removes every link of this article, whatever its category, before
                    // reinserting from the given array.
                    wrapper.Conn
                        .GetAllWithChildren<ShopArticlesCategoriesModel>(recursive: RecursiveSelect)
                        .Where(ac => ac.ArticleId == article.Id.GetValueOrDefault())
                        .ForEach(delegate (ShopArticlesCategoriesModel ac)
                        {
                            if (wantRender)
                            {
                                acc.Delete(ac);
                            }
                            else
                            {
                                acc.DeleteForAutomation(ac);
                            }
                        });

                    MoreEnumerable.Index(categories)
                        .ForEach(delegate (KeyValuePair<int, ShopCategoryModel> a)
                        {
                            // Unsaved categories are stored before their link row so CategoryId is
                            // not 0.
                            if (a.Value.Id.GetValueOrDefault() <= 0)
                            {
                                if (wantRender)
                                {
                                    cc.Store(a.Value);
                                }
                                else
                                {
                                    cc.StoreForAutomation(a.Value);
                                }
                            }

                            ShopArticlesCategoriesModel toStore = new ShopArticlesCategoriesModel
                            {
                                CategoryId = a.Value.Id.GetValueOrDefault(),
                                ArticleId = article.Id.GetValueOrDefault(),
                                OrderPosition = a.Key,
                            };

                            if (wantRender)
                            {
                                acc.Store(toStore);
                            }
                            else
                            {
                                acc.StoreForAutomation(toStore);
                            }
                        });

                    if (wasInTransaction is false)
                    {
                        wrapper.Conn.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// A value of 1 becomes 0 and anything else, including 0 or NULL, becomes 1. An id with no
        /// row updates nothing and raises no error.
        /// </summary>
        public void ToggleActive(int articleId)
        {
            using (SQLiteConnectionWrapperLock wrapper = GetDbConnection())
            {
                wrapper.Conn.Execute(@"
                UPDATE Articles
                SET IsActive = CASE IsActive
                               WHEN 1 THEN 0
                               ELSE        1
                               END
                WHERE Id = ?;", articleId);
            }
        }

        /// <summary>
        /// Goes through the Delete override, so image cleanup is queued. The model passed on is
        /// whatever GetArticleById returns, which is null for ids of zero or below.
        /// </summary>
        public void DeleteArticleById(int articleId)
        {
            ShopArticleModel article = GetArticleById(articleId);
            Delete(article);
        }
    }
}
