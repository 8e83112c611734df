/*
 * Exposes the script context to scripts under the name ScriptContext. ContextOutputFlavor reads
 * the flavor from the context's store information, while IsPreview and IsOutput compare the
 * context's currently rendered output with Preview and Output, so these come from two different
 * properties.
 */
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Scripting.Engine;

namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Common
{
    public class ScriptContextScriptObject : IScriptObject
    {
        private readonly ScriptContext _scriptContext;

        public ScriptContextScriptObject(ScriptContext scriptContext)
        {
            _scriptContext = scriptContext;
        }

        public string NameForScript { get { return "ScriptContext"; } }

        public string AlternativeNameForScript { get { return NameForScript; } }

        public OutputFlavor ContextOutputFlavor
        {
            get { return _scriptContext.ContextStoreInformation.OutputFlavor; }
        }

        public bool IsPreview
        {
            get { return _scriptContext.CurrentlyRenderedOutput == OutputFlavor.Preview; }
        }

        public bool IsOutput
        {
            get { return _scriptContext.CurrentlyRenderedOutput == OutputFlavor.Output; }
        }
    }
}
