/*
 * Reads category list rows for the default language, each with a count of its direct children,
 * through one SQL query from GetSql. The query selects either a single category by id, the
 * children of a parent, or the root categories.
 */
namespace NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Optimized
{
    using System;
    using System.Collections.Generic;
    using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
    using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
    using NorvoFen.RuntimeBusinessLogic.Shop.Models.Optimized;

    public sealed class ShopCategoryInListController : LocalOptimizedBaseController
    {
        public ShopCategoryInListController(ShopContext context)
            : base(context)
        {
        }

        public ShopCategoryInListModel GetCategoryById(int categoryId)
        {
            using (SQLiteConnectionWrapperLock conn = this.GetDbConnection())
            {
                // A categoryId <= 0 throws here, because GetSql rejects treatAsParent false
                // without a positive id.
                return conn.Conn.FindWithQuery<ShopCategoryInListModel>(this.GetSql(categoryId, false), categoryId);
            }
        }

        public List<ShopCategoryInListModel> GetRootCategories()
        {
            // Any id <= 0 selects the roots; -1 takes that path.
            return this.GetChildCategories(-1);
        }

        public List<ShopCategoryInListModel> GetChildCategories(int parentId)
        {
            using (SQLiteConnectionWrapperLock conn = this.GetDbConnection())
            {
                return conn.Conn.Query<ShopCategoryInListModel>(this.GetSql(parentId, true), parentId);
            }
        }

        /// <summary>
        /// With categoryId &lt;= 0 it matches roots, which are rows whose ParentId is NULL or 0.
        /// Otherwise treatAsParent picks a ParentId match (the children) or an Id match (that one
        /// category).
        /// </summary>
        private string GetSql(int categoryId, bool treatAsParent)
        {
            string languageCode = this.GetDefaultLanguageCode()?.Replace("'", "''");

            string whereClause;
            if (categoryId <= 0)
            {
                if (treatAsParent == false)
                {
                    throw new Exception("Wert 'treatAsParent' = FALSE ist unerwartet.");
                }

                whereClause = "WHERE (Categories.ParentId IS NULL OR Categories.ParentId = 0)";
            }
            else
            {
                whereClause = treatAsParent
                    ? "WHERE Categories.ParentId = ?"
                    : "WHERE Categories.Id = ?";
            }

            // ChildrenCount counts every category whose ParentId is this one, whether it is active
            // or not. The left join keeps categories that have no text in the language.
            return $@"
                SELECT 
                    Categories.Id AS Id,
                    Categories.ParentId AS ParentId,
                    Categories.OrderPosition AS OrderPosition,
                    Categories.IsActive AS IsActive,
                    Categories.ImageOid AS ImageOid,
                    CategoryLanguages.Name AS Name,
                    CategoryLanguages.Description AS Description,
                    (SELECT COUNT(*) FROM Categories C WHERE C.ParentId = Categories.Id) AS ChildrenCount

                FROM Categories
                    
                LEFT JOIN CategoryLanguages
                ON CategoryLanguages.CategoryId = Categories.Id AND CategoryLanguages.LanguageCode = '{languageCode}'
                    
                {whereClause}

                ORDER BY
                    Categories.OrderPosition
                ";
        }
    }
}
