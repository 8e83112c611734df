/*
 * Builds the article list rows for the default language with one SQL query from GetSql, and binds
 * the ids positionally to its "?" placeholders. Each row joins the article, its default-language
 * texts and its category link. A category id of 0 means no category filter.
 */
namespace NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Optimized
{
    using System.Collections.Generic;
    using System.Linq;
    using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
    using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
    using NorvoFen.RuntimeBusinessLogic.Shop.Models.Optimized;

    public sealed class ShopArticleInListController : LocalOptimizedBaseController
    {
        public ShopArticleInListController(ShopContext context)
            : base(context)
        {
        }

        public List<ShopArticleInListModel> GetArticlesInAllCategories()
        {
            // Category 0 makes GetSql emit no WHERE clause, so articles without any category link
            // are included too.
            return this.GetArticlesInCategory(0);
        }

        public List<ShopArticleInListModel> GetArticlesInCategory(int categoryId)
        {
            using (SQLiteConnectionWrapperLock conn = this.GetDbConnection())
            {
                // The left join to ArticlesCategories yields one row per category link. DistinctBy
                // keeps the first row per article in OrderPosition order.
                return conn.Conn.Query<ShopArticleInListModel>(this.GetSql(0, categoryId), categoryId).DistinctBy(a => a.Id).ToList();
            }
        }

        public ShopArticleInListModel GetArticleInCategory(int articleId, int categoryId)
        {
            using (SQLiteConnectionWrapperLock conn = this.GetDbConnection())
            {
                // The two arguments fill the placeholders in order: article id first, then
                // category id.
                return conn.Conn.FindWithQuery<ShopArticleInListModel>(this.GetSql(articleId, categoryId), articleId, categoryId);
            }
        }

        /// <summary>
        /// The cases are: article &gt; 0 with category &gt; 0 filters on both; article &gt; 0 with
        /// category &lt;= 0 throws; article &lt;= 0 with category &gt; 0 filters by category; both
        /// &lt;= 0 gives no filter.
        /// </summary>
        private string GetSql(int articleId, int categoryId)
        {
            // The code is pasted into string literals rather than bound, so each single quote is
            // doubled to keep the literal closed.
            string languageCode = this.GetDefaultLanguageCode()?.Replace("'", "''");

            string whereClause;
            if (articleId > 0)
            {
                if (categoryId > 0)
                {
                    whereClause = "WHERE ArticlesCategories.ArticleId = ? AND ArticlesCategories.CategoryId = ?";
                }
                else
                {
                    throw new System.Exception("CategoryID <= 0 ist unerwartet.");
                }
            }
            else
            {
                if (categoryId > 0)
                {
                    whereClause = "WHERE ArticlesCategories.CategoryId = ?";
                }
                else
                {
                    whereClause = string.Empty;
                }
            }

            // The main image is the lowest OrderPosition image, but the variant image comes from
            // the highest OrderPosition variant (DESC). The left joins keep articles that have no
            // text in the language (Name is null) or no category link.
            return $@"
                SELECT 
                    Articles.Id AS Id,
                    Articles.IsActive AS IsActive,
                    Articles.Number AS Number,
                    ArticleLanguages.Name AS Name,
                    ArticleLanguages.Description AS Description,
                    ArticleLanguages.Price AS Price,
                    ArticlesCategories.Id AS ArticlesCategoriesId,
                    ArticlesCategories.CategoryId AS CategoryId,
                    ArticlesCategories.OrderPosition AS OrderPosition,
                    (SELECT ArticleImages.ImageOid FROM ArticleImages WHERE ArticleImages.ArticleId = Articles.Id ORDER BY ArticleImages.OrderPosition ASC LIMIT 1) AS ImageOid,
                    (SELECT ArticleVariants.ImageOid FROM ArticleVariants WHERE ArticleVariants.ArticleId = Articles.Id ORDER BY ArticleVariants.OrderPosition DESC LIMIT 1) AS VariantImageOid,
                    (SELECT LegalEntities.CurrencyCode FROM LegalEntities WHERE LegalEntities.LanguageCode = '{languageCode}') AS CurrencyCode

                FROM Articles
                    
                LEFT JOIN ArticleLanguages
                ON ArticleLanguages.ArticleId = Articles.Id AND ArticleLanguages.LanguageCode = '{languageCode}'

                LEFT JOIN ArticlesCategories
                ON ArticlesCategories.ArticleId = Articles.Id
                    
                {whereClause}

                ORDER BY
                    ArticlesCategories.OrderPosition
                ";
        }
    }
}
