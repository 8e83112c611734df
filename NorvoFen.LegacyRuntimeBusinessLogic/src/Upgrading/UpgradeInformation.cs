// Missing class of this part, written from its callers (027's legacy upgrade, UpgradeController): what UpgradeEverything upgrades and how.
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Downloading;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading
{
	public sealed class UpgradeInformation
	{
		public int TotalSteps { get; set; }
		public bool Force { get; set; }
		public IRuntimeBusinessLogicHost Host { get; set; }
		public WebProject WebProject { get; set; }
		public Cancelable Progress { get; set; }
		public bool IsMajorUpgrade { get; set; }
		public int MajorUpgradeFromVersion { get; set; }
		public bool KeepTemporaryProjectOnError { get; set; }
		public bool IgnoreValidationErrors { get; set; }
		public ILayoutDownloadProcessImplementer LayoutDownloadProcessImplementer { get; set; }
	}
}
