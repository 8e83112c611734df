/*
 * Reads, writes and deletes shop categories in the Categories table, serving all reads from one
 * list loaded with its related records and held in the context's in-memory cache. Lookups by id,
 * by parent or by id set all filter that cached list. Each write, whether through the base store,
 * a raw SQL update or a delete, clears the whole cache afterwards, and the SQL-based ones also
 * mark the database dirty. The multi-row edits join an outer transaction if one is open, or else
 * open and commit their own. Deleting a category cascades to articles linked only to it, to child
 * categories, to link rows and to language rows, and queues removal of its images on the thread
 * pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MoreLinq;
using Microsoft.Data.SqlClient;
using SQLiteNetExtensions.Extensions;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBase.Files;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
using NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;
using NorvoFen.RuntimeBusinessLogic.Shop.Preparation.Single;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using Ralvenor.VoyagerLibrary.Common.IO;

using Category = NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary.ShopCategoryModel;
using CategoryLanguage = NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary.ShopCategoryLanguageModel;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;

public sealed class ShopCategoryController : LocalBaseController<Category>
{
    public ShopCategoryController(ShopContext context) : base(context, false, false, true)
    {
    }

    /// <summary>
    /// Row shape for the DISTINCT image query; Query maps the selected ImageOid column onto this
    /// property by name.
    /// </summary>
    internal sealed class ImageOidModel
    {
        public string ImageOid { get; set; }
    }

    public IEnumerable<string> GetAllCategoryImageOids()
    {
        using (SQLiteConnectionWrapperLock db1 = GetDbConnection())
        {
            // Each distinct ImageOid is returned once, with null and empty values dropped; ToList
            // materialises the rows before the connection wrapper is disposed.
            return db1.Conn.Query<ImageOidModel>("SELECT DISTINCT(ImageOid) FROM Categories")
                .Select(i => i?.ImageOid).Where(i => !string.IsNullOrEmpty(i)).ToList();
        }
    }

    public Category GetCategoryById(int categoryId)
    {
        // Ids of zero or below return null without loading the cache. Otherwise the result is the
        // first cached category with a matching Id, or null. A category without an Id compares as
        // 0, so it can never match.
        if (categoryId > 0)
            return this.coreGetCategories().FirstOrDefault(b => b.Id.GetValueOrDefault() == categoryId);
        return null;
    }

    public Category[] GetRootCategories()
    {
        // A non-positive parent id makes GetChildCategories select the parentless categories.
        return GetChildCategories(-1);
    }

    private List<Category> coreGetCategories()
    {
        // All callers share this cached list. Every write of this controller clears the whole cache, so the
        // next read reloads from the database.
        List<Category> categories = Context.InMemCache.Get("ShopCategoryController.coreGetCategories") as List<Category>;
        // A null entry falls through to a fresh load, whether the key was never set or was removed
        // by a clear.
        if (categories != null)
            return categories;

        using (SQLiteConnectionWrapperLock db1 = GetDbConnection())
        {
            // Loads every category together with its related child records in one call.
            categories = db1.Conn.GetAllWithChildren<Category>();
            // The cache holds this same list instance, so any change a caller makes to it is seen
            // by every later reader until the next clear.
            Context.InMemCache.Set("ShopCategoryController.coreGetCategories", categories);
            return categories;
        }
    }

    public Category[] GetChildCategories(int parentId)
    {
        // A parentId of zero or below selects categories whose ParentId is null, zero or negative;
        // a positive parentId selects exact matches only. For example, -1 returns categories with
        // ParentId null or 0, while 5 returns those with ParentId 5. Results are ordered by
        // OrderPosition.
        return this.coreGetCategories()
            .Where(c => (parentId <= 0
                            ? !(c.ParentId.HasValue && c.ParentId.GetValueOrDefault() > 0)
                            : (c.ParentId.HasValue == true && c.ParentId.GetValueOrDefault() == parentId)))
            .OrderBy(f => f.OrderPosition)
            .ToArray();
    }

    public Category[] GetCategories(int[] ids)
    {
        // Keeps the cached categories whose Id appears in ids, in cache order rather than in the
        // order of ids; an empty ids yields an empty array.
        return this.coreGetCategories().Where(c =>
            ids.Any(i => i == c.Id.GetValueOrDefault())).ToArray();
    }

    public override void Store(Category model)
    {
        // The plain overload always asks the preparer to render.
        this.Store(model, true);
    }

    public void Store(Category model, bool wantRender)
    {
        base.Store(model);
        // The cache is cleared before preparing, so any category read the preparer makes reloads
        // and sees the saved row.
        Context.InMemCache.Clear();
        new OneShopCategoryModelPreparer(Context)
            { WantRender = wantRender }.Prepare(model);
    }

    public void StoreForAutomation(Category model)
    {
        // Writes through StoreCore and clears the cache, but runs no preparer, so nothing is
        // rendered.
        this.StoreCore(model, true, false);
        Context.InMemCache.Clear();
    }

    public void DeleteForAutomation(Category model)
    {
        this.DeleteCore(model, true, false);
        Context.InMemCache.Clear();
    }

    public void StoreOrderPosition(int categoryId, int orderPosition)
    {
        using (SQLiteConnectionWrapperLock db1 = GetDbConnection())
        {
            // The id check short-circuits before the update. A non-positive id, or an update that
            // touches no row, throws, so only categories already saved can be reordered.
            if (categoryId <= 0 || db1.Conn.Execute(
                "UPDATE Categories SET OrderPosition = ? WHERE Id = ?",
                orderPosition,
                categoryId) <= 0)
                throw new Exception("Reihenfolge kann nur für bereits gespeicherte Kategorie geändert werden.");

            Context.InMemCache.Clear();
            this.CheckMarkDbAsDirty($"Speichere DB-Model vom Typ „{typeof(Category)}“.");
        }
    }

    /// <summary>
    /// One category's target parent and sibling position in a batch tree save.
    /// </summary>
    public sealed class CategoryTreePlacement
    {
        public int CategoryId { get; init; }
        public int ParentId { get; init; }
        public int OrderPosition { get; init; }
    }

    public void StoreTreePlacements(IEnumerable<CategoryTreePlacement> placements)
    {
        // Placements with a non-positive CategoryId are dropped. If none remain, the method
        // returns without opening a connection or clearing the cache.
        var normalizedPlacements = placements.Where(placement => placement.CategoryId > 0).ToList();
        if (normalizedPlacements.Count == 0)
            return;

        using (SQLiteConnectionWrapperLock db1 = GetDbConnection())
        {
            // Joins a caller's open transaction instead of nesting; only a transaction begun here
            // is committed or rolled back here.
            bool wasInTransaction = db1.Conn.IsInTransaction;
            if (!wasInTransaction)
                db1.Conn.BeginTransaction();
            try
            {
                foreach (var placement in normalizedPlacements)
                {
                    // A placement whose id matches no row aborts the batch. When the transaction
                    // was begun here, the earlier updates of the batch are rolled back too.
                    if (db1.Conn.Execute(
                            "UPDATE Categories SET ParentId = ?, OrderPosition = ? WHERE Id = ?",
                            placement.ParentId,
                            placement.OrderPosition,
                            placement.CategoryId) <= 0)
                        throw new Exception($"Kategorie mit ID „{placement.CategoryId}“ konnte nicht organisiert werden.");
                }
                if (!wasInTransaction)
                    db1.Conn.Commit();
            }
            catch
            {
                if (!wasInTransaction && db1.Conn.IsInTransaction)
                    db1.Conn.Rollback();
                throw;
            }

            // Reached only on success, so a failed batch leaves the cache untouched.
            Context.InMemCache.Clear();
            this.CheckMarkDbAsDirty($"Speichere Kategorie-Baum vom Typ „{typeof(Category)}“.");
        }
    }

    /// <summary>
    /// Cascades in this order: articles whose only category is this one, then child categories by
    /// recursion, then article-category links, then language rows, then the category itself. All of
    /// this database work shares one transaction unless the caller already has one open.
    /// </summary>
    public override void Delete(Category category, Ralvenor.VoyagerLibrary.Common.IO.Cancelable cancelable = null)
    {
        {
            using (SQLiteConnectionWrapperLock db1 = GetDbConnection())
            {
                {
                    bool wasInTransaction = db1.Conn.IsInTransaction;
                    if (!wasInTransaction)
                        db1.Conn.BeginTransaction();

                    try
                    {
                        var articles = db1.Conn.GetAllWithChildren<ShopArticleModel>(recursive: RecursiveSelect)
                            .ToList();
                        var ac = new ShopArticleController(this.Context);
                        // An article is deleted only when GetCategoriesForArticle yields exactly
                        // one id and that id equals this category's id; articles that also sit in
                        // other categories survive and lose only this link.
                        articles.Where(d => ac.GetCategoriesForArticle(d.Id.GetValueOrDefault())?.Select(c => c.Id.GetValueOrDefault()).ToList() is { Count: 1 } a && a.Any(c => c == category.Id.GetValueOrDefault()))
                            .ForEach(a => ac.Delete(a));

                        // Each child's Delete finds the transaction already open and joins it
                        // instead of committing on its own; grandchildren are reached through the
                        // same recursion.
                        this.coreGetCategories().Where(d => d.ParentId.GetValueOrDefault() == category.Id.GetValueOrDefault())
                            .ForEach(c => this.Delete(c, cancelable));

                        var sac = new ShopArticlesCategoriesController(this.Context);
                        sac.GetFor(category).ForEach(a => sac.Delete(a));

                        category?.Languages?.ForEach(l => db1.Conn.Delete(l));
                        db1.Conn.Delete(category);

                        this.CheckMarkDbAsDirty(
                            $"Lösche DB-Model vom Typ 'ShopCategoryModel' mit ID „{category?.Id}“.");

                        // Queued work runs on the thread pool independently of whether the
                        // transaction later commits or rolls back.
                        ThreadPoolManager.Instance.QueueWorkItem(
                            "Lösche Bilder von Shop-Kategorie nach deren Löschen.",
                            delegate(ThreadQueueWorkItemCallbackParameters a)
                            {
                                ImageAssetDeletionHelper.DeleteReferedImages(Context.Project, category, cancelable);
                            });
                        db1.Conn.Delete(category, recursive: RecursiveDelete);
                        Context.InMemCache.Clear();
                        this.CheckMarkDbAsDirty($"Lösche DB-Model vom Typ „{typeof(Category)}“.");

                        if (!wasInTransaction)
                            db1.Conn.Commit();
                    }
                    catch
                    {
                        if (!wasInTransaction && db1.Conn.IsInTransaction)
                            db1.Conn.Rollback();
                        throw;
                    }
                }
            }

            ThreadPoolManager.Instance.QueueWorkItem("Lösche Bilder von Shop-Kategorie nach deren Löschen.",
                delegate(ThreadQueueWorkItemCallbackParameters a)
                {
                    ImageAssetDeletionHelper.DeleteReferedImages(Context.Project, category, cancelable);
                });
        }
    }

    public void EnsureAtLeastOneCategory()
    {
        // Creates and stores one category through Store, so it is prepared and rendered, when no
        // root category exists; categories with a positive parent do not count as roots.
        if (this.GetRootCategories().None())
        {
            Category category = new Category().Initialize(Context, 0);
            this.Store(category);
        }
    }

    public void SetNewParent(int id, int parentId)
    {
        using (SQLiteConnectionWrapperLock db1 = GetDbConnection())
        {
            // Moves a single category without touching OrderPosition and without a transaction; an
            // unknown id throws.
            if (db1.Conn.Execute("UPDATE Categories SET ParentId = ? WHERE Id = ?;", parentId,
                    id) <= 0)
                throw new Exception($"Kategorie mit ID „{id}“ konnte nicht verschoben werden.");

            Context.InMemCache.Clear();
            this.CheckMarkDbAsDirty($"Speichere DB-Model vom Typ „{typeof(Category)}“.");
        }
    }

    public void ToggleActive(int categoryId)
    {
        using (SQLiteConnectionWrapperLock db1 = GetDbConnection())
        {
            // Flips IsActive in SQL: 1 becomes 0, and any other value, NULL included, becomes 1.
            // An unknown id updates no row and raises no error.
            db1.Conn.Execute(@"
                UPDATE Categories
                SET IsActive = CASE IsActive
                               WHEN 1 THEN 0
                               ELSE        1
                               END
                WHERE Id = ?;", categoryId);

            Context.InMemCache.Clear();
            this.CheckMarkDbAsDirty($"Speichere DB-Model vom Typ „{typeof(Category)}“.");
        }
    }

    public void DeleteCategoryById(int categoryId)
    {
        // The lookup goes through the cache and yields null for a non-positive or unknown id, and
        // that value is passed on to Delete as it is.
        var category = GetCategoryById(categoryId);
        this.Delete(category);
    }
}
