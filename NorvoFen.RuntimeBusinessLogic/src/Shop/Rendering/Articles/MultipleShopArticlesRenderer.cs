/*
 * Follows the same flow as rendering all article languages, but only for the articles passed in.
 * Each article's languages are converted to the simple rendering model and rendered one by one.
 * The database is marked dirty once at the end if any language was stored.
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

namespace NorvoFen.RuntimeBusinessLogic.Shop.Rendering.Articles
{
    public sealed class MultipleShopArticlesRenderer
    {
        private IRenderingCentral _central;
        private OutputFlavor _outputFlavor;
        private ShopContext _shopContext;

        public MultipleShopArticlesRenderer(IRenderingCentral central, OutputFlavor outputFlavor, ShopContext shopContext)
        {
            _central = central;
            _outputFlavor = outputFlavor;
            _shopContext = shopContext;
        }

        public void Render(IList<Models.Primary.ShopArticleModel> articles)
        {
            // A null or empty list returns without logging, rendering or touching the database.
            if (articles != null && articles.Any())
            {
                // The count logged here is the number of articles, not the number of languages
                // rendered below.
                LogAndTraceHelper.LogInfo($"Starting to render HTML in {articles.Count} articles.");
                var dirty = false;
                var r = new OneShopArticleLanguageRenderer(this._central, this._outputFlavor, this._shopContext);
                // SelectMany flattens the articles, so two articles with three and two languages
                // give five Render calls, and all of them write to the same captured dirty.
                articles.SelectMany(a => a.Languages).ForEach(model => { r.Render(model.ToSimpleLanguageModel(), ref dirty); });
                LogAndTraceHelper.LogInfo($"Finished rendering HTML in {articles.Count} articles.");
                if (dirty)
                {
                    new ShopArticleLanguageController(this._shopContext).CheckMarkDbAsDirty("ArticleLanguages rendered.");
                }   //  if
            }   //  if
        }   //  Render
    }   //  class
}   //  ns
