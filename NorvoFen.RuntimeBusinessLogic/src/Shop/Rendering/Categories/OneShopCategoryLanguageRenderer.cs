/*
 * Renders the description of one category language and stores the model only when the rendered
 * result differs from the text it held. doCheckRender chooses between running the dispatcher and
 * copying the raw description. coreRenderText runs the RenderingDispatcher in a temporary context
 * on an in-memory root page, with the configured output flavor and absolute URLs. The caller's ref
 * dirty flag is only ever set to true here.
 */
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Optimized;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.CommonInterfaces;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Rendering.Categories
{
    public sealed class OneShopCategoryLanguageRenderer
    {
        private IRenderingCentral _central;
        private OutputFlavor _outputFlavor;
        private ShopContext _shopContext;

        public OneShopCategoryLanguageRenderer(IRenderingCentral central, OutputFlavor outputFlavor, ShopContext shopContext)
        {
            _central = central;
            _outputFlavor = outputFlavor;
            _shopContext = shopContext;
        }

        public void Render(ShopCategoryLanguageSimpleForRenderingModel model, ref bool dirty)
        {
            LogAndTraceHelper.LogInfo($"Starting to render HTML in category with ID {model.CategoryId} and language code „{model.LanguageCode}“.");
            // The cancel check happens only when both the render engine context and its GUI exist.
            var gui = this._central.RenderEngineContext?.Gui;
            if (gui != null)
            {
                CancelHelper.CheckThrowCancel(gui.Cancelable);
            }   //  if
            // Only one field is rendered, so modified reflects the description alone; a change
            // leads to StoreSimple and raises the caller's flag.
            var modified = false;
            model.DescriptionRendered = this.doCheckRender(model.Description, model.DescriptionRendered, ref modified);
            if (modified)
            {
                dirty = true;
                new ShopCategoryLanguageController(this._shopContext).StoreSimple(model);
            }   //  if
            LogAndTraceHelper.LogInfo($"Finished rendering HTML in category with ID {model.Id} and language code „{model.LanguageCode}“.");
        }   //  Render

        /// <summary>
        /// Returns the dispatcher's output when the text holds dispatchable code, otherwise the
        /// text unchanged. modified becomes true if that result differs from currentText, for
        /// example description "Red" with a stored rendering of null, and once true it stays true.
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
                // location, and all URLs in the output are made absolute.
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
                        // Cleanup sits in finally so that it runs even when Process throws.
                        context.Cleanup();
                    }   //  finally
                }
            }   //  if
            return textToProcess;
        }   //  coreRenderText
    }   //  class
}   //  ns
