/*
 * Renders the description of every category language that the controller returns, using one shared
 * OneShopCategoryLanguageRenderer. The database is marked dirty once at the end, and only if some
 * language was stored because its rendered text changed.
 */
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using System.Linq;
using NorvoFen.CommonInterfaces;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Rendering.Categories
{
    public sealed class AllShopCategoriesRenderer
    {
        private IRenderingCentral _central;
        private OutputFlavor _outputFlavor;
        private ShopContext _shopContext;

        public AllShopCategoriesRenderer(IRenderingCentral central, OutputFlavor outputFlavor, ShopContext shopContext)
        {
            _central = central;
            _outputFlavor = outputFlavor;
            _shopContext = shopContext;
        }

        public void Render()
        {
            var cats = new ShopCategoryLanguageController(this._shopContext).GetAllCategoryLanguagesSimpleForRendering();
            // With no category languages, nothing is logged, rendered or marked.
            if (cats.Any())
            {
                LogAndTraceHelper.LogInfo($"Starting to render HTML in {cats.Count} category languages.");
                var dirty = false;
                var r = new OneShopCategoryLanguageRenderer(this._central, this._outputFlavor, this._shopContext);
                // The captured local dirty is shared by all the ref calls, so any single change
                // keeps it true until the check below.
                cats.ForEach(model => { r.Render(model, ref dirty); });
                LogAndTraceHelper.LogInfo($"Finished rendering HTML in {cats.Count} category languages.");
                if (dirty)
                {
                    new ShopCategoryLanguageController(this._shopContext).CheckMarkDbAsDirty("CategoryLanguages rendered.");
                }   //  if
            }   //  if
        }   //  Render
    }   //  class
}   //  ns
