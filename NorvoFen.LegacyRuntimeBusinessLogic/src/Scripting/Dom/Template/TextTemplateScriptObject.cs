/*
 * Read-only COM-visible script view of one text template, exposing its name and value under the
 * script name TextTemplate.
 */
using System.Runtime.InteropServices;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using Ralvenor.VoyagerLibrary.Data;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Template
{
    [ComVisible(true)]
    public class TextTemplateScriptObject : BaseScriptObject
    {
        private readonly TextTemplate _associatedObject;

        /// <summary>
        /// Internal, so scripts cannot construct one; instances come from code in this assembly,
        /// such as the manager's GetTextTemplate.
        /// </summary>
        internal TextTemplateScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, TextTemplate associatedObject)
            : base(host, scriptContext)
        {
            _associatedObject = associatedObject;
        }

        public override string NameForScript => "TextTemplate";

        public string Name => _associatedObject.Name;

        public string Value => _associatedObject.Value;
    }
}
