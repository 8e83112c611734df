/*
 * Exposes general project settings to scripts, reachable as "CurrentWebSettings" or as
 * "CurrentWebProjectSettings". The RSS flag, the user name and the title are read from the wrapped
 * WebProjectSettingsGeneral on each access, so nothing is cached in this object.
 */
using System.Runtime.InteropServices;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Settings;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Web
{
    [ComVisible(true)]
    public class WebProjectSettingsScriptObject : BaseScriptObject
    {
        private readonly WebProjectSettingsGeneral _associatedObject;

        public WebProjectSettingsScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebProjectSettingsGeneral associatedObject)
            : base(host,scriptContext)
        {
            _associatedObject = associatedObject;
        }

        public override string NameForScript
        {
            get { return "CurrentWebSettings"; }
        }
        /// <summary>
        /// Gives this object a second script name next to the one returned by NameForScript.
        /// </summary>
        public override string AlternativeNameForScript
        {
            get { return "CurrentWebProjectSettings"; }
        }

        public bool IsRssGenerationEnabled { get { return _associatedObject.IsRssGenerationEnabled; } }

        public string CurrentUserSamName { get { return _associatedObject.CurrentUserSamName; } }

        public string Title
        {
            get{ return _associatedObject.Title;  }
            
        }
    }
}
