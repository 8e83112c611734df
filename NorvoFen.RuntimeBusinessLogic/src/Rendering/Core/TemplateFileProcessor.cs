/*
 * Decides which files copied into template media folders must be rendered, and renders their
 * dispatchable code. The base class matches file extensions against a project-wide list, read once
 * and cached. The derived processor also requires a "_media" directory. Process then renders the
 * text in the context of the project's first global page, whose root folder is pointed at the
 * destination directory. That lets relative media paths resolve from the file's real location.
 */
using System.Collections.Generic;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Core
{
    public class TemplateFileProcessorBase
    {
        private readonly WebProject _webProject;

        /// <summary>
        /// Filled on the first IsProcessableJob call and never refreshed, so later changes to the
        /// global attribute are not seen by this instance.
        /// </summary>
        private List<string> _cacheForProcessableExtensions;

        public TemplateFileProcessorBase(WebProject webProject)
        {
            _webProject = webProject;
        }

        public bool IsProcessableJob(ZlpFileInfo destinationFilePath)
        {
            if(_cacheForProcessableExtensions == null)
            {
                string extList = _webProject.AttributeManager.LookupGlobalAttributeValue("processable-template-file-extensions");
                _cacheForProcessableExtensions = new List<string>();
                // Without the attribute the defaults are .css, .html and .less. Otherwise entries
                // split on commas or semicolons and are trimmed, so ".css; .js" yields ".css" and
                // ".js".
                if(string.IsNullOrEmpty(extList))
                {
                    _cacheForProcessableExtensions.Add(".css");
                    _cacheForProcessableExtensions.Add(".html");
                    _cacheForProcessableExtensions.Add(".less");
                }
                else
                {
                    foreach(string ext in extList.Split(',', ';'))
                    {
                        _cacheForProcessableExtensions.Add(ext.Trim());
                    }
                }
            }
            // The match is exact and case-sensitive against the extension including its dot.
            return _cacheForProcessableExtensions.Contains(destinationFilePath.Extension);
        }

        public bool IsLessCssJob(ZlpFileInfo filePath)
        {
            return filePath != null && filePath.Extension.EndsWith(".less");
        }

        public void ProcessLessCssFile(ZlpFileInfo sourceFilePath)
        {
            // The destination is the source path with its extension changed to .css.
            ProcessLessCssFile(sourceFilePath, new ZlpFileInfo(ZlpPathHelper.ChangeExtension(sourceFilePath.FullName, ".css")));
        }

        public void ProcessLessCssFile(ZlpFileInfo sourceFilePath, ZlpFileInfo destinationFilePath)
        {
            throw new System.NotImplementedException(".less files cannot be processed yet.");
        }
    }

    internal sealed class TemplateFileProcessor : TemplateFileProcessorBase
    {
        private readonly RenderEngine _engine;
        private readonly IRuntimeBusinessLogicHost _host;
        private readonly IRenderingInputOutputContexts _inputOutputContexts;

        public TemplateFileProcessor(IRuntimeBusinessLogicHost host, RenderEngine engine, IRenderingInputOutputContexts inputOutputContexts)
            : base(engine.WebProject)
        {
            _host = host;
            _engine = engine;
            _inputOutputContexts = inputOutputContexts;
        }

        #region Own Methods

        /// <summary>
        /// Hides the base check rather than overriding it. Only a non-null file whose directory
        /// path contains "_media" is tested against the extension list.
        /// </summary>
        public bool IsProcessableJob(ZlpFileInfo destinationFilePath)
        {
            return destinationFilePath != null &&
                   destinationFilePath.DirectoryName != null && destinationFilePath.DirectoryName.Contains("_media") &&
                   base.IsProcessableJob(destinationFilePath);
        }

        /// <summary>
        /// Text with no dispatchable code is returned unchanged, and no page is set up.
        /// </summary>
        public string Process(string text, ZlpFileInfo destinationFilePath)
        {
            if(RenderDispatcher.DoesContainDispatchableCode(text))
            {
                string renderText = text;
                WebPage globalPage = _engine.WebProject.PageManager.GetFirstGlobalPage(_engine.WebProject.PageManager.GetFirstProjectFolder(PageActiveMode.Active, PageVisibleMode.All), PageActiveMode.Active, PageVisibleMode.All);
                // Destinations under the output base folder (case-insensitive) are resolved
                // against it. All others are assumed to be under the preview base folder.
                string parentDir = destinationFilePath.FullName.StartsWith(_engine.WebProject.SettingsOutput.GetOutputBaseFolder().FullName, System.StringComparison.InvariantCultureIgnoreCase) ? _engine.WebProject.SettingsOutput.GetOutputBaseFolder().FullName : _engine.WebProject.SettingsOutput.GetPreviewBaseFolder().FullName;
                // For example, output base C:\out and destination C:\out\_media\css\site.css give
                // "_media\css". That then becomes "/_media/css".
                string rootFolderName = ZlpPathHelper.GetRelativePath(parentDir, destinationFilePath.DirectoryName);
                rootFolderName = ZlpPathHelper.SetBackSlashBegin(rootFolderName);
                rootFolderName = ZlpPathHelper.ConvertBackSlashsToForwardSlashs(rootFolderName);
                // Changes the shared global page object itself. A null FolderName makes
                // GetRelativeMediaPath use the root folder directly.
                globalPage.FolderName = null;
                globalPage.RootFolderName = rootFolderName;
                globalPage.DontCachePageItems = true;
                var storeInformation = _engine.StoreInformation.Clone();
                // The using block disposes the RenderPage, restoring the engine's absolute-URL
                // flag if the page attribute changed it.
                using(var renderPage = new RenderPage(_host, _engine, globalPage, _engine.WebProject.SettingsTemplateLink.TemplateLinks[0], _inputOutputContexts, _engine.Log, storeInformation))
                {
                    // ReSharper disable once ObjectCreationAsStatement
                    new RenderDispatcher(_host, renderPage, _inputOutputContexts, ref renderText);
                    renderText = _engine.PlugIn.OnRenderPage(renderText, renderPage);
                    return renderText;
                }
            }
            return text;
        }

        #endregion
    }
}
