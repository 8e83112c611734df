/*
 * Checks a web project after an upgrade by running a complete rebuild through
 * FullRebuildAllController, with layout application forced on and the caller's progress callback
 * deciding cancellation.
 */
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.BuildPublish.Build;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Snapshots;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Core
{
    internal static class ValidateAfterUpgradingController
    {
        public static void Validate(IRuntimeBusinessLogicHost host, WebProject webProject, bool force, Cancelable progress, bool isMajorUpgrade, bool reallyAnythingUpgraded)
        {
            var fullRebuildAll = new FullRebuildAllController(host, webProject, OutputFlavor.OutputFlavor, false, null, OverrideAllowApplyLayout.ForceAllow);
            // Without a progress callback the rebuild is never cancelled; otherwise each report
            // calls the callback with null and uses its answer as the cancel mode.
            fullRebuildAll.Run(_ => progress == null ? CancelMode.None : progress(null));
        }
    }
}
