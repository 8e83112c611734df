/*
 * Resolves the stock image that the project's layout supplies for the sliding page header article
 * style. A second project instance is quick-loaded from the same project folder and handed to the
 * creation controller, together with the loaded project's layout and header style.
 */
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Stocks;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Create;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles;
using ZetaLongPaths;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12.HeaderConverter
{
	internal static class HeaderImageFromLayoutLocator
	{
		internal static LayoutStockImage GetStockImage(IRuntimeBusinessLogicHost host, WebProject webProject)
		{
			WebProject webProjectAnonymous = new WebProject(host, true);
			// Only the folder path comes from the loaded project; its layout and header style are
			// passed in the next call.
			webProjectAnonymous.QuickLoad(new ZlpFileOrDirectoryInfo(webProject.ProjectFolderPath));
			LayoutStockImage layoutStockImage = WebProjectCreationController.GetStockImage(host, webProjectAnonymous, webProject.SettingsLayout.Layout, webProject.StyleManager.GetArticleStyleByMetaInfo(PageItemMetaInfo.SlidingPageHeader, WebStyleLookupKind.Bubble));
			return layoutStockImage;
		}
	}
}
