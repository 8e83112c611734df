/*
 * Renders the per-language descriptions of one shop article into HTML and saves each language
 * whose rendered text changed. Render walks the languages, checks for cancellation, and passes the
 * short and long descriptions through doCheckRender. When either differs, it stores the language
 * with a new ShopArticleLanguageController. doCheckRender sends only text that contains
 * dispatchable code to coreRenderText, which runs a RenderingDispatcher on a temporary root page
 * of the shop's project.
 */
using System;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Engine;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Rendering.Articles
{
    /// <summary>
    ///  A renderer that only renders a single shop article.
    /// </summary>
    public sealed class OneShopArticleRenderer
    {
        /// <summary>
        /// The central supplies the cancel source and the profiler setting, the flavor goes into
        /// each rendering context, and the shop context provides the project and the store target.
        /// </summary>
        public OneShopArticleRenderer(
            IRenderingCentral central,
            OutputFlavor outputFlavor,
            ShopContext shopContext)
        {
            _central = central;
            _outputFlavor = outputFlavor;
            _shopContext = shopContext;
        }

        public void Render(ShopArticleModel model)
        {
            Logger log = LogCentral.Current;

            log.LogInfo(
                $"Starting to render HTML in article '{model.Number}', ID {model.Id}.");

            model.Languages.ForEach(
                lang =>
                {
                    RenderEngineContext renderEngineContext = _central.RenderEngineContext;
                    if (renderEngineContext != null)
                    {
                        IRenderGui renderGui = renderEngineContext.Gui;
                        if (renderGui != null)
                        {
                            // Checked before each language is rendered; when there is no engine
                            // context or no GUI, no check happens.
                            CancelHelper.CheckThrowCancel(renderGui.Cancelable);
                        }
                    }

                    // Both fields share this flag and it is only ever set to true, so a change in
                    // either one triggers the store. For example, an unchanged short text and a
                    // description re-rendered to different HTML give true and one Store call.
                    bool modified = false;
                    lang.ShortDescriptionRendered = doCheckRender(
                        lang.ShortDescription,
                        lang.ShortDescriptionRendered,
                        ref modified);

                    lang.DescriptionRendered = doCheckRender(
                        lang.Description,
                        lang.DescriptionRendered,
                        ref modified);

                    if (modified)
                    {
                        new ShopArticleLanguageController(_shopContext).Store(lang);
                    }
                });

            log.LogInfo(
                $"Finished rendering HTML in article '{model.Number}', ID {model.Id}.");
        }

        private string doCheckRender(string text, string currentText, ref bool modified)
        {
            // Text without dispatchable code serves as its own rendered form, so plain text that
            // differs from a stale rendered value also counts as a change.
            if (RenderingDispatcher.DoesContainDispatchableCode(text))
            {
                string textRendered = coreRenderText(text);
                modified = modified || !string.Equals(textRendered, currentText);
                return textRendered;
            }
            else
            {
                modified = modified || !string.Equals(text, currentText);
                return text;
            }
        }

        private string coreRenderText(string textToProcess)
        {
            var project = _shopContext.Project;
            WebPage page = WebPageRootHelper.CreateInMemoryTemporaryRootPage(project);
            // Each call builds its own temporary root page and rendering context, with no file
            // path and with all rendered URLs made absolute.
            var renderingContext = new RenderingContext
            {
                Page = page,
                FilePath = null,
                CurrentlyRenderedOutputFlavor = _outputFlavor,
                MakeAllRenderedUrlsAbsolute = true,
                Shared =
                {
                    RenderingCentral = _central,
                    UseProfiler = _central.UseProfiler
                },
            };
            var renderingDispatcher = new RenderingDispatcher(renderingContext);
            try
            {
                return renderingDispatcher.Process(textToProcess);
            }
            finally
            {
                // Runs even when Process throws, so the per-call context is cleaned up either way.
                renderingContext.Cleanup();
            }
        }

        private readonly IRenderingCentral _central;
        private readonly OutputFlavor _outputFlavor;
        private readonly ShopContext _shopContext;
    }
}
