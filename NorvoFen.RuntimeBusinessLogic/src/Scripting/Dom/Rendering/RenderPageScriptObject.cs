/*
 * Base script object wrapping a RenderPage; the constructor is protected, so only derived classes
 * can create one, and its script name is empty.
 */
using System.Runtime.InteropServices;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Base;

namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Rendering
{
    [ComVisible(true)]
    public class RenderPageScriptObject : BaseScriptObject
    {
        private readonly RenderPage _associatedObject;

        protected RenderPageScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, RenderPage associatedObject) : base(host, scriptContext)
        {
            _associatedObject = associatedObject;
        }

        public override string NameForScript
        {
            get { return string.Empty; }
        }
    }
}
