/*
 * Renders the short and the full description of one article language, and stores the model only
 * when either rendered text differs from what it held. doCheckRender decides per field whether to
 * run the dispatcher or to copy the raw text. coreRenderText runs a RenderingDispatcher in a
 * throwaway context, built on an in-memory temporary root page with the configured output flavor
 * and absolute URLs. The dirty flag that callers pass in is only ever set to true here.
 */
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Optimized;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.CommonInterfaces;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Rendering.Articles
{
    public sealed class OneShopArticleLanguageRenderer
    {
        private IRenderingCentral _central;
        private OutputFlavor _outputFlavor;
        private ShopContext _shopContext;

        public OneShopArticleLanguageRenderer(IRenderingCentral central, OutputFlavor outputFlavor, ShopContext shopContext)
        {
            _central = central;
            _outputFlavor = outputFlavor;
            _shopContext = shopContext;
        }

        public void Render(ShopArticleLanguageSimpleForRenderingModel model, ref bool dirty)
        {
            LogAndTraceHelper.LogInfo($"Starting to render HTML in article with ID {model.ArticleId} and language code „{model.LanguageCode}“.");
            // Cancellation is checked only when both the render engine context and its GUI are
            // present; without them this method renders with no cancel check.
            var gui = this._central.RenderEngineContext?.Gui;
            if (gui != null)
            {
                CancelHelper.CheckThrowCancel(gui.Cancelable);
            }   //  if
            // Both fields OR into modified, so a change in either one leads to a single store of
            // the whole model.
            var modified = false;
            model.ShortDescriptionRendered = this.doCheckRender(model.ShortDescription, model.ShortDescriptionRendered, ref modified);
            model.DescriptionRendered = this.doCheckRender(model.Description, model.DescriptionRendered, ref modified);
            if (modified)
            {
                dirty = true;
                new ShopArticleLanguageController(this._shopContext).StoreSimple(model);
            }   //  if
            LogAndTraceHelper.LogInfo($"Finished rendering HTML in article with ID {model.Id} and language code „{model.LanguageCode}“.");
        }   //  Render

        /// <summary>
        /// Returns the text to keep as rendered: the dispatcher's output when the text holds
        /// dispatchable code, otherwise the raw text. modified turns true when that result differs
        /// from currentText, for example text "Hi" with currentText null, and it never goes back to
        /// false.
        /// </summary>
        private string doCheckRender(string text, string currentText, ref bool modified)
        {
            if (RenderingDispatcherHelper.DoesContainDispatchableCode(text))
            {
                var result = this.coreRenderText(text);
                modified = modified || !string.Equals(result, currentText);
                return result;
            }   //  if
            modified = modified || !string.Equals(text, currentText);
            return text;
        }   //  doCheckRender

        private string coreRenderText(string textToProcess)
        {
            if (RenderingDispatcherHelper.DoesContainDispatchableCode(textToProcess))
            {
                // The page exists only in memory and FilePath is null, so rendering has no file
                // location; every URL in the output is made absolute.
                var tpage = WebPageRootHelper.CreateInMemoryTemporaryRootPage(this._shopContext.Project);
                {
                    var context = new RenderingContext
                    {
                        Page = tpage,
                        FilePath = null,
                        CurrentlyRenderedOutputFlavor = this._outputFlavor,
                        MakeAllRenderedUrlsAbsolute = true,
                        Shared =
                        {
                            RenderingCentral = this._central
                        },
                    };
                    var rd = new RenderingDispatcher(context);
                    try
                    {
                        return rd.Process(textToProcess);
                    }   //  try
                    finally
                    {
                        // Cleanup sits in finally so that it runs whether Process returns or
                        // throws.
                        context.Cleanup();
                    }   //  finally
                }
            }   //  if
            return textToProcess;
        }   //  coreRenderText
    }   //  class
}   //  ns
