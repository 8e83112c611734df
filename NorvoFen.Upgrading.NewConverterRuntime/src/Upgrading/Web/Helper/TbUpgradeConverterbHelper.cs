/*
 * Carries a monitor-or-unmonitor request across a project reload:
 * NotifyNeedPostProcessMonitorOrUnmonitor stores a pending flag and the wanted state in the
 * project's dynamic settings and flushes them, and PostProcessMonitoring later reopens the project
 * from its folder, applies the stored state once and clears the flag.
 */
namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web.Helper {
	using global::NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
	using global::NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Helper;
	using global::NorvoFen.RuntimeTaskBarBuddy;
	using Ralvenor.VoyagerLibrary.Common;

	internal static class TbUpgradeConverterbHelper {
		public const string MigrateCheckKey = "didMigrateWantMonitorProject";		
		public static void NotifyNeedPostProcessMonitorOrUnmonitor(WebProject project,bool monitor) {
			project.SettingsDynamic["upgrade.wantPostProcessTbb.main"] = true;
			project.SettingsDynamic["upgrade.wantPostProcessTbb.monitor"] = monitor;
			project.SettingsDynamic.Flush();
		}

		public static void PostProcessMonitoring(WebProjectContext context,string projectBaseFolderPath) {
			var p1 = WebProjectInstanceCreator.NewWebProject(context,ReadOnlyMode.ReadOnlyMinimal);
			p1.QuickLoad(new ZetaLongPaths.ZlpFileOrDirectoryInfo(projectBaseFolderPath));
			try {
				if (ConvertHelper.ToBoolean(p1.SettingsDynamic["upgrade.wantPostProcessTbb.main"])) {
					var detailedHelper = new TbbDetailedWebProjectHelper($"NorvoFen {15}");
					var val=ConvertHelper.ToBoolean(p1.SettingsDynamic["upgrade.wantPostProcessTbb.monitor"]);
					detailedHelper.EnsureProjectMonitoredOrUnmonitored(projectBaseFolderPath, val);
					// Cleared only after the change succeeds; if
					// EnsureProjectMonitoredOrUnmonitored throws, the flag stays set and a later
					// call retries.
					p1.SettingsDynamic["upgrade.wantPostProcessTbb.main"] = false;
					p1.SettingsDynamic.Flush();
				}
			} finally {
				// Closes the project whether or not the request was applied.
				WebProjectCloseAndOpenController.FullyCloseWebProject(p1, null);
			}
		}
	}
}
