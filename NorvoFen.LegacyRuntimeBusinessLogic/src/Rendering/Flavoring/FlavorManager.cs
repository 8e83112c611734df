/*
 * Picks the base folder for a rendering run from the store's output flavor: the project's regular
 * output folder for output, or its preview folder for preview. Both folders come from the web
 * project's output settings.
 */
using System;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring {
	internal class FlavorManager
	{
		private readonly WebProject _webProject;

		public FlavorManager(WebProject webProject)
		{
			_webProject = webProject;
		}

		public ZlpDirectoryInfo GetOutputBaseFolderPath(StoreInformation storeInformation)
		{
			switch (storeInformation.OutputFlavor)
			{
				case OutputFlavor.OutputFlavor:
					return _webProject.SettingsOutput.GetOutputBaseFolder();
				case OutputFlavor.PreviewFlavor:
					return _webProject.SettingsOutput.GetPreviewBaseFolder();
				// Any other flavor value is rejected, and the message names that value.
				default:
					throw new ArgumentException(
						string.Format(Properties.Resources.FlavorManager_GetOutputBaseFolderPaths_Unexpected,
						              storeInformation.OutputFlavor), "storeInformation");
			}
		}
	}
}
