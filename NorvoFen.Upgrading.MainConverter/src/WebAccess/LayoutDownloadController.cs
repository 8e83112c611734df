// 027's layout download during the upgrade (missing from the part): asks the vendor backend (008's LayoutsRestApiManager,
// whose API URL BackendHelper resolves: alternativeBackendBaseUrl(ForApiCalls) points it at a stand-in) for a newer copy of the layout, and unpacks it.
using System.IO;
using System.IO.Compression;
using System.Linq;
using NorvoFen.BackendRuntime.WebApiAccessor;
using NorvoFen.BackendRuntime.WebApiAccessor.Models;
using NorvoFen.BackendRuntime.WebApiAccessor.Models.Layouts;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Downloading;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.Upgrading.MainConverter.WebAccess
{
  internal sealed class LayoutDownloadController : ILayoutDownloadProcessImplementer
  {
    /// <summary>
    /// Returns true when a newer copy came and replaced the layout's folder.
    /// </summary>
    public bool CheckDownloadLayout(WebProject webProject, Layout layout, Cancelable progressAction)
    {
      if (layout == null)
      {
        return false;
      }

      var response = new LayoutsRestApiManager(new ServerInformation()).CheckDownloadLayoutSync(
        new LayoutDownloadRequestApiModel
        {
          DownloadOnlyRequestedLayouts = true,
          LayoutInfos = new[]
          {
            new LayoutInfoApiModel
            {
              LayoutFolderName = layout.BaseFolderPath.Name,
              HaveLayoutVersionNumber = layout.Configuration.Version.ToString(),
              IsIncomplete = IncompleteLayoutHelper.IsLayoutIncomplete(layout)
            }
          }
        });
      var result = response.LayoutResults?.FirstOrDefault(r => !r.YourVersionIsUpToDate && r.ContentBytes != null);
      if (result == null)
      {
        return false;
      }

      Directory.Delete(layout.BaseFolderPath.FullName, true);
      using (var archive = new ZipArchive(new MemoryStream(result.ContentBytes)))
      {
        archive.ExtractToDirectory(layout.BaseFolderPath.FullName);
      }
      return true;
    }

    /// <summary>
    /// The project's layout, when it is a shared (global, not local) one.
    /// </summary>
    public bool CheckDownloadSharedLayout(WebProject webProject, Cancelable progressAction)
    {
      return !NorvoFen.RuntimeBusinessLogic.Template.Layouts.LocalLayoutHelper.IsLocalLayout(webProject) && CheckDownloadLayout(webProject, webProject.GetLayout(), progressAction);
    }
  }
}
