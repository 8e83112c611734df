/*
 * Holds the per-render state that script objects read: the page, template link, store information,
 * output flavour, render dispatcher, rendering context, input/output contexts and the absolute-URL
 * flag. All of these are set together through Initialize, because their setters are private. Until
 * Initialize runs they are null, or false for the flag. Scope is the only property callers can set
 * freely.
 */
using NorvoFen.RuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Scripting
{
    public class ScriptContext
    {
        /// <summary>
        /// Calling this again overwrites all eight values at once, but leaves Scope unchanged.
        /// </summary>
        public void Initialize(WebPage contextPage,
                               WebSettingsTemplateLink contextTemplateLink,
                               StoreInformation contextStoreInformation,
                               OutputFlavor currentlyRenderedOutput,
                               RenderDispatcher contextRenderDispatcher,
                               RenderingContext contextRenderContext,
                               IRenderingInputOutputContexts inputOutputContexts,
                               bool contextMakeAllRenderedUrlsAbsolute)
        {
            ContextPage = contextPage;
            ContextTemplateLink = contextTemplateLink;
            ContextStoreInformation = contextStoreInformation;
            CurrentlyRenderedOutput = currentlyRenderedOutput;
            ContextRenderDispatcher = contextRenderDispatcher;
            ContextRenderContext = contextRenderContext;
            ContextMakeAllRenderedUrlsAbsolute = contextMakeAllRenderedUrlsAbsolute;
            InputOutputContexts = inputOutputContexts;
        }

        public WebPage ContextPage { get; private set; }
        public WebSettingsTemplateLink ContextTemplateLink { get; private set; }
        public StoreInformation ContextStoreInformation { get; private set; }
        public OutputFlavor CurrentlyRenderedOutput { get; private set; }
        public RenderDispatcher ContextRenderDispatcher { get; private set; }
        public RenderingContext ContextRenderContext { get; private set; }
        public bool ContextMakeAllRenderedUrlsAbsolute { get; private set; }
        public IRenderingInputOutputContexts InputOutputContexts { get; private set; }
        /// <summary>
        /// Public setter, and Initialize does not reset it, so a value stays in place across
        /// re-initialisation.
        /// </summary>
        public object Scope { get; set; }
    }
}
