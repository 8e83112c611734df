/*
 * Finds the stock header image that the project's layout offers for the sliding page header style.
 * It loads a second WebProject from the same project folder and passes that copy, with the
 * original's layout and header style, to the project creation controller.
 */
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Stocks;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Create;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV12.HeaderConverter
{
	using WebProject = NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject;
  internal static class HeaderImageFromLayoutLocator
  {
    internal static LayoutStockImage GetStockImage(IRuntimeBusinessLogicHost host, WebProject webProject)
    {
      // so, we need a project in AppHost style ... lets try reloading the created project in AppHost style ...
      var temp = new WebProject(host, true);
      // Each call loads the project again, so repeated lookups reread the project folder.
      temp.QuickLoad(new ZlpFileOrDirectoryInfo(webProject.ProjectFolderPath));
      var image = WebProjectCreationController.GetStockImage(host, temp, webProject.SettingsLayout.Layout, webProject.StyleManager.GetArticleStyleByMetaInfo(PageItemMetaInfo.SlidingPageHeader, WebStyleLookupKind.Bubble));
      return image;
    }
  }
}
