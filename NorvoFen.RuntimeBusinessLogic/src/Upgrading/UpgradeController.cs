/*
 * Runs a project upgrade as a chain of stages on a temporary copy and then moves the upgraded copy
 * back. UpgradeEverything closes the open project, reloads it from its base folder, ensures a
 * remote layout is downloaded and backs the project up into a temporary folder. It then loads that
 * copy and, in order, runs the core upgrade, deactivates known project errors, validates, clears
 * caches, moves the copy back, expands includes and rebuilds. Messages from the core upgrade reach
 * the shared UpgradeResult through UpgradeInfoSink, and each stage writes a protocol snapshot.
 * Cancellation passes through unwrapped, other stage failures become UpgradeException, and once
 * the backup exists a finally block removes its temporary folder.
 */
using System;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.BuildPublish.Build;
using NorvoFen.RuntimeBusinessLogic.Publishing;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Snapshots;
using NorvoFen.RuntimeBusinessLogic.Upgrading.Core;
using NorvoFen.RuntimeBusinessLogic.Upgrading.Web;
using NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV12;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;
using ZetaLongPaths;
using Ralvenor.VoyagerLibrary.Common.Collections;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;

namespace NorvoFen.RuntimeBusinessLogic.Upgrading
{
  public sealed class UpgradeController
  {
    #region // Type: UpgradeInfoSink
    /// <summary>
    /// Adapter that turns IUpgradeInfoSink calls into entries of the wrapped UpgradeResult, tagged
    /// Warning, Info or Error in arrival order. These are the entries that
    /// UpgradeProtocollController formats into upgrade-result.txt.
    /// </summary>
    private class UpgradeInfoSink : IUpgradeInfoSink
    {
      private readonly UpgradeResult _upgradeResult;

      public UpgradeInfoSink(UpgradeResult upgradeResult)
      {
        _upgradeResult = upgradeResult;
      }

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
    }
    #endregion // Type: UpgradeInfoSink

    public UpgradeResult UpgradeEverything(UpgradeInformation upgradeInformation)
    {
      // Title and base path are read before the project is closed below. The title is passed later
      // to the move step, and the path seeds result.ProjectBasePath, which the move may change.
      string projectKeyTitle = upgradeInformation.WebProject.SettingsGeneral.Title;
      var result = new UpgradeResult
                     {
                       ProjectBasePath = upgradeInformation.WebProject.SettingsGeneral.BaseFolder.FullName,
                       IsMajorVersionUpgrade = upgradeInformation.IsMajorUpgrade,
                     };

      WebProjectCloseAndOpenController.FullyCloseWebProject(upgradeInformation.Host, upgradeInformation.WebProject);
      // A fresh instance is loaded from the base folder. The CheckOpen handler reports success for
      // every check, so Load goes ahead.
      Webbing.Projects.WebProject webProject = upgradeInformation.Host.ManufactureNewWebProject(false);
      webProject.Events.CheckOpen.Add((sender, e) => { e.Success = true; });
      webProject.Load(new ZlpFileOrDirectoryInfo(result.ProjectBasePath));
      // This runs before the backup, on the freshly loaded instance rather than the caller's
      // closed one.
      checkEnsureLayoutDownloaded(webProject, upgradeInformation);

      CancelHelper.CheckThrowCancel(
        upgradeInformation.Progress,
        upgradeInformation.IsMajorUpgrade
          ? Properties.Resources.UpgradeLogStep1Major
          : Properties.Resources.UpgradeLogStep1);

      var backupInfo = new BackupBeforeUpgradingController();
      // The backup sits outside the try, so a failure here propagates without reaching the finally
      // that deletes backupInfo.TemporaryFolderPath.
      backupInfo.Backup(
        upgradeInformation.Host,
        webProject,
        upgradeInformation.Force,
        upgradeInformation.Progress,
        upgradeInformation.IsMajorUpgrade,
        upgradeInformation.MajorUpgradeFromVersion);

      bool reallyAnythingDone;
      try
      {
        // From here on, webProject is the copy loaded from the backup's temporary folder. Every
        // later stage and protocol snapshot works on this copy until the move.
        webProject = upgradeInformation.Host.ManufactureNewWebProject(false);
        webProject.Events.CheckOpen.Add((sender, e) => { e.Success = true; });
        webProject.Load(new ZlpFileOrDirectoryInfo(backupInfo.TemporaryFolderPath));
        using (var temporaryNonWidgetsWebProjectSwitcher = new TemporaryNonWidgetsWebProjectSwitcher(webProject))
        {
          {
            CancelHelper.CheckThrowCancel(upgradeInformation.Progress, Properties.Resources.UpgradeLogStep2);

            try
            {
              var upgradeController = new CoreUpgradeController();
              upgradeController.Upgrade(
                new UpgradeInfoSink(result),
                upgradeInformation.Host,
                webProject,
                upgradeInformation.Force,
                result,
                result.ProjectBasePath,
                upgradeInformation.Progress,
                upgradeInformation.LayoutDownloadProcessImplementer);

              // reallyAnythingDone is definitely assigned after this block because every catch
              // path rethrows. It is passed on to both validation stages and to the move.
              reallyAnythingDone = upgradeController.ReallyAnythingDone;
            }
            catch (Exception exception)
            {
              LogCentral.Current.LogError("Error during project upgrading. Throwing away temporary project.", exception);

              // Cancellation propagates unchanged, with no wrapping and no protocol. This same
              // pattern repeats in each stage's catch block.
              if (CancelHelper.IsOperationCanceledException(exception))
                throw;

              // Data records the temporary project path, the force flag and the backup path, and
              // Stage tells callers which step failed.
              var newException = new UpgradeException(Properties.Resources.ErrorUpgradingProject, exception);
              newException.Data["Temporary project folder path"] = webProject.SettingsGeneral.BaseFolder.FullName;
              newException.Data["Force upgrade"] = upgradeInformation.Force;
              newException.Data["Backup temporary folder path"] = backupInfo.TemporaryFolderPath;
              newException.Stage = UpgradeException.UpgradeStage.Upgrading;

              var protocoller = new UpgradeProtocollController(upgradeInformation.Host);
              // The protocol folder is created under the temporary project's base folder, next to
              // the upgraded files.
              protocoller.Write("Error during project upgrading. Throwing away temporary project.", webProject.SettingsGeneral.BaseFolder.FullName, newException, result);

              throw newException;
            }
          }

          // Each successful stage is followed by a protocol snapshot without an exception, so the
          // result entries collected so far are written out stage by stage.
          CancelHelper.CheckThrowCancel(upgradeInformation.Progress, null);
          {
            var protocoller = new UpgradeProtocollController(upgradeInformation.Host);
            protocoller.Write("Successful upgrading of temporary project.", webProject.SettingsGeneral.BaseFolder.FullName, null, result);
          }

          CancelHelper.CheckThrowCancel(upgradeInformation.Progress, Properties.Resources.UpgradeLogStep3);
          try
          {
            var deactivateKnownProjectErrorsController = new DeactivateKnownProjectErrorsController();
            // Unlike the later validation step, this stage also receives result.
            deactivateKnownProjectErrorsController.Validate(
              upgradeInformation.Host,
              webProject,
              upgradeInformation.Force,
              upgradeInformation.Progress,
              upgradeInformation.IsMajorUpgrade,
              reallyAnythingDone,
              result);

          }
          catch (Exception exception)
          {
            LogCentral.Current.LogError("Error during deactivation of known project errors. Throwing away temporary project.", exception);

            if (CancelHelper.IsOperationCanceledException(exception))
              throw;

            var newException = new UpgradeException(Properties.Resources.ErrorValidatingProject, exception);
            newException.Data["Temporary project folder path"] = webProject.SettingsGeneral.BaseFolder.FullName;
            newException.Data["Force upgrade"] = upgradeInformation.Force;
            newException.Data["Backup temporary folder path"] = backupInfo.TemporaryFolderPath;
            newException.Stage = UpgradeException.UpgradeStage.Validating;

            var protocoller = new UpgradeProtocollController(upgradeInformation.Host);
            protocoller.Write("Error during deactivation of known project errors. Throwing away temporary project.", webProject.SettingsGeneral.BaseFolder.FullName, newException, result);

            throw newException;
          }
          CancelHelper.CheckThrowCancel(upgradeInformation.Progress, null);
          {
            var protocoller = new UpgradeProtocollController(upgradeInformation.Host);
            protocoller.Write("After successful deactivation of known project errors.", webProject.SettingsGeneral.BaseFolder.FullName, null, result);
          }
          CancelHelper.CheckThrowCancel(upgradeInformation.Progress, null);

          CancelHelper.CheckThrowCancel(upgradeInformation.Progress, Properties.Resources.UpgradeLogStep4);
          try
          {
            var validateAfterUpgradingController = new ValidateAfterUpgradingController();
            validateAfterUpgradingController.Validate(
              upgradeInformation.Host,
              webProject,
              upgradeInformation.Force,
              upgradeInformation.Progress,
              upgradeInformation.IsMajorUpgrade,
              reallyAnythingDone);

          }
          catch (Exception exception)
          {
            LogCentral.Current.LogError("Error during project validation. Throwing away temporary project.", exception);

            if (CancelHelper.IsOperationCanceledException(exception))
              throw;

            var newException = new UpgradeException(Properties.Resources.ErrorValidatingProject, exception);
            newException.Data["Temporary project folder path"] = webProject.SettingsGeneral.BaseFolder.FullName;
            newException.Data["Force upgrade"] = upgradeInformation.Force;
            newException.Data["Backup temporary folder path"] = backupInfo.TemporaryFolderPath;
            newException.Stage = UpgradeException.UpgradeStage.Validating;

            var protocoller = new UpgradeProtocollController(upgradeInformation.Host);
            protocoller.Write("Error during project validation. Throwing away temporary project.", webProject.SettingsGeneral.BaseFolder.FullName, newException, result);

            throw newException;
          }
          CancelHelper.CheckThrowCancel(upgradeInformation.Progress, null);
          {
            var protocoller = new UpgradeProtocollController(upgradeInformation.Host);
            protocoller.Write("After successful validating.", webProject.SettingsGeneral.BaseFolder.FullName, null, result);
          }
          CancelHelper.CheckThrowCancel(upgradeInformation.Progress, null);

          try
          {
            // The caller's original project instance is closed again right before the move.
            WebProjectCloseAndOpenController.FullyCloseWebProject(upgradeInformation.Host, upgradeInformation.WebProject);

            CancelHelper.CheckThrowCancel(upgradeInformation.Progress, Properties.Resources.UpgradeLogStep5);
            {
              var basePath = result.ProjectBasePath;

              // The render and publish caches of the temporary copy are cleared before it is
              // moved.
              using (RenderFileOperationManager renderFileOperationManager = new RenderFileOperationManager(webProject, StoreInformation.All))
              {
                renderFileOperationManager.ClearCacheAll();
              }

              using (PublishFileOperationManager publishFileOperationManager = new PublishFileOperationManager(webProject, StoreInformation.All))
              {
                publishFileOperationManager.ClearCacheAll();
              }

              CancelHelper.CheckThrowCancel(upgradeInformation.Progress, false);
              {
                var moveController = new MoveFromTemporaryToRealFolderAfterSuccessfulUpgradeController();
                // basePath is passed by ref, so the move can report a different final folder. That
                // folder is copied into result.ProjectBasePath below and used by the include
                // expansion and the rebuild.
                moveController.Move(upgradeInformation.Host, webProject, ref basePath, upgradeInformation.IsMajorUpgrade, reallyAnythingDone, projectKeyTitle, backupInfo.SqlServerDestinationConnectionString);
                // All three branches set Rebuild, so a full rebuild follows every successful move
                // whatever the flags are.
                if (upgradeInformation.IsMajorUpgrade)
                  result.RebuildSuggestion = UpgradeResult.RebuildType.Rebuild;
                else if (reallyAnythingDone)
                  result.RebuildSuggestion = UpgradeResult.RebuildType.Rebuild;
                else
                  result.RebuildSuggestion = UpgradeResult.RebuildType.Rebuild;

                result.ProjectBasePath = basePath;
              }

              {
                var expander = new IntelligentIncludeExpander();
                expander.Expand(upgradeInformation.Host, result.ProjectBasePath);
              }

              doHandleRebuildSuggestion(
                upgradeInformation.Host,
                result.RebuildSuggestion,
                result.ProjectBasePath,
                upgradeInformation.Progress);
            }
          }
          catch (Exception exception)
          {
            LogCentral.Current.LogError("Error during moving migrated project back from temporary to real folder.", exception);

            if (CancelHelper.IsOperationCanceledException(exception))
              throw;

            // Here Data also carries the project path, which holds the moved-to path only if the
            // move completed before the failure.
            var newException = new UpgradeException(Properties.Resources.ErrorMovingConvertedProject, exception);
            newException.Data["Temporary project folder path"] = webProject.SettingsGeneral.BaseFolder.FullName;
            newException.Data["Project folder path"] = result.ProjectBasePath;
            newException.Data["Force upgrade"] = upgradeInformation.Force;
            newException.Data["Backup temporary folder path"] = backupInfo.TemporaryFolderPath;
            newException.Stage = UpgradeException.UpgradeStage.Validating;

            var protocoller = new UpgradeProtocollController(upgradeInformation.Host);
            protocoller.Write("Error during moving migrated project back from temporary to real folder.", webProject.SettingsGeneral.BaseFolder.FullName, newException, result);

            throw newException;
          }
        }
      }
      finally
      {
        // This runs on success, on wrapped failures and on cancellation alike, removing the
        // backup's temporary folder.
        ZlpSafeFileOperations.SafeDeleteDirectory(backupInfo.TemporaryFolderPath);
      }

      return result;
    }

    /// <summary>
    /// Acts only when a download implementer is supplied and the project is a non-widget project
    /// with a defined, existing layout that is not local. In that case the layout header is loaded
    /// from the layout folder and handed to the implementer together with the progress callback.
    /// </summary>
    private static void checkEnsureLayoutDownloaded(Webbing.Projects.WebProject webProject, UpgradeInformation upgradeInformation)
    {
      if (upgradeInformation.LayoutDownloadProcessImplementer != null &&
        !webProject.IsWidgetWebProject &&
        webProject.SettingsLayout.IsLayoutDefined &&
        webProject.SettingsLayout.ExistsLayout &&
        !LocalLayoutHelper.IsLocalLayout(webProject))
      {
        NorvoFen.RuntimeBusinessLogic.Template.Layouts.HeaderInformation.LayoutHeaderInformation layoutHeaderInfo = new NorvoFen.RuntimeBusinessLogic.Template.Layouts.HeaderInformation.LayoutHeaderInformation();
        layoutHeaderInfo.LoadFromFolder(webProject.SettingsLayout.LayoutFolderPath);

        upgradeInformation.LayoutDownloadProcessImplementer.CheckDownloadLayout(webProject, layoutHeaderInfo, upgradeInformation.Progress);
      }
    }

    /// <summary>
    /// Build and Rebuild both run the same full rebuild on a project reloaded from projectBasePath.
    /// None does nothing, and any other value throws ArgumentOutOfRangeException.
    /// </summary>
    private static void doHandleRebuildSuggestion(IRuntimeBusinessLogicHost host, UpgradeResult.RebuildType rebuildSuggestion, string projectBasePath, Cancelable progress)
    {
      Cancelable cancelable = null;

      switch (rebuildSuggestion)
      {
        case UpgradeResult.RebuildType.Rebuild:
        case UpgradeResult.RebuildType.Build:
          {
            Webbing.Projects.WebProject webProject = host.ManufactureNewWebProject(false);
            webProject.Events.CheckOpen.Add((sender, e) => { e.Success = true; });
            webProject.Load(new ZlpFileOrDirectoryInfo(projectBasePath));
            FullRebuildAllController fullRebuildAllController =
              new FullRebuildAllController(
                host,
                webProject,
                OutputFlavor.Output,
                false,
                null,
                OverrideAllowApplyLayout.AllowApplyLayout,
                new FileOperationOriginalType[]
                  {
                    FileOperationOriginalType.FolderAsset,
                    FileOperationOriginalType.Other,
                    default(FileOperationOriginalType),
                    FileOperationOriginalType.PlainFileOperation,
                    FileOperationOriginalType.Template
                  });
            fullRebuildAllController.Run(
              cancelable = cancelable ?? new Cancelable(_ => progress == null ? CancelMode.None : progress.Invoke(null)));
          }
          break;

        case UpgradeResult.RebuildType.None:
          break;

        default:
          throw new ArgumentOutOfRangeException("rebuildSuggestion");
      }
    }
  }
}
