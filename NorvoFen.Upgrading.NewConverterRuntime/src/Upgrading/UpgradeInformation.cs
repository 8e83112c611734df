using System;
using NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup;
using NorvoFen.RuntimeBusinessLogic.Layouts.Downloading;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.Downloading;
using NorvoFen.RuntimeBusinessLogic.Publishing.Testing;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading
{
	/// <summary>
	/// Input information needed for the upgrading process
	/// </summary>
	public sealed class UpgradeInformation
	{
		#region Fields

		/// <summary>
		/// Steps done in total
		/// </summary>
		public int TotalSteps { get; set; }
		/// <summary>
		/// First step
		/// </summary>
		public int FirstStep { get; set; }
		/// <summary>
		/// The destination path for the project base folder
		/// </summary>
		public string DestinationProjectBaseFolderPath { get; set; }
		/// <summary>
		/// The current path for the project base folder
		/// </summary>
		public string CurrentProjectBaseFolderPath { get; set; }
		/// <summary>
		/// The destination SQL Server connection string if upgrading to SQL Server
		/// </summary>
		public SmartConnectionString SqlServerDestinationConnectionString { get; set; }
		/// <summary>
		/// Force the upgrade?
		/// </summary>
		public bool Force { get; set; }
		/// <summary>
		/// Progress visualizer
		/// </summary>
		public Cancelable Progress { get; set; }
		/// <summary>
		/// Do a major upgrade? (A major upgrade is from a older and a newer major release version number, e.g. from 1.x to 2.x)
		/// </summary>		
		public bool IsMajorUpgrade { get; set; }
		/// <summary>
		/// Do we really need all the "older" code contained in the LegacyConverterDomain to upgrade this project?
		/// </summary>
		public bool NeedLegacyConverter { get; set; }
		/// <summary>
		/// The version to be expected when doing a major version upgrade (e.g. "13" for "from version 13.x.x.x")
		/// </summary>
		public int MajorUpgradeFromVersion { get; set; }
		/// <summary>
		/// A boolean determining whether a temporary project will be left over, if an exception
		/// occurs.
		/// </summary>
		/// <remarks>
		/// This will only be done for a major-upgrade! Also, if the "Force"-boolean is 
		/// set, this another temporary copy will be made before this major-upgrade -
		/// if this is the case, the 2nd last temporary copy is also kept.
		/// </remarks>
		public bool KeepTemporaryProjectOnError { get; set; }
		/// <summary>
		/// Ignores validation errors instead of throwing them.
		/// </summary>
		public bool IgnoreValidationErrors { get; set; }
		/// <summary>
		/// The Web project context to be used as an enhancement for the passed folder path
		/// to construct the web project
		/// </summary>
		public WebProjectContext WebProjectContext { get; set; }
		/// <summary>
		/// The backup environment if the project has to be backup
		/// </summary>
		public IBackupEnvironment BackupEnvironment { get; set; }
		/// <summary>
		/// The PHP check environment if PHP syntax-checking is active
		/// </summary>
		public IPhpCheckEnvironment PhpCheckEnvironment { get; set; }
		/// <summary>
		/// The downloader for layouts if these are upgraded
		/// </summary>
		public ILayoutDownloadProcessImplementer LayoutDownloader { get; set; }
		/// <summary>
		/// The downloader for global styles if these are upgraded
		/// </summary>
		public IWidgetDownloadProcessImplementer WidgetDownloader { get; set; }
		/// <summary>
		/// Latest program version number, aka build number
		/// </summary>
		public Version LatestProgramVersion { get; set; }
		/// <summary>
		/// The main root installation folder path for this main program
		/// </summary>
		public string MainProgramRootInstallationFolderPath { get; set; }

		/// <summary>
		/// When set, no backup is made unless ForceStartBackup is also set, because
		/// MustCreateBackup checks ForceStartBackup first and then returns false for this flag.
		/// </summary>
		public bool NoMoveBeforeAndAfterConverting { get; set; }

		/// <summary>
		/// Erzeugt am Ende, wenn Website-Upgrade erfolgt ist und der Nutzer es nicht
		/// explizit verweigert hat.
		/// </summary>
		public bool RebuildAtTheEnd { get; set; }

		/// <summary>
		/// Prüft am Ende, ob Website-Upgrade erfolgt ist, ob Website-Upgrade
		/// explizit verweigert wurde.
		/// </summary>
		public bool Validate { get; set; }

		/// <summary>
		/// Disables checks during website creation regarding allowed layouts.
		/// While those checks are important for the running program it is 
		/// unbeneficial while updating projects.
		/// It is useful if the license-checking mechanism aborts exiting due to
		/// missing licenses.
		/// </summary>
		public bool DisableCheckForAllowedLayout { get; set; }

		/// <summary>
		/// Do not create variants for gadgets if not present.
		/// </summary>
		public bool NoCreateOrDeleteVariantIfNotPresent { get; set; }

		/// <summary>
		/// Backup is always started no matter whether or not needed.
		/// </summary>
		public bool ForceStartBackup { get; set; }

		/// <summary>
		/// Force the real existing zp_website_files folder to be used.
		/// If false, there is a fallback to load site through backup-folder
		/// if it fails to load from regular zp_website_files folder.
		/// </summary>
		public bool ForceRealWebProjectBaseFolder { get; set; }

		/// <summary>
		/// Gets info, if any, for updating progress info. If set, this action manipulates
		/// the information string (AdditionalProgressInfo) for SignalProgressInformation from
		/// an important progress message.
		/// <para />
		/// This would be the case if multiple messages are sent using SignalProgressInformation;
		/// the last message may be just "cycling". This information can then be taken using
		/// this action in order to display more information during publishing.
		/// </summary>
		internal Action<string> AdditionalProgressInfoAction { get; set; }
		/// <summary>
		/// Set by 027's caller with the rest of its upgrade options.
		/// </summary>
		public bool UseTemplateAsLayoutIfNoLayout { get; set; }

		public bool CheckRenameLocalWidgetReferences { get; set; }

		public Core.IExternalFunctionsProvider ExternalFunctionsProvider { get; set; }

		/// <summary>
		/// Delegate for a callback function for the legacy code.
		/// Is nulled in case of call gracefully.
		/// </summary>
		public Func<UpgradeInformation, LegacyUpgradeCallerResult> LegacyUpgradeAction { get; set; }

		#endregion // Fields
	}
}
