/*
 * Stores and deletes discounts and manages their many-to-many restrictions to articles and
 * categories, in the forms used by automation. Restriction ids are read sorted ascending from the
 * link tables. They are replaced wholesale: the links of one discount are deleted and then
 * reinserted from normalised id lists inside one transaction. Deleting a discount first removes
 * its language rows and both kinds of link rows by raw SQL, and only then lets the base delete
 * remove the discount.
 */
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using System.Collections.Generic;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;

public sealed class ShopDiscountController : LocalBaseController<ShopDiscountModel>
{
    public ShopDiscountController(ShopContext context) : base(context, false, false, true)
    {
    }

    public void StoreForAutomation(ShopDiscountModel model)
    {
        // Stores through StoreCore only; no preparer runs and no cache is cleared here.
        this.StoreCore(model, true, false);
    }

    public int[] GetArticleRestrictionIdsForAutomation(int discountId)
    {
        using (SQLiteConnectionWrapperLock db1 = GetDbConnection())
        {
            // Returns the article ids linked to the discount in ascending order; an unknown
            // discount yields an empty array.
            return db1.Conn.Table<Models.ManyToMany.ShopDiscountsArticlesModel>()
                .Where(link => link.DiscountId == discountId)
                .Select(link => link.ArticleId)
                .OrderBy(id => id)
                .ToArray();
        }
    }

    public int[] GetCategoryRestrictionIdsForAutomation(int discountId)
    {
        using (SQLiteConnectionWrapperLock db1 = GetDbConnection())
        {
            // Works like the article variant, but over the category link table.
            return db1.Conn.Table<Models.ManyToMany.ShopDiscountsCategoriesModel>()
                .Where(link => link.DiscountId == discountId)
                .Select(link => link.CategoryId)
                .OrderBy(id => id)
                .ToArray();
        }
    }

    public void StoreRestrictionsForAutomation(
        int discountId,
        IEnumerable<int> articleIds,
        IEnumerable<int> categoryIds)
    {
        // Ids of zero or below are dropped and duplicates removed, so the inserts never repeat a
        // pair. For example, {3, 0, 3, 1} becomes [1, 3].
        var normalizedArticleIds = articleIds
            .Where(id => id > 0)
            .Distinct()
            .OrderBy(id => id)
            .ToArray();
        var normalizedCategoryIds = categoryIds
            .Where(id => id > 0)
            .Distinct()
            .OrderBy(id => id)
            .ToArray();

        using (SQLiteConnectionWrapperLock db1 = GetDbConnection())
        {
            // Joins an open outer transaction. Otherwise it begins its own, so a failing insert
            // rolls back the deletes too and the old restrictions survive.
            bool wasInTransaction = db1.Conn.IsInTransaction;
            if (!wasInTransaction)
                db1.Conn.BeginTransaction();
            try
            {
                // Delete-then-insert replaces the whole set; an empty input leaves the discount
                // with no restrictions of that kind.
                db1.Conn.Execute("DELETE FROM DiscountsArticles WHERE DiscountId = ?", discountId);
                foreach (int articleId in normalizedArticleIds)
                    db1.Conn.Execute(
                        "INSERT INTO DiscountsArticles (DiscountId, ArticleId) VALUES (?, ?)",
                        discountId,
                        articleId);

                db1.Conn.Execute("DELETE FROM DiscountsCategories WHERE DiscountId = ?", discountId);
                foreach (int categoryId in normalizedCategoryIds)
                    db1.Conn.Execute(
                        "INSERT INTO DiscountsCategories (DiscountId, CategoryId) VALUES (?, ?)",
                        discountId,
                        categoryId);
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

    public void DeleteForAutomation(ShopDiscountModel model)
    {
        int discountId = model.Id.GetValueOrDefault();
        // A discount without a positive Id skips the link cleanup and goes straight to DeleteCore.
        if (discountId > 0)
        {
            using (SQLiteConnectionWrapperLock db1 = GetDbConnection())
            {
                // Dependent rows are removed first, each by discount id, before the discount
                // itself is deleted.
                db1.Conn.Execute("DELETE FROM DiscountLanguages WHERE DiscountId = ?", discountId);
                db1.Conn.Execute("DELETE FROM DiscountsArticles WHERE DiscountId = ?", discountId);
                db1.Conn.Execute("DELETE FROM DiscountsCategories WHERE DiscountId = ?", discountId);
            }
        }

        this.DeleteCore(model, false, false);
    }
}
