/*
 * Exposes a ScriptContext to scripts under the name "ScriptContext", used for both the primary and
 * alternative names. It reports the output flavor from the context's store information. It also
 * reports whether the output currently being rendered is the preview flavor or the output flavor.
 */
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Engine;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Common
{
    public class ScriptContextScriptObject : IScriptObject
    {
         private readonly ScriptContext _scriptContext;
        public ScriptContextScriptObject(ScriptContext scriptContext)
        {
            this._scriptContext = scriptContext;
        }

        public string NameForScript
        {
            get { return "ScriptContext"; }
        }

        public string AlternativeNameForScript
        {
            get { return (this.NameForScript); }
        }

        public OutputFlavor ContextOutputFlavor
        {
            get { return (this._scriptContext.ContextStoreInformation.OutputFlavor); }
        }

        public bool IsPreview
        {
            // IsPreview and IsOutput read CurrentlyRenderedOutput, while ContextOutputFlavor reads
            // the store information.
            get { return (this._scriptContext.CurrentlyRenderedOutput == OutputFlavor.PreviewFlavor); }
        }

        public bool IsOutput
        {
            get { return (this._scriptContext.CurrentlyRenderedOutput == OutputFlavor.OutputFlavor); }
        }


    }
}
