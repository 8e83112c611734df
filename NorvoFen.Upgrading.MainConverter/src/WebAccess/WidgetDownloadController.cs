// 027's widget download during the upgrade (missing from the part): asks the vendor backend (008's WidgetsRestApiManager,
// whose API URL BackendHelper resolves: alternativeBackendBaseUrl(ForApiCalls) points it at a stand-in) for newer copies of the project's widgets.
using System.IO;
using System.Linq;
using NorvoFen.BackendRuntime.Code;
using NorvoFen.BackendRuntime.WebApiAccessor;
using NorvoFen.BackendRuntime.WebApiAccessor.Models;
using NorvoFen.BackendRuntime.WebApiAccessor.Models.Widgets;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.Downloading;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.Upgrading.MainConverter.WebAccess
{
  internal sealed class WidgetDownloadController : IWidgetDownloadProcessImplementer
  {
    /// <summary>
    /// Asks for every widget in the project's widgets folder (its widget.json gives ID and version); returns true
    /// when a newer copy came and replaced a widget's folder.
    /// </summary>
    public bool CheckDownloadWidgets(WebProject webProject, Cancelable progressAction)
    {
      var widgetsFolder = webProject.SettingsGeneral.LocalWidgetsFolder;
      if (!widgetsFolder.Exists)
      {
        return false;
      }

      var infos = widgetsFolder.GetDirectories()
        .Select(folder => new { folder, config = OnlineWidgetsHelper.GetWidgetConfigurationInfos(folder.FullName) })
        .Where(w => w.config != null)
        .Select(w => new WidgetInfoApiModel
        {
          WidgetID = w.config.WidgetID,
          WidgetFolderName = w.folder.Name,
          HaveWidgetVersionNumber = w.config.Version?.ToString()
        })
        .ToArray();
      if (infos.Length == 0)
      {
        return false;
      }

      var response = new WidgetsRestApiManager(new ServerInformation())
        .CheckDownloadWidgetsSync(new WidgetDownloadRequestApiModel { WidgetInfos = infos });
      var downloaded = false;
      foreach (var result in response.WidgetResults ?? new WidgetResultApiModel[0])
      {
        var info = infos.FirstOrDefault(i => i.WidgetID == result.WidgetID);
        if (info != null && !result.YourVersionIsUpToDate && result.ContentBytes != null)
        {
          WidgetPackageStorageCoordinator.Install(result.ContentBytes, new DirectoryInfo(Path.Combine(widgetsFolder.FullName, info.WidgetFolderName)));
          downloaded = true;
        }
      }
      return downloaded;
    }
  }
}
