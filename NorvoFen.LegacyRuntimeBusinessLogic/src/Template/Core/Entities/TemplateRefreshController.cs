/*
 * Brings a web project up to date with edits made to its templates. It reloads the project's
 * dynamic settings and template link, its primary template project and the widgets template
 * project. It then checks template files for changes, marks modified template assets for every
 * output flavor, and finally clears the whole application cache. The reloads come first so that
 * the checks run against current settings.
 */
using NorvoFen.LegacyRuntimeBase.Caching;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Snapshots;
using NorvoFen.LegacyRuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities
{
    public class TemplateRefreshController
    {
        private readonly IRuntimeBusinessLogicHost _host;
        private readonly TemplateProjectsManager _templateProjectsManager;
        private readonly WebProject _webProject;

        public TemplateRefreshController(IRuntimeBusinessLogicHost host, WebProject webProject,
                                         TemplateProjectsManager templateProjectsManager)
        {
            _host = host;
            _webProject = webProject;
            _templateProjectsManager = templateProjectsManager;
        }

        public void ApplyTemplateModificationsToWebProject(bool createBackupBefore = false, OverrideAllowApplyLayout overrideAllowApplyLayout = OverrideAllowApplyLayout.DoNotAllow)
        {
            _webProject.SettingsDynamic.Reload();
            _webProject.SettingsTemplateLink.Load();
            _templateProjectsManager.GetPrimaryTemplateProject(_webProject).Reload();
            _templateProjectsManager.GetWidgetsTemplateProject().Reload();

            WebDependencyManager dependencyManager = _webProject.DependencyManager;
            dependencyManager.CheckForModifiedTemplateFiles();

            // The manager exists only for this one detection pass and is disposed right after it;
            // AllFlavors makes the pass cover every output flavor.
            using (RenderFileOperationManager renderFileOperationManager = new RenderFileOperationManager(_webProject, new StoreInformation(OutputFlavor.AllFlavors)))
            {
                renderFileOperationManager.DetectAndMarkModifiedTemplateAssets();
            }

            // The cache is cleared last, after all reloads and marks, so that later reads rebuild
            // their data from the refreshed state.
            _host.AppCacheManager.ClearAll();
        }
    }
}
