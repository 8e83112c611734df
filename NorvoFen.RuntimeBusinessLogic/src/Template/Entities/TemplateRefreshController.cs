using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts;
using NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.RuntimeBusinessLogic.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.EnterpriseLibrary.Common.IO;
using NorvoFen.RuntimeBase;
using NorvoFen.RuntimeBusinessLogic.Template.Themes;

namespace NorvoFen.RuntimeBusinessLogic.Template.Entities
{
    /// <summary>
    /// Template refresh controller.
    /// </summary>
    public class TemplateRefreshController
    {
        #region Fields

        private readonly IRuntimeBusinessLogicHost _host;
        private readonly WebProject _webProject;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="TemplateRefreshController"/> class.
        /// </summary>
        /// <param name="host">The host.</param>
        /// <param name="webProject">The web project.</param>
        public TemplateRefreshController(IRuntimeBusinessLogicHost host, WebProject webProject)
        {
            _host = host;
            _webProject = webProject;
        }

        #endregion Constructor

        #region Public methods

        /// <summary>
        /// Applies the modified template(s) to the web project.
        /// </summary>
        /// <param name="copyLayoutIfApplicable">if set to <c>true</c> layout is copied if web project layout type wants it; otherwise no layout is applied at all.</param>
        public void ApplyTemplateModificationsToWebProject(bool copyLayoutIfApplicable)
        {
            // The layout copy runs before the reloads below, so the reloads see whatever files the
            // layout copy wrote.
            if (copyLayoutIfApplicable)
            {
                LayoutController layoutController = new LayoutController();
                layoutController.ApplyLayoutToWebProject(_host, _webProject);
            }

            // Both the primary and the smart objects template projects are reloaded before
            // dependencies are checked against the template files.
            _webProject.CurrentWebProject.TemplateProjectsManager.GetPrimaryTemplateProject().Reload();
            _webProject.CurrentWebProject.TemplateProjectsManager.GetSmartObjectsTemplateProject().Reload();

            WebDependencyManager wdm = _webProject.DependencyManager;
            wdm.CheckForModifiedTemplateFiles(OutputInformation.All);

            var outputInformation = new OutputInformation(VersioningVersion.CurrentVersion, OutputFlavor.AllFlavors);
            // The manager is disposed as soon as the modified assets are marked.
            using (RenderFileOperationManager renderFileOperationManager = new RenderFileOperationManager(_webProject, outputInformation))
            {
                renderFileOperationManager.DetectAndMarkModifiedTemplateAssets();
            }

            // The caches are cleared last, so anything cached during the steps above is discarded.
            _host.AppCacheManager.ClearAll();
        }
        #endregion Public methods

    }
}
