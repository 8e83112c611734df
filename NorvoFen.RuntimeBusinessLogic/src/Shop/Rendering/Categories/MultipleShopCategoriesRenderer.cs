/*
 * Renders the languages of only the given categories. Each category language is turned into the
 * simple rendering model and passed to one shared OneShopCategoryLanguageRenderer. The database is
 * marked dirty once afterwards if any of them was stored.
 */
using MoreLinq;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;
using System.Collections.Generic;
using System.Linq;
using NorvoFen.CommonInterfaces;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Rendering.Categories
{
    public sealed class MultipleShopCategoriesRenderer
    {
        private IRenderingCentral _central;
        private OutputFlavor _outputFlavor;
        private ShopContext _shopContext;

        public MultipleShopCategoriesRenderer(IRenderingCentral central, OutputFlavor outputFlavor, ShopContext shopContext)
        {
            _central = central;
            _outputFlavor = outputFlavor;
            _shopContext = shopContext;
        }

        public void Render(IList<Models.Primary.ShopCategoryModel> categories)
        {
            // Null or empty input returns without logging or touching the database.
            if (categories != null && categories.Any())
            {
                // The counts logged are of categories, so a category with several languages is
                // counted once.
                LogAndTraceHelper.LogInfo($"Starting to render HTML in {categories.Count} categories.");
                var dirty = false;
                var r = new OneShopCategoryLanguageRenderer(this._central, this._outputFlavor, this._shopContext);
                // SelectMany flattens the categories, so categories with two and one languages
                // give three Render calls, all writing to the same captured dirty.
                categories.SelectMany(a => a.Languages).ForEach(model =>
                {
                    r.Render(model.ToSimpleLanguageModel(), ref dirty);
                });
                LogAndTraceHelper.LogInfo($"Finished rendering HTML in {categories.Count} categories.");
                if (dirty)
                {
                    new ShopCategoryLanguageController(this._shopContext).CheckMarkDbAsDirty("CategoryLanguages rendered.");
                }   //  if
            }   //  if
        }   //  Render
    }   //  class
}   //  ns
