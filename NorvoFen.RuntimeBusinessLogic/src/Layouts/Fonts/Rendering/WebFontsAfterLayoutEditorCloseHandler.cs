/*
 * Runs the web-fonts change check of FontsUsageController for a project, passing true as the
 * second flag; all three public entry points lead to this same call.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Usage;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Rendering
{
	public sealed class WebFontsAfterLayoutEditorCloseHandler
	{
		private WebProject _project;

		private readonly StoreInformation _storeInformation;

		public WebFontsAfterLayoutEditorCloseHandler(WebProject project, StoreInformation storeInformation)
		{
			_project = project;
			_storeInformation = storeInformation;
		}

		// ReSharper disable once MethodTooLong
		public void CheckHandleLayoutEditorClose()
		{
			var controller = new FontsUsageController(_project);
			// The result is ignored and no render jobs are created here, unlike
			// WebFontsAfterItemStoreHandler.
			controller.CheckNotifyPossibleWebFontsChanged(false, true);
		}

		// ReSharper disable once MethodTooLong
		public void CheckHandleNewWebsiteCreatedOrImported() => CheckHandleLayoutEditorClose();

		public void CheckHandleExistingWebsiteUpgraded() => CheckHandleLayoutEditorClose();
	}
}
