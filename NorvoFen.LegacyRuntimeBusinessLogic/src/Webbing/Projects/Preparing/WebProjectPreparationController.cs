/*
 * Finds the openable web projects under a base folder and readies each one for handover by loading
 * it, upgrading and converting it, then clearing its stored online-module credentials and
 * publishing server. Each project gets its own WebProject instance, which is loaded, processed and
 * closed in turn.
 */
using System;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Create;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Preparing {
	public class WebProjectPreparationController {
		private readonly IRuntimeBusinessLogicHost _host;

		public WebProjectPreparationController(IRuntimeBusinessLogicHost host) {
			this._host = host;
		}

		/// <summary>
		/// If the helper returns null, no project is processed.
		/// </summary>
		public void PrepareProjectsForPackagingByManufacturerToCustomer(string baseFolderPath) {
			WebProjectHelper wph = new WebProjectHelper();
			ZlpFileOrDirectoryInfo[] openableWebProjectsPaths = wph.GetOpenableWebProjectsPaths(_host, new ZlpFileOrDirectoryInfo(baseFolderPath));
			if (openableWebProjectsPaths != null) {
				foreach (ZlpFileOrDirectoryInfo folder in openableWebProjectsPaths) {
					processFolder(folder);
				}
			}
		}

		private void processFolder(ZlpFileOrDirectoryInfo folder) {
			// The using block disposes the project even when loading or processing throws.
			using (WebProject wp = this._host.ManufactureNewWebProject(false)) {
				// Subscribed before Load, so any open check raised while loading is answered with
				// success.
				wp.Events.CheckOpen.Add(new WebProjectCheckOpenEventHandler(targetWebProjectCheckOpen));

				wp.Load(folder);

				processProject(wp);

				wp.Events.CheckOpen.Remove(new WebProjectCheckOpenEventHandler(targetWebProjectCheckOpen));

				wp.Close(false, true);
			}
		}

		/// <summary>
		/// Unconditionally reports success, so open checks never block preparation.
		/// </summary>
		private static void targetWebProjectCheckOpen(Object sender, WebProjectCheckOpenEventArgs e) {
			e.Success = true;
		}

		private void processProject(WebProject webProject) {
			WebProjectCreationController wpcc = new WebProjectCreationController(this._host, null);
			wpcc.UpgradeAndConvertWebProject(webProject, false);

			// The user token, password and user name are nulled before Store, so the saved general
			// settings no longer carry them.
			webProject.SettingsGeneral.NorvoFenOnlineModulesLoggedInUserToken = null;
			webProject.SettingsGeneral.NorvoFenOnlineModulesPassword = null;
			webProject.SettingsGeneral.NorvoFenOnlineModulesUserName = null;
			webProject.SettingsGeneral.Store();

			webProject.SettingsPublishing.ClearPublishingServer();
			webProject.SettingsPublishing.Store();
		}
	}
}
