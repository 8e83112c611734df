/*
 * Renders the HTML of every article language that the controller returns for rendering, one after
 * another, through a single shared OneShopArticleLanguageRenderer. Any language whose rendered
 * text changed and was stored raises the local dirty flag. Only then is the database marked dirty,
 * and only once, after the whole loop.
 */
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using System.Linq;
using NorvoFen.CommonInterfaces;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Rendering.Articles
{
    public sealed class AllShopArticlesRenderer
    {
        private IRenderingCentral _central;
        private OutputFlavor _outputFlavor;
        private ShopContext _shopContext;

        public AllShopArticlesRenderer(IRenderingCentral central, OutputFlavor outputFlavor, ShopContext shopContext)
        {
            _central = central;
            _outputFlavor = outputFlavor;
            _shopContext = shopContext;
        }

        public void Render()
        {
            // An empty result skips the logging and the rendering entirely, so nothing is marked
            // dirty.
            var arts = new ShopArticleLanguageController(this._shopContext).GetAllArticleLanguagesSimpleForRendering();
            if (arts.Any())
            {
                LogAndTraceHelper.LogInfo($"Starting to render HTML in {arts.Count} article languages.");
                var dirty = false;
                var r = new OneShopArticleLanguageRenderer(this._central, this._outputFlavor, this._shopContext);
                // The lambda captures the local dirty, so each ref call updates the same variable,
                // and a true set by one language stays true for the check below.
                arts.ForEach(model => { r.Render(model, ref dirty); });
                LogAndTraceHelper.LogInfo($"Finished rendering HTML in {arts.Count} article languages.");
                if (dirty)
                {
                    new ShopArticleLanguageController(this._shopContext).CheckMarkDbAsDirty("ArticleLanguages rendered.");
                }   //  if
            }   //  if
        }   //  Render
    }   //  class
}   //  ns
