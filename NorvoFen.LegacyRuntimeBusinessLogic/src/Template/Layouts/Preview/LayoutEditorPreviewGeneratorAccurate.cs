/*
 * Renders one page of a web project with a layout's template so the layout editor can show a
 * preview. Initialize picks the page, then rewires the project returned by DeepCloneReadOnly: its
 * template links become a single temporary link to the layout folder, and its output goes to the
 * layout's preview folder. CreatePreview then clears caches, recalculates the layout's formulas,
 * collects asset copy jobs and runs RenderEngine. While rendering, silent GUI and log wrappers are
 * installed on the shared GuiAbstractor.Current. Renderer progress updates are routed to a cancel
 * check, so cancelling the Cancelable aborts the render with an exception. Initialize must run
 * before CreatePreview, PreviewFilePath or PreviewBaseFolderPath.
 */
using System;
using System.Drawing.Imaging;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBase.Caching;
using NorvoFen.LegacyRuntimeBase.Collections;
using NorvoFen.LegacyRuntimeBase.Logging;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Gui;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts;
using NorvoFen.LegacyRuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.CommonInterfaces;
using Ralvenor.VoyagerLibrary.Data.Caching;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Preview
{
    public class LayoutEditorPreviewGeneratorAccurate
    {
        /// <summary>
        /// Supplies the rendering engine with GUI services when no window is involved: it hands
        /// back the exception handler given to it, and its stop check does nothing because
        /// cancellation is polled through RenderGuiWrapper's progress callbacks instead.
        /// </summary>
        private class GuiServicesWrapper : IGuiServices
        {
            private readonly IExceptionHandler _exceptionHandler;

            public GuiServicesWrapper(IExceptionHandler exceptionHandler)
            {
                this._exceptionHandler = exceptionHandler;
            }

            IExceptionHandler IGuiServices.ExceptionHandler
            {
                get { return this._exceptionHandler; }
            }

            void IGuiServices.CheckAsyncStopProcessing()
            {
            }
        }

        /// <summary>
        /// Rethrows every exception passed to ShowException, so errors the renderer would normally
        /// report to a user escape from RenderEngine.Process and out of CreatePreview.
        /// </summary>
        private class ExceptionHandlerWrapper : IExceptionHandler
        {
            void IExceptionHandler.ShowException(Exception exception)
            {
                throw exception;
            }
        }

        /// <summary>
        /// Discards every log message and ignores page counting; the only members with an effect
        /// are the two progress-text setters, which trigger the owner's cancel check.
        /// </summary>
        private class RenderGuiWrapper : IRenderGui, IProgressLogTarget, ILogTarget
        {
            #region IProgressLogTarget Member

            public void Log(string text)
            {
            }

            void ILogTarget.Log(LogLevel level, string text)
            {
            }

            void ILogTarget.LogError(LogLevel level, string text)
            {
            }

            void ILogTarget.LogWarning(LogLevel level, string text)
            {
            }

            void ILogTarget.WriteLogToFile()
            {
            }

            string ILogTarget.GetPrevLogMessage(LogLevel level) => null;

            void ILogTargetSimple.LogError(string text) { }

            void ILogTargetSimple.LogWarning(string text) { }

            bool ILogTarget.AutoBreak
            {
                set { }
            }

            void IProgressLogTarget.CheckAsyncStopProcessing()
            {
            }

            /// <summary>
            /// Each progress text update from the renderer is used as a point to poll cancellation;
            /// if _progress has been cancelled, CheckThrowCancel throws here and unwinds
            /// RenderEngine.Process.
            /// </summary>
            void IProgressLogTarget.SetProgressText(string text)
            {
                _owner.safeCallProgressAction();
            }

            void IProgressLogTarget.SetCompleteProgressText(string text)
            {
                _owner.safeCallProgressAction();
            }

            IProgressLogTargetUser IProgressLogTarget.User
            {
                get { return null; }
                set { }
            }

            #endregion

            #region IRenderGui Member

            int IRenderGui.PageCount
            {
                set
                {
                }
            }

            void IRenderGui.IncPage()
            {
            }

            #endregion

            /// <summary>
            /// Gives the progress callbacks access to the owner's current Cancelable.
            /// </summary>
            private readonly LayoutEditorPreviewGeneratorAccurate _owner;

            public RenderGuiWrapper(LayoutEditorPreviewGeneratorAccurate owner)
            {
                _owner = owner;
            }
        }

        private readonly IRuntimeBusinessLogicHost _host;
        /// <summary>
        /// Values of zero or less mean no page is selected, and detectPageToRender skips the ID
        /// lookup.
        /// </summary>
        private readonly int _mainWindowSelectedPageID;
        /// <summary>
        /// Object returned by DeepCloneReadOnly; pushWebProjectForPreviewRendering rewrites its
        /// template links and output folder, not those of the project passed to the constructor.
        /// </summary>
        private readonly WebProject _webProject;
        private Layout _layout;
        private WebPage _pageToRender;
        private Cancelable _progress;
        private TemplateProject _templateProject;
        /// <summary>
        /// Makes Uninitialize act only once after each Initialize.
        /// </summary>
        private bool _wasInitialized;

        public LayoutEditorPreviewGeneratorAccurate(
            IRuntimeBusinessLogicHost host, WebProject webProject, int mainWindowSelectedPageID)
        {
            _host = host;
            _mainWindowSelectedPageID = mainWindowSelectedPageID;
            _webProject = webProject.DeepCloneReadOnly();
        }

        /// <summary>
        /// Builds the output path from _pageToRender and _templateProject, both of which are set
        /// only by Initialize.
        /// </summary>
        public ZlpFileInfo PreviewFilePath
        {
            get
            {
                ZlpFileInfo fi =
                    _webProject.PageManager.GetAbsolutePageOutputFilePath(_pageToRender, _templateProject,
                                                                          new StoreInformation(OutputFlavor.OutputFlavor));
                return fi;
            }
        }

        /// <summary>
        /// Reads _pageToRender.WebProject, so this throws NullReferenceException if Initialize has
        /// not run.
        /// </summary>
        public ZlpDirectoryInfo PreviewBaseFolderPath
        {
            get
            {
                var fm = new FlavorManager(_pageToRender.WebProject);
                ZlpDirectoryInfo di = fm.GetOutputBaseFolderPath(new StoreInformation(OutputFlavor.OutputFlavor));
                return di;
            }
        }

        /// <summary>
        /// Uninitialize runs first, so initializing again with another layout clears caches before
        /// the new state is built. _layout must be set before detectPageToRender and
        /// pushWebProjectForPreviewRendering, which read it.
        /// </summary>
        public void Initialize(Layout layout)
        {
            Uninitialize();
            _layout = layout;
            _pageToRender = detectPageToRender();
            // Loads the template from the layout folder; pushWebProjectForPreviewRendering later
            // replaces this instance with one loaded from the folder's configuration file.
            _templateProject = new TemplateProject(_host, _webProject.TemplateProjectsManager);
            _templateProject.Load(new ZlpFileOrDirectoryInfo(_layout.BaseFolderPath));
            pushWebProjectForPreviewRendering();
            _wasInitialized = true;
        }

        /// <summary>
        /// Fallback order: the page selected in the main window if its ID is above zero and it is
        /// found, then the page with object ID "layout_preview_page", then the first global page of
        /// the first project folder, including inactive and invisible pages. If none exists, it
        /// throws with a resource message that names "layout_preview_page". For example, an ID of 0
        /// goes straight to the object ID lookup.
        /// </summary>
        private WebPage detectPageToRender()
        {
            WebPage p = _mainWindowSelectedPageID > 0
                            ? _webProject.PageManager.GetPageByID(_mainWindowSelectedPageID, DataCacheUsage.DefaultMode)
                            : null;

            if (p == null)
            {
                p = _webProject.PageManager.GetPageByObjectIDLazy("layout_preview_page");
                if (p == null)
                {
                    p = _webProject.PageManager.GetFirstGlobalPage(
                        _webProject.PageManager.GetFirstProjectFolder(PageRetrieveActiveMode.ActiveAndInactive,
                                                                      PageRetrieveVisibilityMode.VisibleAndInvisible),
                        PageRetrieveActiveMode.ActiveAndInactive,
                        PageRetrieveVisibilityMode.VisibleAndInvisible
                        );

                    if (p == null)
                    {
                        throw new Exception(String.Format(
                            Resources.LayoutEditorPreviewGeneratorAccurate_Initialize_NoPageFound,
                            "layout_preview_page"));
                    }
                }
            }
            return p;
        }

        /// <summary>
        /// Does nothing unless Initialize has completed; it only clears caches through
        /// PopWebProjectForPreviewRendering.
        /// </summary>
        public void Uninitialize()
        {
            if (_wasInitialized)
            {
                PopWebProjectForPreviewRendering();
                _wasInitialized = false;
            }
        }

        /// <summary>
        /// Stores progress so the RenderGuiWrapper callbacks can poll it during run.
        /// </summary>
        public void CreatePreview(Cancelable progress)
        {
            _progress = progress;
            run();
        }

        private void safeCallProgressAction()
        {
            CancelHelper.CheckThrowCancel(_progress, null);
        }

        /// <summary>
        /// Clears caches first so the render does not see values cached before the layout changed.
        /// Formulas are calculated after the layout's changes have been applied to the user item
        /// definitions, and the results are stored again afterwards.
        /// </summary>
        private void run()
        {
            clearCaches();

            //
            // reset the User Item Definitions
            //
            _layout.UserItemDefinitions.Store();
            _layout.ApplyChangesToUserItemDefinitions();

            //
            // calculate all formulas
            //
            _layout.CalculateFormulas();

            //
            // store the changed user item definitions
            //
            _layout.UserItemDefinitions.Store();

            //
            // collect all needed assets
            //
            var renderParam = new RenderEngineParameterInfo(
                _webProject,
                new StoreInformation(OutputFlavor.OutputFlavor),
                null)
                                  {
                                      GenerateRssIfApplicable = false,
                                      ForceRssGeneration = false,
                                      PageIDs = new IntCollection() {_pageToRender.ID}
                                  };
            // The parameters above limit rendering to the single preview page and turn RSS output
            // off. The file operation manager contributes copy jobs for all template assets and is
            // disposed before rendering starts.
            using (
                var fileOperationManager = new RenderFileOperationManager(_webProject,
                                                                          new StoreInformation(OutputFlavor.OutputFlavor)))
            {
                renderParam.JobsToCopy.AddRange(fileOperationManager.GenerateTodoJobCopyAllTemplateAssets());
            }


            //
            // render the preview
            //
            var rgw = new RenderGuiWrapper(this);
            var gsw = new GuiServicesWrapper(new ExceptionHandlerWrapper());
            // GuiAbstractor.Current is shared state. The wrappers stay installed only for this
            // render, and the finally block resets both to null even when the render throws or is
            // cancelled.
            GuiAbstractor.Current.Services = gsw;
            GuiAbstractor.Current.LogTarget = rgw;
            try
            {
                // The engine receives the same wrappers directly, so its progress calls reach
                // safeCallProgressAction.
                var re = new RenderEngine(_host, _webProject, rgw, gsw);
                re.Process(renderParam);
            }
            finally
            {
                GuiAbstractor.Current.Services = null;
                GuiAbstractor.Current.LogTarget = null;
            }
        }

        /// <summary>
        /// Removes each existing template link: the link's template project is fetched first, the
        /// link's cache is cleared, the link is removed, and then the project is closed. It then
        /// adds one primary link named "temporary" that points at the layout folder, with an empty
        /// output base and no shared asset files, and redirects project output to the layout's
        /// preview root. The template project is reloaded from the fixed configuration file inside
        /// the layout folder. Caches are cleared last so no data from the removed links survives.
        /// </summary>
        private void pushWebProjectForPreviewRendering()
        {
            WebSettingsTemplateLink[] templateLinks = _webProject.SettingsTemplateLink.TemplateLinks;
            if (templateLinks != null)
            {
                foreach (WebSettingsTemplateLink tli in templateLinks)
                {
                    TemplateProject tp = tli.GetTemplateProject();
                    tli.ClearInMemoryCache();
                    _webProject.SettingsTemplateLink.RemoveTemplateLink(tli);
                    tp.Close();
                }
            }
            {
                WebSettingsTemplateLink tli =
                    _webProject.TemplateProjectsManager.CreateNewTemplateLinkInstance(_webProject);
                tli.IsPrimary = true;
                tli.RawOutputBaseFolder = String.Empty;
                tli.RawTemplateFolder = _layout.BaseFolderPath.FullName;
                tli.SymbolicName = "temporary";
                tli.UseSharedAssetFiles = false;
                tli.ClearInMemoryCache();
                _webProject.SettingsTemplateLink.AddTemplateLink(tli);

                _webProject.SettingsOutput.SetOutputBaseFolder(_layout.PreviewOutputRootFolderPath);

                _templateProject = new TemplateProject(_host, _webProject.TemplateProjectsManager);
                _templateProject.Load(
                    new ZlpFileOrDirectoryInfo(
                        ZlpPathHelper.Combine(_layout.BaseFolderPath.FullName,
                                              TemplateProjectSettings.GetFixConfigurationFileName(
                                                  _layout.BaseFolderPath))));
                clearCaches();
            }
        }

        /// <summary>
        /// Each null check lets this run at any point, including before Initialize. It clears the
        /// application cache, the web project cache, the template projects manager cache and the
        /// current template project cache, in that order.
        /// </summary>
        private void clearCaches()
        {
            if (null != _host)
            {
                _host.AppCacheManager.ClearAll();
            }

            if (null != _webProject)
            {
                (_webProject as IActivatableCache).ClearCache();
                IActivatableCache tpm = _webProject.TemplateProjectsManager;
                if (null != tpm)
                {
                    tpm.ClearCache();
                }
            }

            if (null != _templateProject)
            {
                (_templateProject as IActivatableCache).ClearCache();
            }
        }

        /// <summary>
        /// Only clears caches; the temporary template link and output folder set by
        /// pushWebProjectForPreviewRendering stay on the cloned project.
        /// </summary>
        public void PopWebProjectForPreviewRendering()
        {
            clearCaches();
        }
    }
}
