/*
 * Runs a full project upgrade as a fixed sequence of stages and returns an UpgradeResult that
 * describes it. The open project is fully closed and reloaded from its base folder, its layout
 * download is checked, and a backup controller copies it to a temporary folder. That copy is then
 * loaded and passed through core upgrading, deactivation of known project errors, and validation.
 * After each stage a protocol snapshot is written into the temporary project's folder, and a stage
 * that fails is wrapped in an UpgradeException carrying the temporary paths. Messages from the
 * core upgrader reach the result through a private sink that turns them into typed entries.
 */
using System;
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common.Collections;
using Ralvenor.VoyagerLibrary.Logging;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading
{
	public static class UpgradeController
	{
		public static UpgradeResult UpgradeEverything(UpgradeInformation upgradeInformation)
		{
			var upgradeResult = new UpgradeResult
			{
				ProjectBasePath = upgradeInformation.WebProject.SettingsGeneral.BaseFolder.FullName,
				IsMajorVersionUpgrade = upgradeInformation.IsMajorUpgrade,
			};

			// The dependency manager is disabled before the project is closed, so the reloads
			// below run with it switched off; nothing in this method turns it back on.
			WebDependencyManager.IsDisabled = true;

			// The original project is closed and a fresh instance is loaded from the same base
			// folder, using the host cast to IWebEnvironment as the factory.
			WebProjectCloseAndOpenController.FullyCloseWebProject(upgradeInformation.Host, upgradeInformation.WebProject);

			WebProject webProject;
			var webEnvironment = (IWebEnvironment)upgradeInformation.Host;
			webProject = webEnvironment.ManufactureNewWebProject(false);
			// The handler marks every open check as successful, so Load is not refused by that
			// check; the same is done for the temporary copy below.
			webProject.Events.CheckOpen.Add((sender, e) => e.Success = true);
			webProject.Load(new ZlpFileOrDirectoryInfo(upgradeResult.ProjectBasePath));

			checkEnsureLayoutDownloaded(webProject, upgradeInformation);

			// Each CheckThrowCancel call passes a step text formatted with TotalSteps, or null
			// between sub-steps; the first step picks the major-upgrade wording when
			// IsMajorUpgrade is set.
			CancelHelper.CheckThrowCancel(upgradeInformation.Progress, string.Format(upgradeInformation.IsMajorUpgrade
				? Properties.Resources.UpgradeLogStep1Major
				: Properties.Resources.UpgradeLogStep1, upgradeInformation.TotalSteps));

			var backupController = new BackupBeforeUpgradingController();
			// The backup has to run before the second load, because that load reads from the
			// TemporaryFolderPath the backup produces.
			backupController.Backup(upgradeInformation.Host, webProject,
				upgradeInformation.Force,
				upgradeInformation.Progress,
				upgradeInformation.IsMajorUpgrade, upgradeInformation.MajorUpgradeFromVersion);

			webEnvironment = upgradeInformation.Host;
			webProject = webEnvironment.ManufactureNewWebProject(false);
			webProject.Events.CheckOpen.Add((sender, e) => e.Success = true);
			// From here on webProject refers to the temporary copy, so every protocol folder and
			// every exception path below points into that copy.
			webProject.Load(new ZlpFileOrDirectoryInfo(backupController.TemporaryFolderPath));

			using (var switcher = new TemporaryNonWidgetsWebProjectSwitcher(webProject))
			{
				CancelHelper.CheckThrowCancel(upgradeInformation.Progress, string.Format(Properties.Resources.UpgradeLogStep2, upgradeInformation.TotalSteps));

				// Stays false unless the core upgrade finishes, and is then passed to both later
				// stages.
				var reallyAnythingDone = false;

				try
				{
					var coreController = new CoreUpgradeController();
					// Messages the core upgrader logs go into upgradeResult.ErrorsAndWarnings
					// through the sink, and the original base path is passed along with the
					// temporary project.
					coreController.Upgrade(new UpgradeInfoSink(upgradeResult), upgradeInformation.Host, webProject, upgradeInformation.Force, upgradeResult,
						upgradeResult.ProjectBasePath,
						upgradeInformation.Progress, upgradeInformation.LayoutDownloadProcessImplementer);

					reallyAnythingDone = coreController.ReallyAnythingDone;
				}
				#region Generic error handling 1: upgrading

				catch (Exception ex)
				{
					LogCentral.Current.LogError("Error during project upgrading. Throwing away temporary project.", ex);

					// Cancellation is rethrown unchanged, so it is neither wrapped nor recorded in
					// a protocol folder.
					if (CancelHelper.IsOperationCanceledException(ex))
					{
						throw;
					}

					// Any other failure is wrapped, with the temporary path, the backup path and
					// the Force flag stored in Data; a protocol snapshot that includes the
					// exception trace is written, and then the wrapper is thrown.
					var upgradeException = new UpgradeException(Properties.Resources.ErrorUpgradingProject, ex);
					upgradeException.Data["Temporary project folder path"] = webProject.SettingsGeneral.BaseFolder.FullName;
					upgradeException.Data["Force upgrade"] = upgradeInformation.Force;
					upgradeException.Data["Backup temporary folder path"] = backupController.TemporaryFolderPath;
					upgradeException.Stage = UpgradeException.UpgradeStage.Upgrading;
					var protocollController = new UpgradeProtocollController(upgradeInformation.Host);
					protocollController.Write("Error during project upgrading. Throwing away temporary project.",
						webProject.SettingsGeneral.BaseFolder.FullName, upgradeException, upgradeResult);
					throw upgradeException;
				}

				#endregion

				CancelHelper.CheckThrowCancel(upgradeInformation.Progress, null);

				{
					var protocollController = new UpgradeProtocollController(upgradeInformation.Host);
					// A success snapshot has no exception, so only the stage, environment, logs
					// and result entries are written.
					protocollController.Write("Successful upgrading of temporary project.",
						webProject.SettingsGeneral.BaseFolder.FullName, null, upgradeResult);
				}

				CancelHelper.CheckThrowCancel(upgradeInformation.Progress, string.Format(Properties.Resources.UpgradeLogStep3, upgradeInformation.TotalSteps));

				#region Generic error handling 2: deactivating known project errors

				try
				{
					var deactivateKnownProjectErrorsController = new DeactivateKnownProjectErrorsController();
					deactivateKnownProjectErrorsController.Validate(upgradeInformation.Host, webProject,
						upgradeInformation.Force,
						upgradeInformation.Progress,
						upgradeInformation.IsMajorUpgrade,
						reallyAnythingDone,
						upgradeResult);
				}
				catch (Exception ex)
				{
					LogCentral.Current.LogError("Error during deactivation of known project errors. Throwing away"
					                            + " temporary project.", ex);

					if (CancelHelper.IsOperationCanceledException(ex))
					{
						throw;
					}

					// This uses the same message and stage as the validation failure below, but
					// unlike that one it always throws.
					var upgradeException = new UpgradeException(Properties.Resources.ErrorValidatingProject, ex);
					upgradeException.Data["Temporary project folder path"] = webProject.SettingsGeneral.BaseFolder.FullName;
					upgradeException.Data["Force upgrade"] = upgradeInformation.Force;
					upgradeException.Data["Backup temporary folder path"] = backupController.TemporaryFolderPath;
					upgradeException.Stage = UpgradeException.UpgradeStage.Validating;
					var protocollController = new UpgradeProtocollController(upgradeInformation.Host);
					protocollController.Write("Error during deactivation" +
                        " of known project errors. Throwing away temporary project.",
						webProject.SettingsGeneral.BaseFolder.FullName, upgradeException, upgradeResult);
					throw upgradeException;
				}

				#endregion

				CancelHelper.CheckThrowCancel(upgradeInformation.Progress, null);

				#region Log: deactivating

				{
					var protocollController = new UpgradeProtocollController(upgradeInformation.Host);
					protocollController.Write("After successful deactivation of known project errors.",
						webProject.SettingsGeneral.BaseFolder.FullName, null, upgradeResult);
				}

				#endregion

				CancelHelper.CheckThrowCancel(upgradeInformation.Progress, null);

				CancelHelper.CheckThrowCancel(upgradeInformation.Progress, string.Format(Properties.Resources.UpgradeLogStep4, upgradeInformation.TotalSteps));

				#region Generic error handling 3: validating

				try
				{
					ValidateAfterUpgradingController.Validate(upgradeInformation.Host, webProject,
						upgradeInformation.Force,
						upgradeInformation.Progress,
						upgradeInformation.IsMajorUpgrade,
						reallyAnythingDone);
				}
				catch (Exception ex)
				{
					LogCentral.Current.LogError("Error during project validation. Throwing away temporary project.", ex);

					if (CancelHelper.IsOperationCanceledException(ex))
					{
						throw;
					}

					var upgradeException = new UpgradeException(Properties.Resources.ErrorValidatingProject, ex);
					upgradeException.Data["Temporary project folder path"] = webProject.SettingsGeneral.BaseFolder.FullName;
					upgradeException.Data["Force upgrade"] = upgradeInformation.Force;
					upgradeException.Data["Backup temporary folder path"] = backupController.TemporaryFolderPath;
					upgradeException.Stage = UpgradeException.UpgradeStage.Validating;
					var protocollController = new UpgradeProtocollController(upgradeInformation.Host);
					protocollController.Write("Error during project validation. Throwing away temporary project.",
						webProject.SettingsGeneral.BaseFolder.FullName, upgradeException, upgradeResult);

					// When IgnoreValidationErrors is set, the failure is recorded in the result
					// and the upgrade goes on to the final snapshot and close; otherwise the
					// upgrade stops here.
					if (upgradeInformation.IgnoreValidationErrors)
					{
						upgradeResult.IgnoredValidationExceptions.Add(upgradeException);
					}
					else
					{
						throw upgradeException;
					}
				}

				#endregion

				CancelHelper.CheckThrowCancel(upgradeInformation.Progress, null);

				#region Log: validating

				{
					var protocollController = new UpgradeProtocollController(upgradeInformation.Host);
					protocollController.Write("After successful validating.",
						webProject.SettingsGeneral.BaseFolder.FullName, null, upgradeResult);
				}

				#endregion

				CancelHelper.CheckThrowCancel(upgradeInformation.Progress, null);
			}

			// The project is closed only after the switcher is disposed, so an exception that
			// escapes the block above skips this close.
			webProject.Close(false, true);

			// Callers receive the path of the temporary folder that the stages above worked on.
			upgradeResult.TemporaryFolderPath = backupController.TemporaryFolderPath;

			return upgradeResult;
		}

		#region Layouts

		private static void checkEnsureLayoutDownloaded(WebProject webProject, UpgradeInformation upgradeInformation)
		{
			// These guards return early unless an implementer is supplied and the project is a
			// non-widget project with a layout that is defined, exists and is not local.
			if (upgradeInformation.LayoutDownloadProcessImplementer == null)
			{
				return;
			}

			if (webProject.IsWidgetWebProject)
			{
				return;
			}

			if (!webProject.SettingsLayout.IsLayoutDefined)
			{
				return;
			}

			if (!webProject.SettingsLayout.ExistsLayout)
			{
				return;
			}

			if (LocalLayoutHelper.IsLocalLayout(webProject))
			{
				return;
			}

			var headerInformation = new LegacyRuntimeBusinessLogic.Template.Layouts.HeaderInformation.LayoutHeaderInformation();
			// Header information is read from the layout folder and passed to the implementer
			// together with the progress object.
			headerInformation.LoadFromFolder(webProject.SettingsLayout.LayoutFolderPath);
			upgradeInformation.LayoutDownloadProcessImplementer.CheckDownloadLayout(webProject, headerInformation,
				upgradeInformation.Progress);
		}

		#endregion

		#region Helper classes

		/// <summary>
		/// Turns the upgrader's log calls into typed entries on the shared UpgradeResult;
		/// UpgradeProtocollController later renders each entry as "[Type] message".
		/// </summary>
		private class UpgradeInfoSink : IUpgradeInfoSink
		{
			private readonly UpgradeResult _upgradeResult;

			public UpgradeInfoSink(UpgradeResult upgradeResult)
			{
				_upgradeResult = upgradeResult;
			}

			#region IUpgradeInfoSink Members

			void IUpgradeInfoSink.LogWarning(string message)
			{
				_upgradeResult.ErrorsAndWarnings.Add(new MyTuple<UpgradeResult.EntryType, string>(UpgradeResult.EntryType.Warning, message));
			}

			void IUpgradeInfoSink.LogInfo(string message)
			{
				_upgradeResult.ErrorsAndWarnings.Add(new MyTuple<UpgradeResult.EntryType, string>(UpgradeResult.EntryType.Info, message));
			}

			void IUpgradeInfoSink.LogError(string message)
			{
				_upgradeResult.ErrorsAndWarnings.Add(new MyTuple<UpgradeResult.EntryType, string>(UpgradeResult.EntryType.Error, message));
			}

			#endregion
		}

		#endregion
	}
}
