/*
 * Hands taskbar monitoring changes from the upgrade over to a later step through the project's
 * dynamic settings. NotifyNeedPostProcessMonitorOrUnmonitor stores a pending flag and the wanted
 * monitor state, then flushes them. PostProcessMonitoring later reloads the project by folder
 * path, applies the state only if the flag is set, and clears the flag so it is applied once. Both
 * methods must use the same setting keys.
 */
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeTaskBarBuddy;
using NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Helper;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web.Helper
{
    internal static class TbUpgradeConverterHelper
    {
        public static void NotifyNeedPostProcessMonitorOrUnmonitor(WebProject project, bool monitor)
        {
            LogAndTraceHelper.LogInfo($"NotifyNeedPostProcessMonitorOrUnmonitor('{project.BaseFolderPath}', {monitor})");

            project.SettingsDynamic[$"upgrade.wantPostProcessTbb.main"] = true;
            project.SettingsDynamic[$"upgrade.wantPostProcessTbb.monitor"] = monitor;

            project.SettingsDynamic.Flush();
        }

        public static void PostProcessMonitoring(WebProjectContext context, string projectBaseFolderPath)
        {
            LogAndTraceHelper.LogInfo($"A. PostProcessMonitoring('{projectBaseFolderPath}')");

            var project = WebProjectInstanceCreator.NewWebProject(context);
            
            project.QuickLoad(new ZetaShortPaths.ZspFileOrDirectoryInfo(projectBaseFolderPath));
            try
            {
                if (Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToBoolean(
                    project.SettingsDynamic["upgrade.wantPostProcessTbb.main"]))
                {
                    LogAndTraceHelper.LogInfo($"B. PostProcessMonitoring('{projectBaseFolderPath}')");

                    var helper = new TbbDetailedWebProjectHelper("NorvoFen 17");
                    bool monitor = Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToBoolean(
                        project.SettingsDynamic["upgrade.wantPostProcessTbb.monitor"]);
                    helper.EnsureProjectMonitoredOrUnmonitored(projectBaseFolderPath, monitor);

                    // The flag is cleared and flushed only after the helper call, so if that call
                    // throws, the flag stays set for the next run.
                    project.SettingsDynamic["upgrade.wantPostProcessTbb.main"] = false;
                    project.SettingsDynamic.Flush();
                }
                else
                    LogAndTraceHelper.LogInfo($"C. PostProcessMonitoring('{projectBaseFolderPath}')");
            }
            finally
            {
                // Runs on every path through the try block, whether the flag was set or not and
                // even if the helper threw, so the loaded project is closed.
                WebProjectCloseAndOpenController.FullyCloseWebProject(
                    project, null);
            }
        }
    }
}
