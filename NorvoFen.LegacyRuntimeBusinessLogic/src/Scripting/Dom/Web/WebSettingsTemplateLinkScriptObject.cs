/*
 * Exposes a web project's link to a template to scripts as "CurrentTemplate" or
 * "CurrentTemplateLink". Its members read from the wrapped WebSettingsTemplateLink at call time,
 * some under a different name, and TemplateProject builds a new TemplateProjectScriptObject on
 * each access.
 */
using System.Runtime.InteropServices;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Template;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.TemplateWebbingConnection;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Web
{
    [ComVisible(true)]
    public class WebSettingsTemplateLinkScriptObject : BaseScriptObject
    {
        private readonly WebSettingsTemplateLink _associatedObject;

        public WebSettingsTemplateLinkScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebSettingsTemplateLink associatedObject)
            : base(host, scriptContext)
        {
            _associatedObject = associatedObject;
        }

        /// <summary>
        /// Reads FullName from the link's folder object, so it needs TemplateFolder to be non-null;
        /// RelativeOutputFolder below returns RawOutputBaseFolder unchanged.
        /// </summary>
        public string TemplateFolder { get { return _associatedObject.TemplateFolder.FullName; } }
        public string RelativeOutputFolder { get { return _associatedObject.RawOutputBaseFolder; } }
        public string SymbolicName { get { return _associatedObject.SymbolicName; } }
        public bool IsPrimary { get { return _associatedObject.IsPrimary; } }

        /// <summary>
        /// The script name UseSharedFileAssets maps to the link's UseSharedAssetFiles setting.
        /// </summary>
        public bool UseSharedFileAssets
        {
            get
            {
                return _associatedObject.UseSharedAssetFiles;
            }
        }

        public override string NameForScript
        {
            get { return "CurrentTemplate"; }
        }
        public override string AlternativeNameForScript
        {
            get { return "CurrentTemplateLink"; }
        }

        public TemplateProjectScriptObject TemplateProject
        {
            get
            {
                var templateProject = _associatedObject.GetTemplateProject();
                // If the link resolves to no template project, scripts get null instead of a
                // wrapper.
                return templateProject!=null?new TemplateProjectScriptObject(Host,RealScriptContext,templateProject):null;
            }
        }
    }
}
