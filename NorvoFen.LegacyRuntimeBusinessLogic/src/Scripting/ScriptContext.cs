/*
 * Holds the rendering state that script objects read while a page is rendered: the page and
 * template link, store and rendering objects, and a flag for absolute URLs. These properties have
 * private setters, so Initialize is the only way to fill them, and it sets them all in one call.
 * Until it is called they keep their defaults of null and false. Scope stays separately settable
 * from outside.
 */
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting
{
	public class ScriptContext
	{
		public WebPage ContextPage { get; private set; }
		public WebSettingsTemplateLink ContextTemplateLink { get; private set; }
		public StoreInformation ContextStoreInformation { get; private set; }
		public OutputFlavor CurrentlyRenderedOutput { get; private set; }

		public RenderDispatcher ContextRenderDispatcher { get; private set; }
		public RenderingContext ContextRenderContext { get; private set; }
		public bool ContextMakeAllRenderedUrlsAbsolute { get; private set; }

		public IRenderingInputOutputContexts InputOutputContexts { get; private set; }

		public object Scope { get; set; }

        /// <summary>
        /// Calling Initialize again overwrites every value except Scope, which is left as it was.
        /// </summary>
        public void Initialize(WebPage contextPage, WebSettingsTemplateLink contextTemplateLink, StoreInformation contextStoreInformation, OutputFlavor currentlyRenderedOutput, RenderDispatcher contextRenderDispatcher, RenderingContext contextRenderContext, IRenderingInputOutputContexts inputOutputContexts, bool contextMakeAllRenderedUrlsAbsolute)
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
	}
}
