/*
 * Reads and updates category language rows: a single lookup by id, a narrow projection of all rows
 * for rendering, and a write-back of only the rendered description. The projection and the
 * write-back work as a pair, so a renderer can read Description and store DescriptionRendered
 * without loading or saving full models.
 */
using System.Collections.Generic;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;

using CategoryLanguage = NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary.ShopCategoryLanguageModel;
using SQLiteNetExtensions.Extensions;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Optimized;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;

public sealed class ShopCategoryLanguageController : LocalBaseController<CategoryLanguage>
{
    public ShopCategoryLanguageController(ShopContext context) : base(context, true, true, true)
    {
    }

    public CategoryLanguage GetCategoryLanguageById(int categoryLanguageId)
    {
        // Loads every language row with its children and then picks the first matching Id, so the
        // cost grows with the table size; an unknown id returns null.
        using (SQLiteConnectionWrapperLock db1 = GetDbConnection())
            return db1.Conn.GetAllWithChildren<CategoryLanguage>(recursive: RecursiveSelect)
                .FirstOrDefault(b => b.Id.GetValueOrDefault() == categoryLanguageId);
    }

    public List<ShopCategoryLanguageSimpleForRenderingModel> GetAllCategoryLanguagesSimpleForRendering()
    {
        using (SQLiteConnectionWrapperLock db1 = GetDbConnection())
            return db1.Conn.Query<ShopCategoryLanguageSimpleForRenderingModel>(@"SELECT 
                    Id,
                    CategoryId,
                    LanguageCode,
                    Description,
                    DescriptionRendered

                FROM
                    CategoryLanguages");
    }

    public void StoreSimple(ShopCategoryLanguageSimpleForRenderingModel model)
    {
        using (SQLiteConnectionWrapperLock db1 = GetDbConnection())
        {
            // Writes DescriptionRendered alone and leaves Description and the other columns
            // untouched; an unknown Id updates no row and raises no error.
            db1.Conn.Execute(
                @"UPDATE 
                    CategoryLanguages 

                SET 
                    DescriptionRendered = ?

                WHERE 
                    Id = ?",
                model.DescriptionRendered,
                model.Id
            );
        }
    }
}
