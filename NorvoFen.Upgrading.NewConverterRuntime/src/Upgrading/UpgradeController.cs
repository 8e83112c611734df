/*
 * Upgrades a project, possibly after a legacy conversion. A non-major upgrade first tries a quick
 * version update without a database and can stop there. Otherwise the project is copied to a
 * temporary folder, converted there and optionally validated. It is then moved to the destination
 * or left where it is. Failures in conversion, validation and moving are wrapped in
 * UpgradeException, with stage and folder paths in its Data, and written to the upgrade protocol.
 * The temporary folder is deleted in a finally block unless a flag says otherwise. Progress texts
 * carry an "{additional}" placeholder, and every progress update also checks for cancellation. At
 * the end, template assets are forced to copy through a build of plain file operations; an unknown
 * style field type there only adds a warning.
 */
using System;
using NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Core;
using NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Helper;
using NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web;
using NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web.Helper;
using NorvoFen.CommonInterfaces;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup;
using NorvoFen.RuntimeBusinessLogic.BuildPublish.Build;
using NorvoFen.RuntimeBusinessLogic.Gui;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.UsageHandler;
using NorvoFen.RuntimeBusinessLogic.Layouts.Preview;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Locator;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Rendering.Engine;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Rendering.InputOutputContexts;
using NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;
using NorvoFen.RuntimeBusinessLogic.Upgrading.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;
using ZetaShortPaths;
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading
{
	/// <summary>
	/// Performs the end-to-end workflow: temp-backup → convert → validate → replace.
	/// </summary>
	public sealed partial class UpgradeController
	{
		/// <summary>
		/// Returns the collected UpgradeResult or rethrows after logging. It writes back into
		/// upgradeInformation: CurrentProjectBaseFolderPath, SqlServerDestinationConnectionString,
		/// FirstStep, TotalSteps, AdditionalProgressInfoAction and
		/// DestinationProjectBaseFolderPath. Callers therefore see those values changed afterwards.
		/// </summary>
		public static UpgradeResult UpgradeEverything(UpgradeInformation upgradeInformation)
		{
			const string objectName = nameof(UpgradeController);
			const string methodName = nameof(UpgradeEverything);

			// The closing log line in the outer finally reads CurrentProjectBaseFolderPath again.
			// After a legacy conversion it can show the legacy output folder instead of the path
			// logged here.
			LogAndTraceHelper.LogInfo($"[{objectName}.{methodName}] Starte für Projekt " +
				$"in \"{upgradeInformation.CurrentProjectBaseFolderPath}\".");
			try
			{
				// ProjectBasePath starts as the source folder and is overwritten with the final
				// destination once the move step has run.
				var upgradeResult = new UpgradeResult
				{
					ProjectBasePath = upgradeInformation.CurrentProjectBaseFolderPath
				};

				LogAndTraceHelper.LogInfo($"[{objectName}.{methodName}] Vor Legacy-Konvertierung.");
				// Passing an empty replacement drops the placeholder, so "Legacy-Konvertierung
				// läuft {additional}" is shown as "Legacy-Konvertierung läuft".
				CancelHelper.CheckThrowCancel(upgradeInformation.Progress,
					checkReplaceAdditional("Legacy-Konvertierung läuft {additional}", string.Empty));
				// The legacy step is optional. Without an action the result is null, and the code
				// below treats that as "no legacy conversion happened".
				var legacyUpgradeCallerResult = upgradeInformation.LegacyUpgradeAction?.Invoke(upgradeInformation);
				LogAndTraceHelper.LogInfo($"[{objectName}.{methodName}] Nach Legacy-Konvertierung.");

				// From here on, every step works on the legacy output folder and its database
				// connection string instead of the original project.
				if (legacyUpgradeCallerResult != null)
				{
					upgradeInformation.CurrentProjectBaseFolderPath = legacyUpgradeCallerResult.FolderPathToDelete;
					upgradeInformation.SqlServerDestinationConnectionString =
						legacyUpgradeCallerResult.SqlServerDestinationConnectionString;
				}

				CancelHelper.CheckThrowCancel(upgradeInformation.Progress,
					checkReplaceAdditional("Konvertierung läuft {additional}", string.Empty));

				bool didKeepTemporaryProject;
				string temporaryProjectBasePath;
				SmartConnectionString temporarySqlServerDestinationConnectionString;

				// Only non-major upgrades try the quick path. Major upgrades always go through the
				// full path below.
				if (!upgradeInformation.IsMajorUpgrade)
				{
					WebProject webProject;
					{
						// The open check is overridden so the project can be loaded whatever its
						// version state. QuickLoad then reads the project from the current folder.
						webProject = WebProjectInstanceCreator.NewWebProject(
							upgradeInformation.WebProjectContext.Clone(),
							ReadOnlyMode.Writable);
						// Forces the open check to pass so the project can be loaded
						// during the upgrade, whatever its version state.
						webProject.Events.CheckOpen.Add((_, e) => { e.Success = true; });
						webProject.QuickLoad(new ZspFileOrDirectoryInfo(
							upgradeInformation.CurrentProjectBaseFolderPath));
					}
					try
					{
						var progressText = "Projektversion aktualisieren {additional}";
						// The lambda captures the progressText variable itself, not its current
						// value. After it is reassigned below, sub-progress from the asset copy is
						// reported under "Vorlagendateien aktualisieren".
						upgradeInformation.AdditionalProgressInfoAction = additionalProgressText =>
						{
							CancelHelper.CheckThrowCancel(upgradeInformation.Progress,
								checkReplaceAdditional(progressText, additionalProgressText));
						};

						// The converter is a using declaration inside the try block. It is
						// disposed when that block ends, before the finally closes the project it
						// wraps.
						using var converter = new WebProjectUpgradeConverter(
							webProject,
							upgradeInformation,
							upgradeResult);
						// When the quick update returns true and no legacy backup was made, the
						// method finishes by copying assets and returns early. It skips backup,
						// conversion, validation and moving. If the quick update returns false, or
						// a legacy backup exists, control falls through to the full path.
						if (converter.CheckPerformQuickUpdateWithoutDatabase(() =>
						{
							CancelHelper.CheckThrowCancel(upgradeInformation.Progress,
								checkReplaceAdditional(progressText, string.Empty));
						}))
						{
							if (legacyUpgradeCallerResult == null || !legacyUpgradeCallerResult.DidMakeBackup)
							{
								ClearLists(webProject);
								progressText = "Vorlagendateien aktualisieren {additional}";
								CancelHelper.CheckThrowCancel(upgradeInformation.Progress,
									checkReplaceAdditional(progressText, string.Empty));
								// The assets are copied into DestinationProjectBaseFolderPath, not
								// the folder that was just loaded.
								ForceTemplateAssetsCopied(
									upgradeInformation.WebProjectContext.Clone(),
									upgradeInformation.DestinationProjectBaseFolderPath,
									upgradeInformation.Progress,
									upgradeInformation.AdditionalProgressInfoAction,
									upgradeResult,
									conversionCompleted: true);
								return upgradeResult;
							}
						}
					}
					finally
					{
						{
							// Runs on the early return as well as on fall-through or an exception,
							// so the writable instance is always released before the full path
							// opens the project again.
							WebProjectCloseAndOpenController.FullyCloseWebProject(webProject,
								new WebProjectCloseAndOpenController.CloseInfo { CloseSimilarDBs = false });
						}
					}
				}

				// Font usage handling is switched off for the backup and layout download. It is
				// switched on again right before the conversion runs.
				BaseFontUsageHandler.GloballyEnabled = false;

				// A copy is made only when one is required and a legacy backup does not already
				// exist. A legacy backup is reused as the temporary project below.
				var makeBackupThenContinue =
					upgradeInformation.MustCreateBackup() &&
					!(legacyUpgradeCallerResult != null && legacyUpgradeCallerResult.DidMakeBackup);

				upgradeInformation.FirstStep = 1;
				// Each step text uses FirstStep + actStep++. With FirstStep 1, the first step
				// announced reads "Schritt 1 von N", the next "Schritt 2 von N", and so on.
				upgradeInformation.TotalSteps = StepsHelper.GetTotalSteps(
					makeBackupThenContinue,
					upgradeInformation.Validate,
					!upgradeInformation.NoMoveBeforeAndAfterConverting);
				var actStep = 0;

				// The backup opens the source read-only and produces the temporary folder and
				// database that the conversion will change.
				if (makeBackupThenContinue)
				{
					CancelHelper.CheckThrowCancel(upgradeInformation.Progress,
						$"Schritt {upgradeInformation.FirstStep + actStep++} von {upgradeInformation.TotalSteps} " +
						"‒ " + (upgradeInformation.IsMajorUpgrade ? "Kopie erstellen" : "Temporäre Kopie erstellen"));

					LogAndTraceHelper.LogInfo($"[{objectName}.{methodName}] Vor Kopie-Erstellen.");
					WebProject webProject;
					{
						webProject = WebProjectInstanceCreator.NewWebProject(upgradeInformation.WebProjectContext, ReadOnlyMode.ReadOnly);
						webProject.Events.CheckOpen.Add((_, e) => { e.Success = true; });
						webProject.QuickLoad(new ZspFileOrDirectoryInfo(
							upgradeInformation.CurrentProjectBaseFolderPath));
					}
					try
					{
						try
						{
							var controller = new BackupBeforeUpgradingController();
							controller.Backup(
								upgradeInformation.BackupEnvironment,
								upgradeInformation.PhpCheckEnvironment,
								webProject,
								upgradeInformation.Progress,
								upgradeInformation.IsMajorUpgrade);
							temporaryProjectBasePath = controller.TemporaryFolderPath;
							temporarySqlServerDestinationConnectionString = controller.SqlServerDestinationConnectionString;
						}
						catch (Exception ex)
						{
							// The error is logged and rethrown unchanged. The finally below still
							// closes the read-only instance.
							LogAndTraceHelper.LogError(ex,
								$"[{objectName}.{methodName}] Fehler beim Kopie-Erstellen.");
							throw;
						}
					}
					finally
					{
						{
							WebProjectCloseAndOpenController.FullyCloseWebProject(webProject,
								new WebProjectCloseAndOpenController.CloseInfo { CloseSimilarDBs = false });
						}
					}
					LogAndTraceHelper.LogInfo($"[{objectName}.{methodName}] Nach Kopie-Erstellen.");
				}
				else if (legacyUpgradeCallerResult != null)
				{
					// With a legacy result but no new copy, the legacy output folder serves as the
					// temporary project.
					temporaryProjectBasePath = legacyUpgradeCallerResult.FolderPathToDelete;
					temporarySqlServerDestinationConnectionString = legacyUpgradeCallerResult.SqlServerDestinationConnectionString;
				}
				else
				{
					// With neither a copy nor a legacy result, the conversion works directly in
					// the caller's project folder.
					temporaryProjectBasePath = upgradeInformation.CurrentProjectBaseFolderPath;
					temporarySqlServerDestinationConnectionString = upgradeInformation.SqlServerDestinationConnectionString;
				}

				LogAndTraceHelper.LogInfo($"[{objectName}.{methodName}] Vor Connection Pool Guard CloseAll.");
				// Closes the pooled SQL CE connections so that none from the instances closed
				// above stays open while the temporary project is loaded.
				ConnectionPoolGuardingSqlCeConnection.CloseAll();

				LogAndTraceHelper.LogInfo($"[{objectName}.{methodName}] Vor Layout-Download.");
				// This writable instance on the temporary folder stays open through conversion,
				// validation and moving. It is closed only after the try block below completes
				// normally.
				var webProjectNd = WebProjectInstanceCreator.NewWebProject(upgradeInformation.WebProjectContext, ReadOnlyMode.Writable);
				webProjectNd.Events.CheckOpen.Add((_, e) => { e.Success = true; });
				webProjectNd.QuickLoad(new ZspFileOrDirectoryInfo(temporaryProjectBasePath));
				// Any download happens before conversion, so the converter finds the project's
				// global layout on disk.
				checkEnsureLayoutDownloaded(webProjectNd, upgradeInformation);
				LogAndTraceHelper.LogInfo($"[{objectName}.{methodName}] Nach Layout-Download.");

				// Set to true here, which means the finally below deletes the temporary folder
				// unless a later branch clears the flag.
				didKeepTemporaryProject = true;
				try
				{
					var progress = upgradeInformation.Progress;
					CancelHelper.CheckThrowCancel(progress,
						$"Schritt {upgradeInformation.FirstStep + actStep++} von {upgradeInformation.TotalSteps} " +
						"‒ Projekt konvertieren");

					bool reallyAnythingDone;
					try
					{
						// Font usage handling is enabled for the conversion only. It was switched
						// off for the backup and layout download.
						BaseFontUsageHandler.GloballyEnabled = true;
						var conversionController = new CoreUpgradeController();
						conversionController.Upgrade(webProjectNd, upgradeInformation, upgradeResult);
						// Tells the move step whether the conversion changed anything at all.
						reallyAnythingDone = conversionController.ReallyAnythingDone;
					}
					catch (Exception ex)
					{
						LogAndTraceHelper.LogError(ex,
							"Error during project upgrading. Throwing away temporary project.");
						// Cancellation is rethrown as is, not wrapped, so the catch for
						// OperationCanceledException further out still sees it.
						if (CancelHelper.IsOperationCanceledException(ex))
							throw;
						// "TemporaryProjectOnErrorFolderPath" and "Backup temporary folder path"
						// both hold temporaryProjectBasePath. The second path entry comes from the
						// loaded project instance.
						var upgradeException = new UpgradeException(
							"Fehler beim Aktualisieren des Projekts.",
							ex)
						{
							Stage = UpgradeException.UpgradeStage.Upgrading,
							Data =
							{
								{ "TemporaryProjectOnErrorFolderPath", temporaryProjectBasePath },
								{ "Temporary project folder path",
									WebProjectComfortHelper.SafeGetBaseFolderPath(webProjectNd) },
								{ "Force upgrade", upgradeInformation.Force },
								{ "Backup temporary folder path", temporaryProjectBasePath },
							}
						};
						new UpgradeProtocollController(upgradeInformation.WebProjectContext.GlobalFolderEnvironment)
							.Write("Error during project upgrading. Throwing away temporary project.",
								WebProjectComfortHelper.SafeGetBaseFolderPath(webProjectNd),
								upgradeException, upgradeResult);
						throw upgradeException;
					}

					// A cancellation check with no new progress text, made before the success
					// entry is written to the protocol.
					CancelHelper.CheckThrowCancel(upgradeInformation.Progress, null);
					new UpgradeProtocollController(
						upgradeInformation.WebProjectContext.GlobalFolderEnvironment)
						.Write("Successful upgrading of temporary project.",
							WebProjectComfortHelper.SafeGetBaseFolderPath(webProjectNd),
							null, upgradeResult);

					// Validation runs only on request. Its failures are either thrown or, with
					// IgnoreValidationErrors, collected in the result and the upgrade goes on.
					if (upgradeInformation.Validate)
					{
						var progressText = $"Schritt {upgradeInformation.FirstStep + actStep++} von " +
							$"{upgradeInformation.TotalSteps} ‒ Projekt überprüfen {{additional}}";
						CancelHelper.CheckThrowCancel(upgradeInformation.Progress,
							checkReplaceAdditional(progressText, string.Empty));
						// Sub-progress from validation is reported under the validation step text,
						// and each report checks for cancellation.
						upgradeInformation.AdditionalProgressInfoAction = additionalProgressText =>
						{
							CancelHelper.CheckThrowCancel(upgradeInformation.Progress,
								checkReplaceAdditional(progressText, additionalProgressText));
						};

						try
						{
							ValidateAfterUpgradingController.Validate(
								webProjectNd,
								upgradeInformation.Progress,
								upgradeInformation.AdditionalProgressInfoAction);
						}
						catch (Exception ex)
						{
							LogAndTraceHelper.LogError(ex, "Error during project validation.");
							if (CancelHelper.IsOperationCanceledException(ex))
								throw;
							var upgradeException = new UpgradeException(
								"Fehler beim Validieren des Projekts.",
								ex)
							{
								Stage = UpgradeException.UpgradeStage.Validating,
								Data =
								{
									{ "TemporaryProjectOnErrorFolderPath", temporaryProjectBasePath },
									{ "Temporary project folder path",
										WebProjectComfortHelper.SafeGetBaseFolderPath(webProjectNd) },
									{ "Force upgrade", upgradeInformation.Force },
									{ "Backup temporary folder path", temporaryProjectBasePath },
								}
							};
							new UpgradeProtocollController(
								upgradeInformation.WebProjectContext.GlobalFolderEnvironment)
								.Write("Error during project validation.",
									WebProjectComfortHelper.SafeGetBaseFolderPath(webProjectNd),
									upgradeException, upgradeResult);
							if (upgradeInformation.IgnoreValidationErrors)
							{
								// Any ignored validation exception later prevents the rebuild
								// after moving.
								upgradeResult.IgnoredValidationExceptions.Add(upgradeException);
							}
							else
							{
								throw upgradeException;
							}
						}
						CancelHelper.CheckThrowCancel(upgradeInformation.Progress, null);
						new UpgradeProtocollController(
							upgradeInformation.WebProjectContext.GlobalFolderEnvironment)
							.Write("After successful validating.",
								WebProjectComfortHelper.SafeGetBaseFolderPath(webProjectNd),
								null, upgradeResult);
						CancelHelper.CheckThrowCancel(upgradeInformation.Progress, null);
					}

					try
					{
						// Clears the render and publish caches before the project leaves the
						// temporary folder.
						ClearLists(webProjectNd);

						// Without a move, the temporary folder is where the result stays, so the
						// finally must not delete it. The asset copy below still runs against
						// DestinationProjectBaseFolderPath.
						if (upgradeInformation.NoMoveBeforeAndAfterConverting)
						{
							didKeepTemporaryProject = false;
						}
						else
						{
							var progressText = $"Schritt {upgradeInformation.FirstStep + actStep++} von " +
								$"{upgradeInformation.TotalSteps} ‒ Projekt verschieben {{additional}}";
							CancelHelper.CheckThrowCancel(upgradeInformation.Progress,
								checkReplaceAdditional(progressText, string.Empty));
							var destinationProjectBasePath =
								upgradeInformation.DestinationProjectBaseFolderPath;
							CancelHelper.CheckThrowCancel(upgradeInformation.Progress, false);

							var webProjectTitle = webProjectNd.SettingsGeneral.Title;
							// Rebuild only when asked and no ignored validation errors exist. For
							// example, RebuildAtTheEnd true, IgnoreValidationErrors true and one
							// ignored exception gives false; with zero ignored exceptions it gives
							// true.
							var rebuildAfterMoving =
								upgradeInformation.RebuildAtTheEnd &&
								(!upgradeInformation.IgnoreValidationErrors ||
									!(upgradeResult.IgnoredValidationExceptions.Count > 0));

							upgradeInformation.AdditionalProgressInfoAction = additionalProgressText =>
							{
								CancelHelper.CheckThrowCancel(upgradeInformation.Progress,
									checkReplaceAdditional(progressText, additionalProgressText));
							};

							// The destination is passed by ref because Move can choose a different
							// folder. The value it leaves there becomes the destination and the
							// result's ProjectBasePath.
							MoveFromTemporaryToRealFolderAfterSuccessfulUpgradeController.Move(
								upgradeInformation.WebProjectContext,
								upgradeInformation.WebProjectContext.GlobalFolderEnvironment,
								upgradeInformation.BackupEnvironment,
								upgradeInformation.PhpCheckEnvironment,
								webProjectNd,
								ref destinationProjectBasePath,
								upgradeInformation.IsMajorUpgrade,
								reallyAnythingDone,
								rebuildAfterMoving,
								webProjectTitle,
								temporarySqlServerDestinationConnectionString,
								upgradeInformation.ForceRealWebProjectBaseFolder,
								upgradeInformation.AdditionalProgressInfoAction,
								upgradeInformation.NeedLegacyConverter,
								upgradeResult);

							upgradeInformation.DestinationProjectBaseFolderPath = destinationProjectBasePath;
							upgradeResult.ProjectBasePath = destinationProjectBasePath;

							// Post-processing runs through UpgradeOutputPreparation.Run with the
							// result, as does the optional rebuild below.
							UpgradeOutputPreparation.Run(() =>
								TbUpgradeConverterHelper.PostProcessMonitoring(
									upgradeInformation.WebProjectContext.Clone(),
									destinationProjectBasePath),
								upgradeResult);

							if (rebuildAfterMoving)
							{
								UpgradeOutputPreparation.Run(() =>
									doHandleRebuildSuggestion(
										upgradeInformation.WebProjectContext.Clone(),
										upgradeResult.RebuildSuggestion,
										upgradeInformation.DestinationProjectBaseFolderPath,
										upgradeInformation.Progress,
										upgradeInformation.AdditionalProgressInfoAction),
									upgradeResult);
							}
						}
						ForceTemplateAssetsCopied(
							upgradeInformation.WebProjectContext.Clone(),
							upgradeInformation.DestinationProjectBaseFolderPath,
							upgradeInformation.Progress,
							upgradeInformation.AdditionalProgressInfoAction,
							upgradeResult,
							conversionCompleted: true);
					}
					catch (Exception ex)
					{
						// An UpgradeException in the PreparingOutput stage passes through
						// unwrapped. Any other error from clearing, moving or copying assets is
						// wrapped with Stage Validating and the destination folder in Data.
						if (ex is UpgradeException ue &&
							ue.Stage == UpgradeException.UpgradeStage.PreparingOutput)
						{
							throw;
						}
						LogAndTraceHelper.LogError(ex,
							"Error during moving migrated project back from temporary to real folder.");
						if (CancelHelper.IsOperationCanceledException(ex))
							throw;
						var upgradeException = new UpgradeException(
							"Fehler beim Verschieben des konvertierten Projekts.",
							ex)
						{
							Stage = UpgradeException.UpgradeStage.Validating,
							Data =
							{
								{ "TemporaryProjectOnErrorFolderPath", temporaryProjectBasePath },
								{ "Temporary project folder path",
									WebProjectComfortHelper.SafeGetBaseFolderPath(webProjectNd) },
								{ "Project folder path", upgradeInformation.DestinationProjectBaseFolderPath },
								{ "Force upgrade", upgradeInformation.Force },
								{ "Backup temporary folder path", temporaryProjectBasePath },
							}
						};
						// The protocol writer gets its GlobalFolderEnvironment from a clone of the
						// context here, unlike the other protocol writes.
						new UpgradeProtocollController(
							upgradeInformation.WebProjectContext.Clone().GlobalFolderEnvironment)
							.Write("Error during moving migrated project back from temporary to real folder.",
								WebProjectComfortHelper.SafeGetBaseFolderPath(webProjectNd),
								upgradeException, upgradeResult);
						throw upgradeException;
					}
				}
				catch (OperationCanceledException ex)
				{
					LogAndTraceHelper.LogWarn(ex, "Cancel exception.");
					throw;
				}
				catch (Exception ex)
				{
					// The error is recorded in upgradeResult.Exceptions before the flag is reset
					// and the exception rethrown.
					LogAndTraceHelper.LogError(ex, "Exception in UpgradeEverything.");
					upgradeResult.Exceptions.Add(ex);
					// On failure the temporary folder is deleted unless
					// KeepTemporaryProjectOnError is set; with that flag it stays on disk for
					// inspection, and its path is in the exception's Data. Without a copy (no
					// backup, no legacy result) it is the caller's own project folder: it stays.
					didKeepTemporaryProject = !upgradeInformation.KeepTemporaryProjectOnError &&
						(makeBackupThenContinue || legacyUpgradeCallerResult != null);
					throw;
				}
				finally
				{
					// True means the temporary folder is deleted here, whether the block succeeded
					// or threw. It is set to false only when NoMoveBeforeAndAfterConverting is set
					// and the finishing step starts, or on error when the caller asked to keep it
					// or no copy was made.
					if (didKeepTemporaryProject)
					{
						ZspSafeFileOperations.SafeDeleteDirectory(temporaryProjectBasePath);
					}
				}

				// Reached only when the block above completed. By then the finally has already
				// deleted the temporary folder if the flag stayed true.
				webProjectNd.Close(WaitFinishedInfo.All, false);

				return upgradeResult;
			}
			catch (Exception ex)
			{
				LogAndTraceHelper.LogError(ex, $"[{objectName}.{methodName}] Fehler für Projekt " +
					$"in \"{upgradeInformation.CurrentProjectBaseFolderPath}\".");
				throw;
			}
			finally
			{
				LogAndTraceHelper.LogInfo($"[{objectName}.{methodName}] Beende für Projekt " +
					$"in \"{upgradeInformation.CurrentProjectBaseFolderPath}\".");
			}
		}

			/// <summary>Adds info/warning/error messages to UpgradeResult during upgrading.</summary>
			private class UpgradeInfoSink : IUpgradeInfoSink
			{
				/// <summary>
				/// Each entry is appended, in call order, to ErrorsWarningsAndInfos of the result
				/// passed to the constructor, tagged Warning, Info or Error.
				/// </summary>
				private UpgradeResult _upgradeResult;
				public UpgradeInfoSink(UpgradeResult upgradeResult) { _upgradeResult = upgradeResult; }
				void IUpgradeInfoSink.LogWarning(string message)
				{
					_upgradeResult.ErrorsWarningsAndInfos.Add(new Tuple<UpgradeResult.EntryType, string>(UpgradeResult.EntryType.Warning, message));
				}
				void IUpgradeInfoSink.LogInfo(string message)
				{
					_upgradeResult.ErrorsWarningsAndInfos.Add(new Tuple<UpgradeResult.EntryType, string>(UpgradeResult.EntryType.Info, message));
				}
				void IUpgradeInfoSink.LogError(string message)
				{
					_upgradeResult.ErrorsWarningsAndInfos.Add(new Tuple<UpgradeResult.EntryType, string>(UpgradeResult.EntryType.Error, message));
				}
			}

		/// <summary>
		/// Clears file operation render lists for the web project.
		/// </summary>
		internal static void ClearLists(WebProject webProject)
		{
			// Empties both the render and the publish file-operation caches of the project. Called
			// before the quick-path asset copy and before the move.
			RenderFileOperationManager.ClearCacheAll(webProject);
			NorvoFen.RuntimeBusinessLogic.Publishing.PublishFileOperationManager.ClearCacheAll(webProject);
		}

		/// <summary>Substitutes {additional} in progress text.</summary>
		private static string checkReplaceAdditional(string progressText, string additionalReplacement)
		{
			// A non-empty replacement is trimmed and prefixed with "– ". For example, ("Projekt
			// verschieben {additional}", " 3 von 10 ") gives "Projekt verschieben – 3 von 10", and
			// ("X {additional}", "") gives "X". A null or empty progressText gives an empty
			// string.
			var sar = string.IsNullOrEmpty(additionalReplacement)
				? string.Empty
				: "– " + additionalReplacement.Trim();

			return string.IsNullOrEmpty(progressText)
				? string.Empty
				: progressText.Replace("{additional}", sar).Trim();
		}

		/// <summary>Downloads the project's global layout if a layout downloader is available.</summary>
		private static void checkEnsureLayoutDownloaded(WebProject webProject, UpgradeInformation upgradeInformation)
		{
			// A download needs all three conditions: a downloader, a defined layout, and a layout
			// that is not local. Otherwise the three flags are logged to show why it was skipped.
			var hasDownloader = upgradeInformation.LayoutDownloader != null;
			var isLayoutDefined = webProject.SettingsLayout.IsLayoutDefined;
			var globalLayout = !NorvoFen.RuntimeBusinessLogic.Template.Layouts.LocalLayoutHelper.IsLocalLayout(webProject);
			if (hasDownloader && isLayoutDefined && globalLayout)
			{
				LogAndTraceHelper.LogInfo("Downloading layout '" + webProject.SettingsLayout.LayoutFolderName + "' now.");
				// The download result is only logged. A failed download does not stop the upgrade.
				var success = upgradeInformation.LayoutDownloader?.CheckDownloadLayout(
					webProject,
					webProject.GetLayout(),
					upgradeInformation.Progress);
				LogAndTraceHelper.LogInfo($"Layout download of layout '{webProject.SettingsLayout.LayoutFolderName}' returned with '{success}'.");
			}
			else
			{
				LogAndTraceHelper.LogInfo($"NOT downloading layout '{webProject.SettingsLayout.LayoutFolderName}'. " +
					$"Has downloader = '{hasDownloader}', is layout defined = '{isLayoutDefined}', is global layout = '{globalLayout}'.");
			}
		}

		/// <summary>
		/// With conversionCompleted, the copy runs inside UpgradeOutputPreparation.Run and also
		/// reports missing images to the result. Otherwise it is called directly and its exceptions
		/// reach the caller.
		/// </summary>
		internal static void ForceTemplateAssetsCopied(
			WebProjectContext context,
			string projectBasePath,
			Cancelable progress,
			Action<string> additionalProgressInfoAction,
			UpgradeResult upgradeResult,
			bool conversionCompleted = false)
		{
			if (conversionCompleted)
			{
				UpgradeOutputPreparation.Run(() =>
					forceTemplateAssetsCopied(
						context,
						projectBasePath,
						progress,
						additionalProgressInfoAction,
						upgradeResult,
						conversionCompleted: true),
					upgradeResult);
			}
			else
			{
				forceTemplateAssetsCopied(
					context,
					projectBasePath,
					progress,
					additionalProgressInfoAction,
					upgradeResult,
					conversionCompleted: false);
			}
		}

		private static void forceTemplateAssetsCopied(
			WebProjectContext context,
			string projectBasePath,
			Cancelable progress,
			Action<string> additionalProgressInfoAction,
			UpgradeResult upgradeResult,
			bool conversionCompleted)
		{
			WebProject webProject;
			{
				// Opens a separate read-only instance on projectBasePath. The finally below closes
				// it on every exit.
				webProject = WebProjectInstanceCreator.NewWebProject(context, ReadOnlyMode.ReadOnly);
				webProject.Events.CheckOpen.Add((_, e) => { e.Success = true; });
				webProject.QuickLoad(new ZspFileOrDirectoryInfo(projectBasePath));
			}
			try
			{
				{
					// First marks every template asset as to be copied. The build below then
					// performs only plain file operations, with noRebuildOnlyBuild set.
					RenderFileOperationManager.ForceAllTemplateAssetsCopied(
						webProject,
						"Vorlagendateien nach Upgrade explizit kopieren.");
				}
				{
					// Each progress report first checks for cancellation, then formats the report
					// with the move controller's text helper and forwards it to
					// additionalProgressInfoAction, if one is set.
					var rawWrapper = new HelperRenderGuiWrapper(progress)
					{
						ProgressAction = info =>
						{
							CancelHelper.CheckThrowCancel(info.Cancelable, null);
							additionalProgressInfoAction?.Invoke(
								MoveFromTemporaryToRealFolderAfterSuccessfulUpgradeController.MakeProgressActionText(
									info));
						}
					};
					var helperGuiServicesWrapper = new HelperGuiServicesWrapper(
						new HelperExceptionHandlerWrapper());

					var controller = new FullRebuildAllController(
						new RenderEngineContext
						{
							WebProject = webProject,
							CachingEnvironment = context.CachingEnvironment,
							GlobalFolderEnvironment = context.GlobalFolderEnvironment,
							Gui = rawWrapper,
							GuiServices = helperGuiServicesWrapper,
							LayoutAndVariantLocator = new DefaultLayoutAndVariantLocator(webProject),
							PreviewOutputWebServerEnvironment = context.PreviewOutputWebServerEnvironment
						},
						OutputFlavor.Output,
						noRebuildOnlyBuild: true,
						null,
						new[] { FileOperationOriginalType.PlainFileOperation });
					// Missing images are reported before the build runs, and only after a
					// completed conversion.
					if (conversionCompleted)
					{
						UpgradeOutputPreparation.ReportMissingImages(webProject, upgradeResult);
					}
					// The build's cancel callback asks the progress delegate with a null argument.
					// If there is no delegate, the result is CancelMode.None.
					controller.Run(new Cancelable(_ => progress?.Invoke(null) ?? CancelMode.None));
				}
				return;
			}
			catch (Exception ex) when (isUnknownStyleFieldTypeException(ex))
			{
				var styleFieldTypeMessage = getUnknownStyleFieldTypeMessage(ex);
				var warningMessage = string.IsNullOrWhiteSpace(styleFieldTypeMessage)
					? "Unbekannter Stil-Feldtyp beim Kopieren der Vorlagendateien nach dem Upgrade. Dieser Schritt wird übersprungen, das Upgrade läuft weiter."
					: $"Unbekannter Stil-Feldtyp beim Kopieren der Vorlagendateien nach dem Upgrade. Dieser Schritt wird übersprungen, das Upgrade läuft weiter. Details: {styleFieldTypeMessage}";
				LogAndTraceHelper.LogWarn(ex, warningMessage);
				upgradeResult?.ErrorsWarningsAndInfos.Add(new System.Tuple<UpgradeResult.EntryType, string>(
					UpgradeResult.EntryType.Warning,
					warningMessage));
				return;
			}
			finally
			{
				{
					WebProjectCloseAndOpenController.FullyCloseWebProject(webProject,
						new WebProjectCloseAndOpenController.CloseInfo { CloseSimilarDBs = false });
				}
			}
		}

		/// <summary>
		/// True when any message in the exception chain matches the style field type pattern.
		/// </summary>
		private static bool isUnknownStyleFieldTypeException(Exception exception)
		{
			return !string.IsNullOrWhiteSpace(getUnknownStyleFieldTypeMessage(exception));
		}

		private static string getUnknownStyleFieldTypeMessage(Exception exception)
		{
			// Walks from the outer exception through InnerException. It returns the first trimmed
			// message containing both "Stil-Feldtyp" and "kann nicht ermittelt werden", ignoring
			// case, or null when none does. For a wrapper around one matching inner exception, the
			// inner message is returned.
			while (exception != null)
			{
				if (!string.IsNullOrWhiteSpace(exception.Message) &&
					exception.Message.Contains("Stil-Feldtyp", StringComparison.OrdinalIgnoreCase) &&
					exception.Message.Contains("kann nicht ermittelt werden", StringComparison.OrdinalIgnoreCase))
				{
					return exception.Message.Trim();
				}
				exception = exception.InnerException;
			}
			return null;
		}
	}
}
