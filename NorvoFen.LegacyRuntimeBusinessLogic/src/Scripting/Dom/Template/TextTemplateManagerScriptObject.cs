/*
 * Exposes a text template manager to COM-visible scripts under the name TextTemplateManager,
 * wrapping each template it returns in a script object.
 */
using System.Runtime.InteropServices;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Managers;
using Ralvenor.VoyagerLibrary.Data;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Template
{
    [ComVisible(true)]
    public class TextTemplateManagerScriptObject : BaseScriptObject
    {
        private readonly TextTemplateManager _associatedObject;

        public TextTemplateManagerScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, TextTemplateManager associatedObject)
            : base(host, scriptContext)
        {
            _associatedObject = associatedObject;
        }

        public override string NameForScript => "TextTemplateManager";

        /// <summary>
        /// Returns null when the manager finds no template for the name, so scripts must test the
        /// result. Otherwise each call creates a new wrapper sharing this object's Host and
        /// RealScriptContext, so two lookups of one name give distinct wrappers.
        /// </summary>
        public TextTemplateScriptObject GetTextTemplate(string name)
        {
            var textTemplate = _associatedObject.GetTextTemplate(name);
            if (textTemplate != null)
            {
                return new TextTemplateScriptObject(Host, RealScriptContext, textTemplate);
            }
            return null;
        }
    }
}
