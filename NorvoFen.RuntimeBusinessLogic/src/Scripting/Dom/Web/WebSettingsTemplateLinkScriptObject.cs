/*
 * Script wrapper for the link between web settings and a template. Scripts see it as
 * "CurrentTemplate", or by the alternative name "CurrentTemplateLink". Its properties read the
 * template folder path, output folder, symbolic name, primary flag and shared-asset flag from the
 * wrapped link on each access. It also wraps the linked template project in a new script object,
 * using the host and script context that the base class holds.
 */
using System.Runtime.InteropServices;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Template;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;

namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Web
{
    [ComVisible(true)]
    public class WebSettingsTemplateLinkScriptObject : BaseScriptObject
    {
        #region Private Fields

        private readonly WebSettingsTemplateLink _associatedObject;

        #endregion
        
        public WebSettingsTemplateLinkScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebSettingsTemplateLink associatedObject)
            : base(host, scriptContext)
        {
            _associatedObject = associatedObject;
        }

        public string TemplateFolder
        {
            get
            {
                // Returns the folder's full path string, not the folder object. This throws if the
                // link has no folder object.
                return _associatedObject.TemplateFolder.FullName;
            }
        }

        public string RelativeOutputFolder
        {
            get
            {
                // Returns the raw stored output base folder as it is, without resolving it against
                // any base path.
                return _associatedObject.RawOutputBaseFolder;
            }
        }

        public string SymbolicName
        {
            get
            {
                return _associatedObject.SymbolicName;
            }
        }

        public bool IsPrimary
        {
            get
            {
                return _associatedObject.IsPrimary;
            }
        }

        public bool UseSharedFileAssets
        {
            get
            {
                // Presents the link's UseSharedAssetFiles value to scripts under the name
                // UseSharedFileAssets.
                return _associatedObject.UseSharedAssetFiles;
            }
        }
        
        public override string NameForScript
        {
            get
            {
                return "CurrentTemplate";
            }
        }

        public override string AlternativeNameForScript
        {
            get
            {
                return "CurrentTemplateLink";
            }
        }

        public TemplateProjectScriptObject TemplateProject
        {
            get
            {
                // Each access builds a new TemplateProjectScriptObject, so two reads give two
                // different wrapper instances. When the link has no template project, scripts
                // receive null.
                TemplateProject templateProject = _associatedObject.GetTemplateProject();
                if (templateProject != null)
                {
                    return new TemplateProjectScriptObject(Host, RealScriptContext, templateProject);
                }
                
                return null;
            }
        }
    }
}
