/*
 * Reads and updates the per-language article texts. A lookup by Id loads every row with its
 * children and filters in memory. The rendering path instead reads a flat projection of the text
 * columns and writes back only the two rendered columns, leaving the rest of each row untouched.
 */
using System.Linq;
using System.Collections.Generic;
using SQLiteNetExtensions.Extensions;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Optimized;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.ManyToMany;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary
{
    public sealed class ShopArticleLanguageController : LocalBaseController<ShopArticleLanguageModel>
    {
        public ShopArticleLanguageController(ShopContext context) : base(context, true, true, true)
        {            
        }

        public ShopArticleLanguageModel GetArticleLanguageById(int articleLanguageId)
        {
            using(var conn = GetDbConnection())
            {
                // Every row is loaded before filtering, so the cost grows with the table. A row
                // with a null Id compares as 0, and when nothing matches the result is null.
                return conn.Conn.GetAllWithChildren<ShopArticleLanguageModel>(recursive: RecursiveSelect).Where(b => b.Id.GetValueOrDefault() == articleLanguageId).FirstOrDefault();
            }
        }

        public List<ShopArticleLanguageSimpleForRenderingModel> GetAllArticleLanguagesSimpleForRendering()
        {
            using(var conn = GetDbConnection())
            {
                // Result columns map by name onto the simple model. There is no filter, so every
                // language row of every article is returned.
                return conn.Conn.Query<ShopArticleLanguageSimpleForRenderingModel>(@"SELECT 
                    Id,
                    ArticleId,
                    LanguageCode,
                    Description,
                    ShortDescription,
                    DescriptionRendered,
                    ShortDescriptionRendered

                FROM
                    ArticleLanguages");
            }
        }

        public void StoreSimple(ShopArticleLanguageSimpleForRenderingModel model)
        {
            using(var conn = GetDbConnection())
            {
                // Only the two rendered texts change, matched by Id. If no row has that Id,
                // nothing is updated and no error is raised.
                conn.Conn.Execute(@"UPDATE 
                    ArticleLanguages 

                SET 
                    DescriptionRendered = ?, 
                    ShortDescriptionRendered = ? 

                WHERE 
                    Id = ?", model.DescriptionRendered, model.ShortDescriptionRendered, model.Id);
            }
        }
    }
}
