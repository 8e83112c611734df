/*
 * Read-only COM-visible script wrapper over the general web project settings. Scripts see it as
 * "CurrentWebSettings", or by the alternative name "CurrentWebProjectSettings".
 */
using System.Runtime.InteropServices;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings;

namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Web
{
    [ComVisible(true)]
    public class WebProjectSettingsScriptObject : BaseScriptObject
    {
        #region Private Fields

        /// <summary>
        /// Not checked for null. With a null object, every property getter below throws
        /// NullReferenceException.
        /// </summary>
        private readonly WebProjectSettingsGeneral _associatedObject;

        #endregion
        
        public WebProjectSettingsScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebProjectSettingsGeneral associatedObject)
            : base(host, scriptContext)
        {
            _associatedObject = associatedObject;
        }
        
        public override string NameForScript
        {
            get
            {
                return "CurrentWebSettings";
            }
        }
        
        public override string AlternativeNameForScript
        {
            get
            {
                return "CurrentWebProjectSettings";
            }
        }

        /// <summary>
        /// Each getter reads through to the wrapped settings on every access, so scripts see the
        /// current values and not a copy taken at construction.
        /// </summary>
        public bool IsRssGenerationEnabled
        {
            get
            {
                return _associatedObject.IsRssGenerationEnabled;
            }
        }

        public string CurrentUserSamName
        {
            get
            {
                return _associatedObject.CurrentUserSamName;
            }
        }

        public string Title
        {
            get
            {
                return _associatedObject.Title;
            }
        }        
    }
}
