/*
 * Adapts a web project to IAdditionalClientSettingsEnvironment by handing out the misc settings
 * folder from the project's global folder storage.
 */
using System.IO;
using NorvoFen.RuntimeBase.App.AdditionalClientSettings;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Local
{
  internal sealed class AdditionalClientSettingsEnvironment : IAdditionalClientSettingsEnvironment
  {
    private readonly WebProject mProject;
    public AdditionalClientSettingsEnvironment(WebProject project)
    {
      mProject = project;
    }
    /// <summary>
    /// Yields null when the project context has no global folder environment, but
    /// FolderStorageManager itself is dereferenced without a null check.
    /// </summary>
    DirectoryInfo IAdditionalClientSettingsEnvironment.MiscSettingsFolderPath => mProject.Context.GlobalFolderEnvironment?.FolderStorageManager.MiscSettingsFolderPath;
  }
}
