/*
 * Moves each template folder listed in the project's external link file from its old location to
 * the one derived from the link's Tag. It then deletes the link file and the parent folder of the
 * last moved folder.
 */
using System;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using ZetaLongPaths;

namespace NorvoFen.LegacyRuntimeBusinessLogic.TemplateWebbingConnection {
	internal sealed class WebSettingsTemplateLinkMoveController {
		private readonly WebProject _webProject;

		public WebSettingsTemplateLinkMoveController(WebProject webProject) {
			_webProject = webProject;
		}

		public void MoveExternalTemplatesFromLocal() {
			string lastMainFolderPath = String.Empty;

			WebSettingsTemplateLinkExternalFileController externalFileController = new WebSettingsTemplateLinkExternalFileController(_webProject);

			if (externalFileController.HasExternalFile) {
				WebSettingsTemplateLink[] templateLinks = externalFileController.ReadFromExternalFile();

				foreach (WebSettingsTemplateLink templateLink in templateLinks) {
					// Only the path from the last link is kept, so only that parent folder is
					// deleted below.
					lastMainFolderPath = doMoveExternalTemplatesFromLocal(templateLink);
				}

				ZlpSafeFileOperations.SafeDeleteFile(externalFileController.ExternalFilePath);
			}

			if (!String.IsNullOrEmpty(lastMainFolderPath)) {
				ZlpSafeFileOperations.SafeDeleteDirectory(lastMainFolderPath);
			}
		}

		/// <summary>
		/// Reads TemplateFolder before and after Tag is assigned to RawTemplateFolder: the first
		/// read gives the source and the second the destination, so the order matters. The contents
		/// are copied, then the old folder is deleted and its parent's path is returned.
		/// </summary>
		private static string doMoveExternalTemplatesFromLocal(WebSettingsTemplateLink templateLink) {
			string oldRawTemplateFolder = templateLink.Tag;
			ZlpDirectoryInfo oldTemplateFolder = templateLink.TemplateFolder;

			templateLink.RawTemplateFolder = oldRawTemplateFolder;

			ZlpDirectoryInfo newTemplateFolder = templateLink.TemplateFolder;

			LayoutCloneController.CopyFolderContent(oldTemplateFolder, newTemplateFolder);
			
			string mainFolderPath = oldTemplateFolder.Parent.FullName;

			ZlpSafeFileOperations.SafeDeleteDirectory(oldTemplateFolder);

			return mainFolderPath;
		}
	}
}
