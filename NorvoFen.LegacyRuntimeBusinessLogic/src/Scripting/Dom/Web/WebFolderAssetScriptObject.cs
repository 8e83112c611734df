/*
 * Gives scripts a view of a folder asset, forwarding its source-folder settings from the wrapped
 * WebFolderAsset on top of the members WebAssetScriptObject provides. It keeps its own typed
 * reference to the same asset it hands to the base, and adds no logic beyond these reads.
 */
using System.Runtime.InteropServices;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Folders;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Web
{
    [ComVisible(true)]
    public class WebFolderAssetScriptObject : WebAssetScriptObject
    {
        private readonly WebFolderAsset _associatedObject;

        public WebFolderAssetScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebFolderAsset associatedObject)
            : base(host, scriptContext,associatedObject)
        {
            _associatedObject = associatedObject;
        }

        public override string NameForScript
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Returns the ZlpDirectoryInfo object itself, while SourceFolderPathAbsolute below gives a
        /// plain string.
        /// </summary>
        public ZlpDirectoryInfo EffectiveSourceFolderAbsolute
        {
            get { return _associatedObject.EffectiveSourceFolderAbsolute; }
        }

        public string SourceFolderPathAbsolute
        {
            get { return _associatedObject.SourceFolderPathAbsolute; }
        }

        public bool IncludeSubFolders
        {
            get { return _associatedObject.IncludeSubFolders; }
        }
    }
}
