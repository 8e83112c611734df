using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Base;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Web {
    /// <summary>
    /// COM-visible so the VBScript engine can reach it. Apart from the NameForScript override
    /// below, everything it offers to scripts comes from BaseScriptObject.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class WebVersionInformationScriptObject : BaseScriptObject {
        /// <summary>
        ///     Initializes a new instance of the <see cref="WebVersionInformationScriptObject" /> class.
        /// </summary>
        /// <param name="host">The host.</param>
        /// <param name="scriptContext">The script context.</param>
        public WebVersionInformationScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext)
            : base(host, scriptContext) {
        }

        /// <summary>
        ///     Gets the name for script.
        /// </summary>
        /// <value>The name for script.</value>
        public override string NameForScript {
            get { return string.Empty; }
        }
    }
}
