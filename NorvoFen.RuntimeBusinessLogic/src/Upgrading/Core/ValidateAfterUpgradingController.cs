/*
 * Validation after an upgrade is carried out as a full rebuild of the whole web project, using
 * output flavor, forced permission to apply layouts and an empty set of file operation types.
 */
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.BuildPublish.Build;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Snapshots;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Core
{
	using WebProject = NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject;
	class ValidateAfterUpgradingController
	{
		public void Validate(IRuntimeBusinessLogicHost host, WebProject webProject, bool force, Ralvenor.VoyagerLibrary.Common.IO.Cancelable progress, bool isMajorUpgrade, bool reallyAnythingUpgraded)
		{
			FullRebuildAllController frbc = new FullRebuildAllController(host, webProject, OutputFlavor.Output, false, null, OverrideAllowApplyLayout.ForceAllow, new FileOperationOriginalType[0]);
			// The caller's progress callback is wrapped so that a null progress yields
			// CancelMode.None, which lets the rebuild run to completion without cancelling.
			frbc.Run(new Cancelable(delegate(object state) { return progress == null ? CancelMode.None : progress.Invoke(null); }));
		}
	}
}
