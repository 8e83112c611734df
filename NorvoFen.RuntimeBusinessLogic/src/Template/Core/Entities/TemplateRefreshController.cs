/*
 * Reloads a web project's dynamic settings, template link and template projects from storage, then
 * looks for template files and assets that have changed, and finally clears the host's application
 * cache. The constructor only stores the host, the web project and the template projects manager.
 * The one public method runs all steps in a fixed order, with no state kept between calls.
 */
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Snapshots;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Template.Core.Entities
{
    public class TemplateRefreshController
    {
        #region --== fields ==--

        private readonly IRuntimeBusinessLogicHost _host;
        private readonly TemplateProjectsManager _templateProjectsManager;
        private readonly WebProject _webProject;

        #endregion

        #region --== constructor ==--

        public TemplateRefreshController(
            IRuntimeBusinessLogicHost host,
            WebProject webProject,
            TemplateProjectsManager templateProjectsManager
        )
        {
            _host = host;
            _webProject = webProject;
            _templateProjectsManager = templateProjectsManager;
        }

        #endregion

        #region --== methods ==--

        /// <summary>
        /// Settings are loaded before the template projects are fetched, because the primary
        /// template lookup takes the web project. Both template projects are reloaded before the
        /// modification checks run, and the cache is cleared only at the end so nothing cached
        /// before the refresh is served afterwards.
        /// </summary>
        public void ApplyTemplateModificationsToWebProject(
            bool createBackupBefore = false,
            OverrideAllowApplyLayout overrideAllowApplyLayout = OverrideAllowApplyLayout.DoNotAllow)
        {
            _webProject.SettingsDynamic.Reload();
            _webProject.SettingsTemplateLink.Load();

            _templateProjectsManager.GetPrimaryTemplateProject(_webProject).Reload();
            _templateProjectsManager.GetWidgetsTemplateProject().Reload();

            WebDependencyManager dependencyManager = _webProject.DependencyManager;
            dependencyManager.CheckForModifiedTemplateFiles();

            // The file operation manager is disposed as soon as detection finishes;
            // OutputFlavor.All asks it to consider every output flavor.
            using (var fileOperationManager =
                new RenderFileOperationManager(_webProject, new StoreInformation(OutputFlavor.All)))
            {
                fileOperationManager.DetectAndMarkModifiedTemplateAssets();
            }

            _host.AppCacheManager.ClearAll();
        }

        #endregion
    }
}
