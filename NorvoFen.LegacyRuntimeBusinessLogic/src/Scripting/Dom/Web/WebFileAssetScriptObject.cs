/*
 * Gives scripts a view of a file asset, adding file metadata, path lookups and a re-import action
 * to what WebAssetScriptObject exposes for the same asset. The constructor hands the asset to the
 * base and also keeps it typed as WebFileAsset for the file-specific members. Both virtual-path
 * properties create a WebFileAssetController on each read and resolve against the template project
 * reached through the script context's template link.
 */
using System;
using System.Runtime.InteropServices;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Files;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Web
{
    [ComVisible(true)]
    public class WebFileAssetScriptObject : WebAssetScriptObject
    {
        private readonly WebFileAsset _associatedObject;

        public WebFileAssetScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebFileAsset associatedObject)
            : base(host, scriptContext, associatedObject)
        {
            _associatedObject = associatedObject;
        }

        public override string NameForScript
        {
            get { return string.Empty; }
        }

        public int FileSize
        {
            get { return _associatedObject.FileSize; }
        }

        public DateTime FileChangeDate
        {
            get { return _associatedObject.FileChangeDate; }
        }

        public bool FileExists
        {
            get { return _associatedObject.FileExists; }
        }
        
        public string FileExtension
        {
            get { return _associatedObject.FileExtension; }
        }

        public string CompletePath
        {
            get
            {
                var sfp = _associatedObject.SourceFilePath;
                // When the asset has no source file, scripts get an empty string rather than null.
                if (sfp!=null)
                {   
                    return sfp.FullName;
                }
                
                return string.Empty;
            }
        }

        public string VirtualPathRelative
        {
            get 
            {
                var controller =
                    new WebFileAssetController(_associatedObject);
                // The relative path also needs the current page and store information, while the
                // absolute path below needs only the template project.
                return controller.GetFileAssetRelativeVirtualFilePath(RealScriptContext.ContextTemplateLink.GetTemplateProject(), RealScriptContext.ContextPage,RealScriptContext.ContextStoreInformation);
                
            }
        }

        public string VirtualPathAbsolute
        {
            get 
            {
                var controller =
                    new WebFileAssetController(_associatedObject);
                return controller.GetFileAssetAbsoluteVirtualFilePath(RealScriptContext.ContextTemplateLink.GetTemplateProject());
            }
        }

        public void ReImport(string copyFromFilePath)
        {
            // The path string is wrapped in a ZlpFileInfo and passed with this asset to the import
            // controller.
            WebFileAssetImportController.PerformFileOperation_ReImport(_associatedObject, new ZlpFileInfo(copyFromFilePath));
        }
    }
}
