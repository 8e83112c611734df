/*
 * Runs a project conversion for a client library. Run first fills missing input from the command
 * line or a file dialog. It then builds a MainUpgradeInformation, hands it to
 * MainUpgradeController.Upgrade and copies the outcome into a result object. The work runs on a
 * BackgroundWorker inside a modal progress window, or on the calling thread when no UI is wanted.
 * Progress reports go through a Cancelable callback into a progress file and the window text, and
 * a pending cancel returns the same way; failures are captured and then rethrown with their stack
 * or added to the result.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using CommandLine;
using MoreLinq;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Logging;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Template.Core.FromV10;
using NorvoFen.RuntimeGui.Progress;
using NorvoFen.RuntimeBusinessLogic.Annotations;
using NorvoFen.Upgrading.ClientLibrary.Converter.Shared;
using NorvoFen.Upgrading.MainConverter.Tools;
using NorvoFen.Upgrading.MainConverter.Upgrading.Global;
using NorvoFen.Upgrading.MainConverter.Upgrading.Main;
using NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Core;

namespace NorvoFen.Upgrading.MainConverter.App
{
  /// <summary>
  /// Derives from MarshalByRefObject, so calls through its interfaces can cross an application
  /// domain boundary; the instance itself is also handed to the upgrade as its
  /// IExternalFunctionsProvider.
  /// </summary>
  [Serializable]
  [UsedImplicitly]
  public sealed class MainController : MarshalByRefObject, IClientInternalCommunication, IExternalFunctionsProvider
  {
    [UsedImplicitly]
    void IClientInternalCommunication.InitializeFromClientLibrary()
    {
      MainHost.Instance.CoreInitialize(true);
    }

    [UsedImplicitly]
    void IClientInternalCommunication.ShutDownFromClientLibrary()
    {
      MainHost.Instance.CoreShutDown();
    }

    CoreProcessPerformConvertResultParameter IClientInternalCommunication.Run(CoreProcessPerformConvertInputParameter input, bool forwardExceptions)
    {
      // When no project path or main version can be found, a cancelled result comes back without
      // any work being started or the exit poller being created.
      if (!checkFillDefaults(input))
      {
        return new CoreProcessPerformConvertResultParameter
        {
          Cancelled = true
        };
      }

      // The poller is kept for the whole run, including the UI phase, and is disposed when Run
      // returns or throws.
      using (var parentProcessExitPoller = new ParentProcessExitPoller(input.ParentProcessID))
      {
        var result = new CoreProcessPerformConvertResultParameter();
        var progressFile = new ConverterProgressFile(input.ProgressFilePath);
        // Captured instead of rethrown, because with UI the worker runs on another thread. It is
        // rethrown (forwardExceptions) or added to the result only after the work has ended.
        Exception exception = null;

        const string initialText = "Ihr Projekt wird konvertiert. Dies kann einige Minuten dauern.";
        // Holds the last progress text shown below initialText; only ProgressChanged changes it,
        // so repeated reports of the same text do not refresh the window.
        var prevAddText = "Vorbereiten…";

        // Owner of the progress window and basis for its center and top mode; null when no handle
        // is given or the handle is not a control of this process.
        var ctrl = input.ParentWindowHandle != IntPtr.Zero ? Control.FromHandle(input.ParentWindowHandle) : null;

        LogCentral.Current.LogInfo($"Parent Window Handle ist '{input.ParentWindowHandle}'.");
        LogCentral.Current.LogInfo($"Control ist '{ctrl}'.");

        // Used by both paths: it gets the BackgroundWorker with UI and null without. It writes
        // only to result and exception, which Run reads after the work has finished.
        Action<BackgroundWorker> workerAction =
          bw =>
          {
            try
            {
              // Applied inside the lambda because with UI it runs on the worker's thread, not the
              // caller's.
              MainHost.ApplyCulture();

              var mainUpgradeInformation = new MainUpgradeInformation
              {
                MainVersion = input.MainVersion,
                NoMoveBeforeAndAfterConverting = input.NoMoveBeforeAndAfterConverting,
                RebuildAtTheEnd = input.RebuildAtTheEnd,
                Validate = input.Validate,
                DisableCheckForAllowedLayout = input.DisableCheckForAllowedLayout,
                DestinationProjectBaseFolderPath = input.DestinationProjectBaseFolderPath,
                RootInstallationFolderPath = input.RootInstallationFolderPath,
                UseTemplateAsLayoutIfNoLayout = input.UseTemplateAsLayoutIfNoLayout,
                NoCreateOrDeleteVariantIfNotPresent = input.NoCreateOrDeleteVariantIfNotPresent,
                ForceStartBackup = input.ForceStartBackup,
                ForceRealWebProjectBaseFolder = input.ForceRealWebProjectBaseFolder,
                CheckRenameLocalWidgetReferences = input.CheckRenameLocalWidgetReferences,
                AlternativePackagingBaseFolderPath = input.AlternativePackagingBaseFolderPath,
                WebProjectFileOrFolderPath = input.WebProjectFileOrFolderPath,
                Progress = new Cancelable(
                  userState =>
                  {
                    // Null states are not reported. Once cancel is pending, reports stop. Without
                    // a worker (no UI), the work never cancels. Text states also go to 010's progress file.
                    progressFile.Report(userState);
                    if (bw != null && !bw.CancellationPending)
                    {
                      if (userState != null)
                      {
                        bw.ReportProgress(0, userState);
                      }
                    }
                    // Every progress call returns DoCancel once a cancel is pending, so the
                    // upgrade learns of it at its next report.
                    return bw != null && bw.CancellationPending ? CancelMode.DoCancel : CancelMode.NoCancel;
                  }),
                IsMajorVersionUpgrade = input.IsMajorVersionUpgrade,
                MajorUpgradeFromVersion = input.MajorUpgradeFromVersion,
                KeepTemporaryProjectOnError = input.KeepTemporaryProjectOnError,
                IgnoreValidationErrors = input.IgnoreValidationErrors,
                Force = input.Force,
                ExternalFunctionsProvider = this
              };

              // Runs the whole upgrade synchronously on this thread; its lists, paths and build
              // wishes are copied field by field into the shared result.
              var mainUpgradeResult = MainUpgradeController.Upgrade(mainUpgradeInformation);

              result.Errors = mainUpgradeResult.Errors;
              result.Exceptions = mainUpgradeResult.Exceptions;
              result.IgnoredValidationExceptions = mainUpgradeResult.IgnoredValidationExceptions;
              result.Warnings = mainUpgradeResult.Warnings;
              result.Infos = mainUpgradeResult.Infos;
              result.ProjectBasePath = mainUpgradeResult.ProjectBasePath;
              // Taken from the input, not the upgrade result, so the caller gets back the path it
              // gave or that checkFillDefaults filled in.
              result.OriginalSourceProjectBasePath = input.WebProjectFileOrFolderPath;
              result.TemporaryProjectOnErrorFolderPath = mainUpgradeResult.TemporaryProjectOnErrorFolderPath;
              result.AdditionalFilesToSendDuringProjectReporting = mainUpgradeResult.AdditionalFilesToSendDuringProjectReporting;
              result.WantBuild = mainUpgradeResult.WantBuild;
              result.WantRebuild = mainUpgradeResult.WantRebuild;
            }
            catch (OperationCanceledException)
            {
              // Cancellation is not treated as a failure: exception stays null, so nothing is
              // rethrown or added.
              result.Cancelled = true;
            }
            catch (Exception ex)
            {
              // A temporary project folder stored in the exception's Data is passed on only if
              // that folder still exists.
              var data = ex.Data["TemporaryProjectOnErrorFolderPath"] as string;
              if (data != null && ZlpIOHelper.DirectoryExists(data))
              {
                result.TemporaryProjectOnErrorFolderPath = data;
              }
              // On failure the log files become the files sent with the project report.
              result.AdditionalFilesToSendDuringProjectReporting = MainHost.GetLogFiles();

              exception = ex;
            }
          };

        // ShowUI is nullable, and only an explicit true shows the window; null runs without UI.
        if (input.ShowUI == true)
        {
          var bckgroundWorkerLongProgressGuiParameters = new BackgroundWorkerLongProgressGuiParameters
          {
            OwnerForm = ctrl,
            WindowHasCloseButton = false,
            WindowIsMovable = true,
            CenterMode = ctrl != null ? CenterMode.CenterOwnerForm : CenterMode.CenterScreen,
            NeedCenterWindow = formToCenter =>
            {
              LogCentral.Current.LogInfo("Zentriere.");
              // Checks the raw handle rather than ctrl, so a parent window that is not a control
              // of this process can still be centered on.
              if (input.ParentWindowHandle == IntPtr.Zero)
              {
                LogCentral.Current.LogInfo("Zentriere auf Screen (1).");
                formToCenter.ReallyCenterToScreen();
              }
              else
              {
                PInvokeHelper.RECT rect;
                if (PInvokeHelper.GetWindowRect(input.ParentWindowHandle, out rect))
                {
                  LogCentral.Current.LogInfo("Zentriere auf Parent.");
                  var width = (rect.Right - rect.Left);
                  var height = (rect.Bottom - rect.Top);
                  // Example: a parent with Left 100 and width 800 and a form of width 400 give
                  // horzPos 200 and x 300; a form wider than its parent gets a negative offset and
                  // starts left of it.
                  var horzPos = (width - formToCenter.Width) / 2;
                  var vertPos = (height - formToCenter.Height) / 2;
                  var x = rect.Left + horzPos;
                  var y = rect.Top + vertPos;
                  formToCenter.Location = new Point { X = x, Y = y };
                }
                else
                {
                  // Falls back to the screen when the parent's rectangle cannot be read.
                  LogCentral.Current.LogInfo("Zentriere auf Screen (2).");
                  formToCenter.ReallyCenterToScreen();
                }
              }
            },
            TopMode = ctrl != null ? TopMode.Top : TopMode.NoTop,
            Worker = (o, e) => { workerAction((BackgroundWorker)o); },
            ProgressChanged = (o, e) =>
            {
              var userState = e.UserState as string;
              if (userState != null)
              {
                // Only a changed text rebuilds the window text.
                if (userState != prevAddText)
                {
                  prevAddText = userState;
                  var sn = (BackgroundWorkerLongProgress)o;
                  sn.SetProgressText(appendLogProgress(initialText, prevAddText));
                }
              }
              else if (e.UserState is bool)
              {
                // Cancel not allowed, so disable it
                var allowCancel = (bool)e.UserState;
                var sn = (BackgroundWorkerLongProgress)o;
                // A true value leaves the button as it is; nothing here enables it again.
                if (!allowCancel)
                {
                  sn.DisableCancelButton();
                }
              }
            },
            WantForwardCancelExceptions = true,
            CancelButtonClicked = () =>
            {
              // Marks the result cancelled as soon as the button is clicked, whether or not the
              // worker later reaches its OperationCanceledException handler.
              result.Cancelled = true;
              return null;
            },
            CancellationMode = ProgressCancellationMode.WithCancelButton,
            Text = appendLogProgress(initialText, prevAddText)
          };

          // Construction is all that is needed: the code after it treats result and exception as
          // final, and the empty body only ensures disposal.
          using (new BackgroundWorkerLongProgressGui(bckgroundWorkerLongProgressGuiParameters))
          {
          }
        }
        else
        {
          // Without UI, progress goes only to the progress file and the work is never cancelled.
          workerAction(null);
        }

        if (exception != null && forwardExceptions)
        {
          // Rethrows with the original stack trace kept instead of a new one starting here.
          ExceptionDispatchInfo.Capture(exception).Throw();
        }
        if (exception != null)
        {
          // Without forwarding, the failure still reaches the caller through the result's
          // exception list.
          result.Exceptions = result.Exceptions.AddElement(exception);
        }

        return result;
      }
    }

    /// <summary>
    /// Fills missing input in a fixed order: project path from the command line, packaging folder
    /// from the command line, then a file dialog for the project. Each of these steps sets a still
    /// unset ShowUI to true. Returns false if no project path or no main version results; arguments
    /// that fail to parse fall back to default options.
    /// </summary>
    private static bool checkFillDefaults(CoreProcessPerformConvertInputParameter input)
    {
      // Skips the first entry because GetCommandLineArgs starts with the program's own path.
      var commandLineOptions = Parser.Default.ParseArguments<CommandLineOptions>(Environment.GetCommandLineArgs().Skip(1))
        .MapResult(o => o, _ => new CommandLineOptions());

      // Project from command line
      if (string.IsNullOrWhiteSpace(input.WebProjectFileOrFolderPath))
      {
        input.WebProjectFileOrFolderPath = commandLineOptions.WebProjectFileOrFolderPath;
        if (input.ShowUI == null)
        {
          input.ShowUI = true;
        }
      }

      // Alternative packaging base folder path
      if (string.IsNullOrWhiteSpace(input.AlternativePackagingBaseFolderPath))
      {
        input.AlternativePackagingBaseFolderPath = commandLineOptions.AlternativePackagingBaseFolderPath;
        if (input.ShowUI == null)
        {
          input.ShowUI = true;
        }
      }


      // Ask for project
      if (string.IsNullOrWhiteSpace(input.WebProjectFileOrFolderPath))
      {
        chooseWebProject(input);
        if (input.ShowUI == null)
        {
          input.ShowUI = true;
        }
      }

      if (string.IsNullOrWhiteSpace(input.WebProjectFileOrFolderPath))
      {
        return false;
      }

      if (!string.IsNullOrWhiteSpace(commandLineOptions.NoMoveBeforeAndAfterConverting))
      {
        // Only a value given explicitly on the command line overrides the input flag.
        input.NoMoveBeforeAndAfterConverting = ConvertHelper.ToBoolean(commandLineOptions.NoMoveBeforeAndAfterConverting);
      }

      // Main version from command line or application version
      if (input.MainVersion == null)
      {
        var commandLineVersion = commandLineOptions.MainVersion;
        // Example: a command-line value of "10.2" gives Version 10.2, and no value uses the
        // application's version; a malformed string makes the Version constructor throw out of
        // Run.
        input.MainVersion = string.IsNullOrEmpty(commandLineVersion) ?
          AppVersion.AppVersionInfo.Version : new Version(commandLineVersion);
      }
      if (input.MainVersion == null)
      {
        return false;
      }

      return true;
    }

    private static string appendLogProgress(string initialText, string add)
    {
      // Both parts are trimmed and a blank line goes between them: "A " and " B" give "A", two
      // line breaks, then "B".
      return string.Format("{0}{1}{1}{2}", initialText.Trim(), Environment.NewLine, add.Trim());
    }

    private static void chooseWebProject(CoreProcessPerformConvertInputParameter input)
    {
      using (var dlg = new OpenFileDialog())
      {
        dlg.Filter = "Projekte|*.zpproject;*.zpweb;web.producer";
        dlg.FilterIndex = 0;
        dlg.CheckFileExists = true;
        dlg.Multiselect = false;
        // A zero or foreign handle gives a null owner. If the user cancels, the path stays empty
        // and checkFillDefaults returns false.
        var dlgResult = dlg.ShowDialog(Control.FromHandle(input.ParentWindowHandle));
        if (dlgResult == DialogResult.OK)
        {
          input.WebProjectFileOrFolderPath = dlg.FileName;
        }
      }
    }


    /// <summary>
    /// Available to the upgrade through ExternalFunctionsProvider; only folders detected as MDB
    /// templates are converted, and all others are left as they are.
    /// </summary>
    void IExternalFunctionsProvider.ConvertTemplateMdb2Xml(ZlpDirectoryInfo templateFolderPath)
    {
      if (TemplateMdb2XmlHelper.IsMdbTemplate(templateFolderPath))
      {
        using (var converter = new TemplateMdb2XmlConverter(templateFolderPath))
        {
          converter.Convert(null);
        }
      }
    }
  }
}
