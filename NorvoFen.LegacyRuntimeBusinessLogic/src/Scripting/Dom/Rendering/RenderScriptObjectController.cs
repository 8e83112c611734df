/*
 * Renders a text fragment with a fresh RenderInterpreter swapped into the shared render
 * environment. It restores the previous plug-in when done, so the outer render keeps its own. The
 * RenderDispatcher rewrites the text through its ref parameter. Which dispatcher overload runs
 * depends on whether the RenderingContext is empty.
 */
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Rendering {
    internal sealed class RenderScriptObjectController {
        private readonly RenderingContext _context;
        private readonly IRenderEnvironment _environment;
        private readonly IRuntimeBusinessLogicHost _host;
        private readonly IRenderingInputOutputContexts _inputOutputContexts;


        public RenderScriptObjectController(IRuntimeBusinessLogicHost host, IRenderEnvironment environment, RenderingContext context, IRenderingInputOutputContexts inputOutputContexts) {
            this._host = host;
            this._environment = environment;
            this._inputOutputContexts = inputOutputContexts;
            this._context = context;
        }

        private bool hasRenderingContext {
            // True when the RenderingContext carries state, so the fragment is rendered within it
            // rather than just against the page.
            get { return !this._context.IsEmpty; }
        }

        public string RenderText(string text, bool removeInlineEditing) {
            // Saved so the swap below can be undone even if rendering throws.
            IRenderPlugIn curPlugIn = this._environment.PlugIn;
            try {
                this._environment.PlugIn = new NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core.Interpreter.RenderInterpreter(this._host, _environment.WebProject);
                if (this.hasRenderingContext) {
                    // The dispatcher does its work in the constructor and writes the result back
                    // into text by ref. No instance is kept.
                    new RenderDispatcher(this._host, _environment.Dispatcher, this._context, this._inputOutputContexts, ref text);
                }
                else {
                    // Without a rendering context, the fragment is dispatched against the
                    // environment's page only.
                    new RenderDispatcher(this._host, _environment.Page, this._inputOutputContexts, ref text);
                }
            }
            finally {
                this._environment.PlugIn = curPlugIn;
            }

            this._environment.PlugIn = curPlugIn;

            if (removeInlineEditing) {
                // Only when asked, the rendered text is passed through PreviewManager to strip
                // inline-editing placeholders.
                return PreviewManager.RemoveInlineEditingPlaceholders(text, true);
            }
            return text;
        }
    }
}
